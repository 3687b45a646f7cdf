/*
 * Message carrying the first weighing of a double measurement: the device, optional related
 * records by id, the weight, its time and flags. CreateDoubleMeasurementCommandHandler turns it
 * into a stored measurement.
 */
namespace Torvorix.Backend.Operations.Measurements.Commands
{
    using System;

    using Torvorix.Backend.Operations.Measurements.Commands.Interfaces;
    using Communication.Core.Messages;

    public class CreateDoubleMeasurementCommand : BackendDbOperationMessage, IMeasurementCommand, IAssociatedCommand
    {
        public int DeviceId { get; set; }

        public long? ContractorId { get; set; }

        public long? CargoId { get; set; }

        public long? DriverId { get; set; }

        public long? VehicleId { get; set; }

        public string SemiTrailerNumber { get; set; }

        public decimal Measurement { get; set; }

        public DateTime MeasurementDateUtc { get; set; }

        public decimal? DeclaredWeight { get; set; }

        public bool IsManual { get; set; }

        public string Comment { get; set; }
    }
}
