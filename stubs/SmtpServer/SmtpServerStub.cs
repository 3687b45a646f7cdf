// Stand-in for an SMTP server: listens on 127.0.0.1, answers the plain SMTP dialogue without
// authentication and keeps each message it takes, as sent, for the caller to read.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Torvorix.Stubs.SmtpServer
{
    public class SmtpServerStub : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public SmtpServerStub()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }

        /// <summary>
        /// The data of each message taken, headers and body as they were sent.
        /// </summary>
        public BlockingCollection<string> Messages { get; } = new BlockingCollection<string>();

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                using (client)
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine("220 localhost ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                        if (command == "DATA")
                        {
                            writer.WriteLine("354 end with <CRLF>.<CRLF>");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            }

                            Messages.Add(data.ToString());
                            writer.WriteLine("250 OK");
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("221 bye");
                            break;
                        }
                        else
                        {
                            // Every other command, unknown or out of order, gets 250, where a
                            // standard SMTP server answers unknown commands with 500 and
                            // misordered ones with 503; EHLO gets this single line, so no
                            // extension such as STARTTLS or AUTH is offered.
                            writer.WriteLine("250 OK");
                        }
                    }
                }
            }
        }
    }
}
