/*
 * An observable model for one camera preview: the camera id, the loaded bitmap, its source URL and
 * the credentials. Each setter raises PropertyChanged only when the stored value really changes,
 * so bound views refresh only on real updates.
 */
namespace Torvorix.Hmi.Dialogs.Dashboard.Models
{
    public class CameraPreviewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private int cameraId;
        private System.Windows.Media.Imaging.BitmapImage image;
        private string imageUrl;
        private string username;
        private string password;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public int CameraId { get => this.cameraId; set => this.Set(ref this.cameraId, value); }

        public System.Windows.Media.Imaging.BitmapImage Image { get => this.image; set => this.Set(ref this.image, value); }

        public string ImageUrl { get => this.imageUrl; set => this.Set(ref this.imageUrl, value); }

        public string Username { get => this.username; set => this.Set(ref this.username, value); }

        public string Password { get => this.password; set => this.Set(ref this.password, value); }

        protected void RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            this.PropertyChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Uses default equality: strings compare by content, so assigning an identical ImageUrl
        /// raises nothing. CallerMemberName fills in the calling property's name.
        /// </summary>
        private void Set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            this.RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
