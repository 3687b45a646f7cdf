using System.Xml.Serialization;

namespace Torvorix.Configuration.Devices.Connection
{
    /// <summary>
    /// How a device is reached; each kind of connection derives from it.
    /// </summary>
    [XmlInclude(typeof(HttpConnectionConfiguration))]
    public abstract class ConnectionConfiguration
    {
    }

    public class HttpConnectionConfiguration : ConnectionConfiguration
    {
        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
