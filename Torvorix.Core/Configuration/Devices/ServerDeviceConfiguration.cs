/*
 * Lists the cameras configured for the server in ServerDevices.xml; each camera is tied to a scale
 * by WeightMeterId and can be switched off with IsActive.
 */
using System.Collections.Generic;
using Torvorix.Configuration.Devices.Connection;

namespace Torvorix.Configuration.Devices
{
    /// <summary>
    /// The devices the server works with.
    /// </summary>
    public class ServerDeviceConfiguration
    {
        public List<CameraConfiguration> Cameras { get; set; } = new List<CameraConfiguration>();
    }

    public class CameraConfiguration
    {
        public int Id { get; set; }

        /// <summary>
        /// The scale whose measurements this camera photographs.
        /// </summary>
        public int WeightMeterId { get; set; }

        public bool IsActive { get; set; }

        public ConnectionConfiguration ConnectionConfiguration { get; set; }
    }

    public class ServerDeviceConfigurationManager : ProgramDataConfigurationManager
    {
        public ServerDeviceConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }

        protected override string ConfigFileName => "ServerDevices.xml";

        /// <summary>
        /// Never returns null: a missing file gives a configuration with an empty camera list, and
        /// so does a file with no cameras, because the list is created up front.
        /// </summary>
        public ServerDeviceConfiguration Load() => Load<ServerDeviceConfiguration>() ?? new ServerDeviceConfiguration();
    }
}
