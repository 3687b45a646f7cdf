/*
 * Takes one snapshot from a network camera by downloading its image over HTTP and decoding it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using Torvorix.Devices.Camera.Models;

namespace Torvorix.Devices.Camera.Services
{
    public interface ICameraService
    {
        CameraResponse TakeSnapshot(CameraInfo camera);
    }

    /// <summary>
    /// Fetches a camera's image over HTTP with its credentials (basic authentication).
    /// </summary>
    public class CameraService : ICameraService
    {
        public CameraResponse TakeSnapshot(CameraInfo camera)
        {
            using (var client = new WebClient())
            {
                // With no user name, no Authorization header is sent; otherwise the header carries
                // the Base64 of user:password encoded as UTF-8.
                if (!string.IsNullOrEmpty(camera.Username))
                {
                    var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(camera.Username + ":" + camera.Password));
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + credentials;
                }

                var bytes = client.DownloadData(camera.CameraAddress);
                // The MemoryStream is left open because GDI+ needs the stream for the life of the
                // Image; a failed download or decode throws to the caller.
                return new CameraResponse { Image = Image.FromStream(new MemoryStream(bytes)) };
            }
        }
    }
}
