/*
 * Reads a named string value from a registry key.
 */
namespace Torvorix.Core
{
    public interface ISystemRegistryReader
    {
        string GetRegistryValue(string key, string name);
    }
}
