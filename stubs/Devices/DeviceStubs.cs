// Stand-ins for the devices of a weighing station, each a TCP server on 127.0.0.1 that takes one
// connection at a time: SendingDeviceStub is a scale or a barcode scanner and sends the lines it
// is given (weights, codes); IoControllerStub keeps a barrier and a traffic light output and
// answers "SET BARRIER Up|Down", "SET LIGHT Green|Red" ("OK") and "GET" (e.g. "Up Green").
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Torvorix.Stubs.Devices
{
    public abstract class TcpDeviceStub : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        protected TcpDeviceStub()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (var client = _listener.AcceptTcpClient())
                        {
                            Serve(new StreamReader(client.GetStream()), new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" });
                        }
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public int Port { get; }

        public void Dispose()
        {
            _listener.Stop();
        }

        protected abstract void Serve(StreamReader reader, StreamWriter writer);
    }

    public class SendingDeviceStub : TcpDeviceStub
    {
        private readonly ManualResetEventSlim _connected = new ManualResetEventSlim();
        private StreamWriter _writer;

        /// <summary>
        /// Sends the line to the connected client, waiting up to ten seconds for one.
        /// </summary>
        public void Send(string line)
        {
            if (!_connected.Wait(TimeSpan.FromSeconds(10)))
            {
                throw new TimeoutException("No client connected.");
            }

            _writer.WriteLine(line);
        }

        protected override void Serve(StreamReader reader, StreamWriter writer)
        {
            _writer = writer;
            _connected.Set();
            while (reader.ReadLine() != null)
            {
            }

            _connected.Reset();
        }
    }

    public class IoControllerStub : TcpDeviceStub
    {
        public string Barrier { get; private set; } = "Down";

        public string Light { get; private set; } = "Red";

        protected override void Serve(StreamReader reader, StreamWriter writer)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var words = line.Split(' ');
                if (words[0] == "GET")
                {
                    writer.WriteLine(Barrier + " " + Light);
                }
                else if (words.Length == 3 && words[1] == "BARRIER")
                {
                    Barrier = words[2];
                    writer.WriteLine("OK");
                }
                else if (words.Length == 3 && words[1] == "LIGHT")
                {
                    Light = words[2];
                    writer.WriteLine("OK");
                }
                else
                {
                    writer.WriteLine("ERROR");
                }
            }
        }
    }
}
