using System.Collections.Generic;
using Torvorix.Configuration.Devices.Connection;

namespace Torvorix.Configuration.Devices
{
    /// <summary>
    /// The devices of the weighing stations: scales, their IO controllers and the barcode scanner.
    /// </summary>
    public class DeviceConfiguration
    {
        public List<DeviceConnection> Scales { get; set; } = new List<DeviceConnection>();

        /// <summary>
        /// The barrier and traffic light of each station; Id is the station's scale.
        /// </summary>
        public List<DeviceConnection> IOControllers { get; set; } = new List<DeviceConnection>();

        public BarcodeScannerConfiguration BarcodeScanner { get; set; } = new BarcodeScannerConfiguration();
    }

    public class DeviceConnection
    {
        public int Id { get; set; }

        public ConnectionConfiguration ConnectionConfiguration { get; set; }
    }

    public class BarcodeScannerConfiguration
    {
        /// <summary>
        /// None when no scanner is attached.
        /// </summary>
        public ConnectionConfiguration ConnectionConfiguration { get; set; }

        /// <summary>
        /// The scale the scanner stands at; its codes are measured there.
        /// </summary>
        public int WeightMeterId { get; set; }
    }

    public class DeviceConfigurationManager : ProgramDataConfigurationManager
    {
        public DeviceConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }

        protected override string ConfigFileName => "Devices.xml";

        public DeviceConfiguration Load() => Load<DeviceConfiguration>() ?? new DeviceConfiguration();
    }
}
