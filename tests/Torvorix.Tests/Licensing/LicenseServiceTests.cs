/*
 * Tests license handling against the current user's registry key Software\TORVORIX. The key is
 * deleted before and after each test, so every test starts without stored license data.
 * LicenseService is built over the registry service and MachineInfoService. The tests check the
 * pre-key, a first demo, an expired demo and key validation.
 */
using System;
using System.Text;
using Microsoft.Win32;
using Torvorix.Core;
using Torvorix.Licensing;
using Torvorix.Logging;
using Xunit;

namespace Torvorix.Tests.Licensing
{
    public class LicenseServiceTests : IDisposable
    {
        private readonly SystemRegistryService _registry = new SystemRegistryService();
        private readonly LicenseService _service;

        public LicenseServiceTests()
        {
            // xUnit creates a new instance for each test, so calling Dispose here wipes whatever
            // an earlier run left in the registry.
            Dispose();
            var logger = new Log4NetLogger();
            _service = new LicenseService(logger, new MachineInfoService(), new LicenseRegistryService(logger, _registry, _registry));
        }

        public void Dispose()
        {
            // Passing false makes deleting a missing key a no-op instead of an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORVORIX", false);
        }

        private static string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void FirstStartGivesOneMonthDemoAndPreKeyNamesThisMachine()
        {
            var machineId = new MachineInfoService().GetMachineUniqueId();
            // The pre-key is Base64 of the UTF-8 text made of the machine id, a dash and the
            // station count, here "-3".
            Assert.Equal(Encode(machineId + "-3"), _service.GetLicensePreKey(3));

            var info = _service.GetLicenseInfo();

            Assert.Equal(LicenseType.Demo, info.Type);
            Assert.Equal(1, info.StationCount);
            // The first query stores a demo that expires one month from now, and the two-minute
            // range allows for the time the test takes. The second query still finds the demo.
            Assert.InRange(_service.GetDemoExpirationDate(), DateTime.Now.AddMonths(1).AddMinutes(-2), DateTime.Now.AddMonths(1));
            Assert.Equal(LicenseType.Demo, _service.GetLicenseInfo().Type);
        }

        [Fact]
        public void ExpiredDemoGivesNoLicense()
        {
            // A stored expiry in the past turns the license off entirely, with zero stations.
            _registry.StoreRegistryValue("TORVORIX", "DEMO_EXP_DATE", "2020-01-31 12:00");

            var info = _service.GetLicenseInfo();

            Assert.Equal(LicenseType.None, info.Type);
            Assert.Equal(0, info.StationCount);
            Assert.Equal(new DateTime(2020, 1, 31, 12, 0, 0), _service.GetDemoExpirationDate());
        }

        [Fact]
        public void MalformedOrForeignKeysAreRefusedAndFallBackToDemo()
        {
            var machineId = new MachineInfoService().GetMachineUniqueId();
            var foreignKey = Encode("2-other-machine-OK");

            // These keys lack the trailing part, end in the wrong word, have a non-numeric count
            // or name another machine, and all of them are refused.
            Assert.False(_service.IsLicenseKeyValid(Encode("2-" + machineId)));
            Assert.False(_service.IsLicenseKeyValid(Encode("2-" + machineId + "-NO")));
            Assert.False(_service.IsLicenseKeyValid(Encode("x-" + machineId + "-OK")));
            Assert.False(_service.IsLicenseKeyValid(foreignKey));

            // Assigning the foreign key still succeeds and stores it as given, but the license
            // read back is the demo.
            Assert.True(_service.AssignLicenseKey(foreignKey));
            Assert.Equal(foreignKey, _registry.GetRegistryValue("TORVORIX", "LICENSE_KEY"));
            Assert.Equal(LicenseType.Demo, _service.GetLicenseInfo().Type);
        }
    }
}
