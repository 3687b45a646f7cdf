/*
 * Contract for storing the licence key and demo expiry date, where each store reports success as a
 * bool.
 */
using System;

namespace Torvorix.Licensing
{
    public interface ILicenseRegistryAccess
    {
        string GetLicenseKey();

        bool StoreLicenseKey(string licenseKey);

        DateTime? GetDemoExpirationDate();

        bool StoreDemoExpirationDate(DateTime expirationDate);
    }
}
