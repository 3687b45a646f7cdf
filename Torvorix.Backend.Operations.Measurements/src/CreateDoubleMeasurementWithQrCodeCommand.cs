namespace Torvorix.Backend.Operations.Measurements.Commands
{
    /// <summary>
    /// Carries the first weighing of a two-step measurement tied to a QR code.
    /// </summary>
    public class CreateDoubleMeasurementWithQrCodeCommand : CreateDoubleMeasurementCommand
    {
        public string QrCode { get; set; }
    }
}
