using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Torvorix.Configuration.Devices.Connection;

namespace Torvorix.Devices.Core.Communication
{
    /// <summary>
    /// A device that talks in lines of text.
    /// </summary>
    public interface IDeviceConnection : IDisposable
    {
        /// <summary>
        /// The next line, or null when the device has closed the connection.
        /// </summary>
        string ReadLine();

        void WriteLine(string line);
    }

    public interface IDeviceConnectionFactory
    {
        IDeviceConnection Connect(ConnectionConfiguration configuration);
    }

    /// <summary>
    /// Connects to devices over TCP as their settings give.
    /// </summary>
    public class DeviceConnectionFactory : IDeviceConnectionFactory
    {
        public IDeviceConnection Connect(ConnectionConfiguration configuration)
        {
            var tcp = (TcpConnectionConfiguration)configuration;
            return new TcpDeviceConnection(new TcpClient(tcp.Host, tcp.Port));
        }

        private class TcpDeviceConnection : IDeviceConnection
        {
            private readonly TcpClient _client;
            private readonly StreamReader _reader;
            private readonly StreamWriter _writer;

            public TcpDeviceConnection(TcpClient client)
            {
                _client = client;
                _reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                _writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\n" };
            }

            public string ReadLine() => _reader.ReadLine();

            public void WriteLine(string line) => _writer.WriteLine(line);

            public void Dispose() => _client.Close();
        }
    }

    public static class DeviceConnectionFactoryExtensions
    {
        /// <summary>
        /// Hands on each line the device sends, and connects again a second after the connection
        /// is lost, until stopped.
        /// </summary>
        public static void ReadLinesUntilStopped(this IDeviceConnectionFactory factory, ConnectionConfiguration configuration,
            CancellationToken stop, Action<string> onLine, Action<Exception> onLost)
        {
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    using (var connection = factory.Connect(configuration))
                    using (stop.Register(connection.Dispose))
                    {
                        string line;
                        while ((line = connection.ReadLine()) != null)
                        {
                            onLine(line);
                        }
                    }

                    onLost(null);
                }
                catch (Exception e)
                {
                    onLost(e);
                }

                stop.WaitHandle.WaitOne(1000);
            }
        }
    }
}
