namespace Torvorix.Hmi.Dialogs.Common.Services
{
    /// <summary>
    /// A scale's connection state and the weight it measures now.
    /// </summary>
    public class WeighingDeviceInfo
    {
        public int Id { get; set; }

        public WeighingDeviceStatus DeviceStatus { get; set; }

        public UnitOfMeasurement MeasuredValue { get; set; }
    }
}
