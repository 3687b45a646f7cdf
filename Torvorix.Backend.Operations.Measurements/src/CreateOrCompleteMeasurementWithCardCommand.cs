namespace Torvorix.Backend.Operations.Measurements.Commands
{
    using Torvorix.Backend.Operations.Measurements.Commands.Interfaces;
    using Torvorix.Communication.Core.Messages;

    /// <summary>
    /// One command that, judging by its name, either starts or completes a measurement, identified
    /// by the card code.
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
