/*
 * Stores a named string value under a registry key.
 */
namespace Torvorix.Core
{
    public interface ISystemRegistryWriter
    {
        void StoreRegistryValue(string key, string name, string value);
    }
}
