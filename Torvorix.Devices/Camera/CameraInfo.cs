using System.Drawing;

namespace Torvorix.Devices.Camera.Models
{
    /// <summary>
    /// A camera and how to reach it over HTTP.
    /// </summary>
    public class CameraInfo
    {
        public int CameraId { get; set; }

        public int DeviceId { get; set; }

        /// <summary>
        /// The address that answers with the camera's current image.
        /// </summary>
        public string CameraAddress { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class CameraResponse
    {
        public Image Image { get; set; }
    }
}
