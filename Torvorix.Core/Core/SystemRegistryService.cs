/*
 * Implements both registry interfaces on the current user's hive, with every key placed under
 * Software.
 */
using Microsoft.Win32;

namespace Torvorix.Core
{
    /// <summary>
    /// Reads and writes string values of the current user's registry under Software\&lt;key&gt;.
    /// </summary>
    public class SystemRegistryService : ISystemRegistryReader, ISystemRegistryWriter
    {
        public string GetRegistryValue(string key, string name)
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\" + key))
            {
                // Null when the key is missing, when the value is missing, or when the value is
                // not a string.
                return registryKey?.GetValue(name) as string;
            }
        }

        public void StoreRegistryValue(string key, string name, string value)
        {
            // CreateSubKey opens the key or creates it, so a write never needs the key to exist
            // already.
            using (var registryKey = Registry.CurrentUser.CreateSubKey(@"Software\" + key))
            {
                registryKey.SetValue(name, value);
            }
        }
    }
}
