namespace Torvorix.Backend.Operations.Measurements.Commands
{
    using Torvorix.Backend.Operations.Measurements.Commands.Interfaces;
    using Torvorix.Communication.Core.Messages;

    /// <summary>
    /// Starts or completes the double measurement of the card with the given code.
    /// </summary>
    public class CreateOrCompleteMeasurementWithCardCommand : BackendDbOperationMessage, IMeasurementCommand, IAssociatedCommand
    {
        public int DeviceId { get; set; }

        public string CardCode { get; set; }

        /// <summary>
        /// The weight read from the scale for this step.
        /// </summary>
        public decimal WeightValue { get; set; }
    }
}
