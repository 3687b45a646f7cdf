/*
 * Decides whether this machine runs with a full licence, a demo or nothing. GetLicenseInfo
 * Base64-decodes the stored key and checks that its last dash-separated field is "OK" and that the
 * embedded machine id matches this machine. If any check fails, it falls back to
 * GetDemoLicenseInfo, which starts a one-month demo on first use. IsLicenseKeyValid applies the
 * same checks to a candidate key. GetLicensePreKey makes the machine-bound string from which a key
 * is built.
 */
using System;
using System.Linq;
using System.Text;
using Torvorix.Logging;

namespace Torvorix.Licensing
{
    //License key format: Base64(StationCount-MachineUniqueId-OK)

    public class LicenseService : ILicenseInfo
    {
        private readonly ILogger _logger;
        private readonly IMachineInfo _machineInfo;
        private readonly ILicenseRegistryAccess _licenseRegistryAccess;

        public LicenseService(ILogger logger, IMachineInfo machineInfo, ILicenseRegistryAccess licenseRegistryAccess)
        {
            _logger = logger;
            _machineInfo = machineInfo;
            _licenseRegistryAccess = licenseRegistryAccess;
        }

        #region Implementation of ILicenseInfo

        public string GetLicensePreKey(int stationCount)
        {
            // The pre-key puts machine id first, then station count: id "ABC" and 5 give "ABC-5"
            // before Base64. The finished key puts the count first.
            var seed = string.Format("{0}-{1}", _machineInfo.GetMachineUniqueId(), stationCount);
            byte[] tmpSourceBytes = UTF8Encoding.UTF8.GetBytes(seed);
            return System.Convert.ToBase64String(tmpSourceBytes);
        }

         public DateTime GetDemoExpirationDate()
        {
            try
            {
                var expirationDate = _licenseRegistryAccess.GetDemoExpirationDate();
                // With no stored date, a past moment is returned, so the demo reads as already
                // expired.
                return expirationDate ?? DateTime.Now.AddDays(-1);
            }
            catch (Exception e)
            {
                _logger.Error("Could not read demo expiration date. Given exception was thrown: " + e.Message);
                return DateTime.Today.AddDays(-1);
            }
        }

        public LicenseInfo GetLicenseInfo()
        {
            var licenseInfo = new LicenseInfo() { StationCount = 0, Type = LicenseType.None };
            var licenseKey = _licenseRegistryAccess.GetLicenseKey();

            if (string.IsNullOrEmpty(licenseKey))
            {
                return GetDemoLicenseInfo();
            }

            var licenseKeyBytes = System.Convert.FromBase64String(licenseKey);
            var decodedString = UTF8Encoding.UTF8.GetString(licenseKeyBytes);
            var splittedDecodedString = decodedString.Split('-');

            // Fewer than three fields cannot hold count, machine id and "OK", so the key is
            // ignored in favour of demo state.
            if (splittedDecodedString.Length < 3)
            {
                return GetDemoLicenseInfo();
            }

            var stationCount = int.Parse(splittedDecodedString.First());
            var machineId = GetMachineId(decodedString);
            var confirmationString = splittedDecodedString.Last();

            // The id comparison is exact and ordinal, so a key only works on the machine whose id
            // it embeds.
            if (confirmationString != "OK" || _machineInfo.GetMachineUniqueId() != machineId)
            {
                return GetDemoLicenseInfo();
            }

            licenseInfo.StationCount = stationCount;
            licenseInfo.Type = LicenseType.Full;
            return licenseInfo;
        }


        public bool IsLicenseKeyValid(string licenseKey)
        {
            var licenseKeyBytes = System.Convert.FromBase64String(licenseKey);
            var decodedString = UTF8Encoding.UTF8.GetString(licenseKeyBytes);
            var splittedDecodedString = decodedString.Split('-');

            if (splittedDecodedString.Length < 3)
            {
                return false;
            }

            // The count is checked after the other tests, with TryParse, so a non-numeric count
            // yields false instead of an exception.
            var stationCount = splittedDecodedString.First();
            var confirmationString = splittedDecodedString.Last();
            var machineId = GetMachineId(decodedString);

            if (confirmationString != "OK" || _machineInfo.GetMachineUniqueId() != machineId)
            {
                return false;
            }

            int count;
            if (!int.TryParse(stationCount, out count))
            {
                return false;
            }

            return true;
        }

        public bool AssignLicenseKey(string licenseKey)
        {
            try
            {
                // No validation happens here; the key is stored exactly as passed.
                _licenseRegistryAccess.StoreLicenseKey(licenseKey);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error("Could not assign license key. Given exception was thrown: " + e.Message);
                return false;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// On the first call no date exists, so one is stored a month ahead and the method calls
        /// itself to read it back. Before that date the result is Demo with 1 station; after it,
        /// None with 0 stations.
        /// </summary>
        private LicenseInfo GetDemoLicenseInfo()
        {
            var licenseInfo = new LicenseInfo { StationCount = 0, Type = LicenseType.None };
            var expirationDate = _licenseRegistryAccess.GetDemoExpirationDate();
            if (expirationDate == null)
            {
                _licenseRegistryAccess.StoreDemoExpirationDate(DateTime.Now.AddMonths(1));
                return GetDemoLicenseInfo();
            }

            if (DateTime.Now > expirationDate)
            {
                return licenseInfo;
            }

            licenseInfo.StationCount = 1;
            licenseInfo.Type = LicenseType.Demo;
            return licenseInfo;
        }

        /// <summary>
        /// Takes everything between the first field and the last three characters, so ids
        /// containing dashes survive. For example, "5-ABC-123-OK" loses "5-" and then "-OK",
        /// leaving "ABC-123". Callers reject keys whose last field is not "OK".
        /// </summary>
        private string GetMachineId(string decodedLicenseKey)
        {
            var splittedDecodedString = decodedLicenseKey.Split('-');
            var licenseKeyStationCountAsString = splittedDecodedString.First();
            var licenseKeyConfirmationString = splittedDecodedString.Last();
            var stringBeforeMachineId = decodedLicenseKey.Remove(0, licenseKeyStationCountAsString.Length + 1);
            var stringAfterMachineId = stringBeforeMachineId.Remove(stringBeforeMachineId.Length - 3, 3);
            var machineId = stringAfterMachineId;
            return machineId;
        }

        #endregion
    }
}
