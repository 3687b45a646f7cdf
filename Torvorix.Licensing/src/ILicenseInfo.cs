/*
 * Contract for making a machine-bound pre-key, reading licence and demo state, and checking or
 * storing licence keys.
 */
using System;
namespace Torvorix.Licensing
{
    public interface ILicenseInfo
    {
        string GetLicensePreKey(int stationCount);

        DateTime GetDemoExpirationDate();

        LicenseInfo GetLicenseInfo();

        bool IsLicenseKeyValid(string licenseKey);

        bool AssignLicenseKey(string licenseKey);
    }
}
