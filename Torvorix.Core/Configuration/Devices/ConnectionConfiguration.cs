using System.Xml.Serialization;

namespace Torvorix.Configuration.Devices.Connection
{
    /// <summary>
    /// How a device is reached; each kind of connection derives from it.
    /// </summary>
    [XmlInclude(typeof(HttpConnectionConfiguration))]
    [XmlInclude(typeof(TcpConnectionConfiguration))]
    public abstract class ConnectionConfiguration
    {
    }

    public class HttpConnectionConfiguration : ConnectionConfiguration
    {
        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class TcpConnectionConfiguration : ConnectionConfiguration
    {
        public string Host { get; set; }

        public int Port { get; set; }
    }
}
