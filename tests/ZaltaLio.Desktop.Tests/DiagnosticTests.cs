using Microsoft.Win32;
using System.Threading.Tasks;
using Xunit;
using ZaltaLio.Desktop.Utils;

namespace ZaltaLio.Desktop.Tests
{
    public class DiagnosticTests : ServiceTestBase
    {
        [Fact]
        public async Task DiagnosticMode_PostsTheErrorToTheServiceLog()
        {
            // With diagnostic mode on, the empty address must make the sync fail and post exactly
            // one report, and that report must carry the sync's message.
            Tenant.SetParameter("diagnosticmode", "true");
            Set(Constants.REGISTRY_EMAIL, "");

            await SyncAsync();

            Assert.Contains("Adresse eMail vide !", Assert.Single(Service.DiagnosticReports));
        }

        [Fact]
        public void RegistryReport_ShowsTheStoredValues_MachineKeyBeforeUserKey()
        {
            Set(Constants.REGISTRY_TTL, "60");

            var report = Helper.GetRegistryReport();
            Assert.Equal("demo-key", report["ApiKey"]);
            Assert.Equal(Alice, report["Email"]);
            Assert.Equal("60", report["TTL"]);

            // The same value, written under LocalMachine with other data, must then replace the
            // user's "demo-key" in the report.
            RegistryTools.WriteInRegistry(RegistryMode.LocalMachine, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_APIKEY, "machine-key", RegistryValueKind.String);
            Assert.Equal("machine-key", Helper.GetRegistryReport()["ApiKey"]);
        }

        [Fact]
        public void ValueExist_SearchesTheHiveOfItsMode_AndIsFalseForAMissingKey()
        {
            RegistryTools.WriteInRegistry(RegistryMode.LocalMachine, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_APIKEY, "machine-key", RegistryValueKind.String);

            // The third argument is the text that was stored as data, such as the base class's
            // "demo-key", and not a value name.
            Assert.True(RegistryTools.ValueExist(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, "demo-key"));
            Assert.False(RegistryTools.ValueExist(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, "machine-key"));
            Assert.True(RegistryTools.ValueExist(RegistryMode.LocalMachine, Constants.REGISTRY_PATH_ZALTALIO, "machine-key"));
            Assert.False(RegistryTools.ValueExist(RegistryMode.CurrentUser, @"Software\ZaltaLio\Missing", "demo-key"));
        }
    }
}
