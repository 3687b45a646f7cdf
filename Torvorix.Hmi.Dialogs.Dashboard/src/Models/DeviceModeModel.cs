namespace Torvorix.Hmi.Dialogs.Dashboard.Models
{
    /// <summary>
    /// The auto-mode switch of one station as it was just set.
    /// </summary>
    public class DeviceModeModel
    {
        public int DeviceId { get; set; }

        public bool AutoModeEnabled { get; set; }
    }
}
