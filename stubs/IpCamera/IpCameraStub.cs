// Stand-in for an IP camera: an HTTP server on 127.0.0.1 that answers every request with basic
// authentication by a PNG image it draws, and refuses the others with 401.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Torvorix.Stubs.IpCamera
{
    public class IpCameraStub : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _expectedAuthorization;
        private int _snapshotCount;

        public IpCameraStub(string username, string password)
        {
            _expectedAuthorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>
        /// How many images the camera has served.
        /// </summary>
        public int SnapshotCount => _snapshotCount;

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                // The 401 goes out without a WWW-Authenticate header, which HTTP requires on every
                // 401, so no client gets a challenge and credentials must come with the request
                // itself.
                if (context.Request.Headers["Authorization"] != _expectedAuthorization)
                {
                    context.Response.StatusCode = 401;
                    context.Response.Close();
                    continue;
                }

                using (var bitmap = new Bitmap(64, 48))
                using (var graphics = Graphics.FromImage(bitmap))
                using (var stream = new MemoryStream())
                {
                    graphics.Clear(Color.DarkGray);
                    graphics.DrawString((Interlocked.Increment(ref _snapshotCount)).ToString(), SystemFonts.DefaultFont, Brushes.White, 4, 4);
                    bitmap.Save(stream, ImageFormat.Png);
                    context.Response.ContentType = "image/png";
                    context.Response.Close(stream.ToArray(), false);
                }
            }
        }
    }
}
