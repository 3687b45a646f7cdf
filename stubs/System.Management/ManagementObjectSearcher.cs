// Stand-in for WMI's ManagementObjectSearcher (System.Management), which Mono does not
// implement. It answers only the base board query, with this machine's id as serial number.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private static readonly string[] MachineIdFiles = { "/etc/machine-id", "/var/lib/dbus/machine-id" };
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public IEnumerable<ManagementObject> Get()
        {
            if (_query.IndexOf("Win32_BaseBoard", StringComparison.OrdinalIgnoreCase) < 0)
            {
                yield break;
            }

            foreach (var file in MachineIdFiles)
            {
                if (File.Exists(file))
                {
                    var properties = new Dictionary<string, object> { { "SerialNumber", File.ReadAllText(file).Trim() } };
                    yield return new ManagementObject(properties);
                    yield break;
                }
            }
        }
    }

    public class ManagementObject
    {
        private readonly IDictionary<string, object> _properties;

        public ManagementObject(IDictionary<string, object> properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// An unknown property name throws KeyNotFoundException in this stub, whereas
        /// System.Management throws ManagementException.
        /// </summary>
        public object this[string propertyName] => _properties[propertyName];
    }
}
