using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.Dashboard.Models
{
    /// <summary>
    /// Whether the dashboard's sound is on; the stations' sound buttons bind to it.
    /// </summary>
    public class SoundNotificationModel : PropertyChangedBase
    {
        private bool _soundEnabled = true;

        public bool SoundEnabled
        {
            get => _soundEnabled;
            set => Set(ref _soundEnabled, value);
        }
    }
}
