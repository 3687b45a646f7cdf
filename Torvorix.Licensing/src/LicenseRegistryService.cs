/*
 * Stores the licence key and demo expiry date as registry values under "TORVORIX", using the
 * injected reader and writer. Every method catches any exception, logs its message and returns a
 * neutral result (empty string, null or false) instead of throwing. Callers therefore see failure
 * only through return values. Dates are kept as text in one culture-invariant pattern, so what is
 * written can be parsed back.
 */
using System;
using System.Globalization;
using Torvorix.Core;
using Torvorix.Logging;

namespace Torvorix.Licensing
{
    public class LicenseRegistryService : ILicenseRegistryAccess
    {
        /// <summary>
        /// Minute precision only: seconds and fractions are dropped on store, so 10:15:42 reads
        /// back as 10:15.
        /// </summary>
        private const string DatePattern = "yyyy-MM-dd HH:mm";
        private readonly ILogger _logger;
        private readonly ISystemRegistryReader _registryReader;
        private readonly ISystemRegistryWriter _registryWriter;

        public LicenseRegistryService(ILogger logger, ISystemRegistryReader registryReader,
            ISystemRegistryWriter registryWriter)
        {
            _logger = logger;
            _registryReader = registryReader;
            _registryWriter = registryWriter;
        }

        #region Implementation of ILicenseRegistryAccess

        public string GetLicenseKey()
        {
            try
            {
                return _registryReader.GetRegistryValue("TORVORIX", "LICENSE_KEY");
            }
            catch (Exception e)
            {
                _logger.Error("Could not read license key. Given exception was thrown: " + e.Message);
                // LicenseService treats an empty string as "no key" and takes the demo path.
                return string.Empty;
            }
        }

        public bool StoreLicenseKey(string licenseKey)
        {
            try
            {
                _registryWriter.StoreRegistryValue("TORVORIX", "LICENSE_KEY", licenseKey);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error("Could not assign license key. Given exception was thrown: " + e.Message);
                return false;
            }
        }

        public DateTime? GetDemoExpirationDate()
        {
            try
            {
                var dateString = _registryReader.GetRegistryValue("TORVORIX", "DEMO_EXP_DATE");

                // A missing or empty value means no demo period has started yet, and null lets the
                // caller create one.
                if (string.IsNullOrEmpty(dateString))
                {
                    return null;
                }

                // ParseExact accepts only the stored pattern. Any other text throws and becomes
                // null below, the same as a missing value.
                return DateTime.ParseExact(dateString, DatePattern, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                _logger.Error("Could not read demo expiration date. Given exception was thrown: " + e.Message);
                return null;
            }
        }

        public bool StoreDemoExpirationDate(System.DateTime expirationDate)
        {
            try
            {
                // Written with the same pattern and invariant culture that GetDemoExpirationDate
                // parses with.
                var dateString = expirationDate.ToString(DatePattern, CultureInfo.InvariantCulture);
                _registryWriter.StoreRegistryValue("TORVORIX", "DEMO_EXP_DATE", dateString);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error("Could not store demo expiration date. Given exception was thrown: " + e.Message);
                return false;
            }
        }

        #endregion
    }
}
