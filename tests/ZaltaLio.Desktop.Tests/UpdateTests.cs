/*
 * Tests the desktop update checker against the test service, using the current user's auto-update
 * registry key as shared state. A Sparkle built from the service URL and API key raises its
 * started, finished and detected events during a check. CheckForUpdate's result depends on the
 * force flag, the last recorded check time and any skipped version stored under that key. The DSA
 * tests sign a file with a fresh key and write the public half beside the program.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xunit;
using ZaltaLio.Desktop.Update;
using ZaltaLio.Desktop.Update.DTO;
using ZaltaLio.Desktop.Utils;

namespace ZaltaLio.Desktop.Tests
{
    public class UpdateTests : ServiceTestBase
    {
        private static readonly TimeSpan Day = TimeSpan.FromHours(24);

        /// <summary>
        /// The no-check test expects an empty string here, not null, when the value was never
        /// written.
        /// </summary>
        private static string GetAutoUpdate(string name) =>
            RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, name);

        private static Sparkle NewSparkle() => new Sparkle(Helper.GetServiceUrl() + Constants.ENDPOINT_VERSION, Helper.GetApiKey(), null);

        [Fact]
        public void Check_FindsTheNewerVersion_RaisesItsEventsAndRecordsTheTime()
        {
            var sparkle = NewSparkle();
            bool started = false;
            bool? updateRequired = null;
            VersionDTO detected = null;
            sparkle.checkLoopStarted += sender => started = true;
            sparkle.checkLoopFinished += (sender, required) => updateRequired = required;
            sparkle.updateDetected += (sender, e) => detected = e.LatestVersion;

            // Not forced, and no check has been recorded yet, so the one-day wait does not apply.
            Assert.True(sparkle.CheckForUpdate(false, Day));

            Assert.True(started);
            Assert.True(updateRequired);
            Assert.Equal("9.0.0", detected.Version);
            Assert.NotEmpty(GetAutoUpdate(Constants.REGISTRY_LASTCHECKTIME));
            // The check just recorded is recent, so the next one waits unless forced.
            Assert.False(sparkle.CheckForUpdate(false, Day));
            // Forcing bypasses the one-day wait since the check recorded above.
            Assert.True(sparkle.CheckForUpdate(true, Day));
            // A version that the user chose to skip is passed over.
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_SKIPTHISVERSION, "9.0.0", RegistryValueKind.String);
            Assert.False(sparkle.CheckForUpdate(true, Day));
        }

        [Fact]
        public void Check_WithCheckForUpdateFalse_MakesNoCheck()
        {
            // With checking switched off this way, even a forced call returns false and records no
            // time.
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_CHECKFORUPDATE, "false", RegistryValueKind.String);
            var sparkle = NewSparkle();
            bool started = false;
            sparkle.checkLoopStarted += sender => started = true;

            Assert.False(sparkle.CheckForUpdate(true, Day));

            Assert.False(started);
            Assert.Empty(GetAutoUpdate(Constants.REGISTRY_LASTCHECKTIME));
        }

        [Fact]
        public void CheckDSA_IsTrueOnlyForTheFileSignedWithThePublishersKey()
        {
            string file = Path.Combine(Folder, "setup.msi");
            string keyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.DSA_PUBLIC_KEY_FILE);
            File.WriteAllText(file, "MSI 9.0");
            using (var dsa = new DSACryptoServiceProvider())
            using (var sha1 = SHA1.Create())
            {
                // The signature is the SHA-1 hash of the file's bytes, signed with a new DSA key
                // and Base64-encoded, which is the form CheckDSA reads from DsaSignature.
                var version = new VersionDTO { DsaSignature = Convert.ToBase64String(dsa.CreateSignature(sha1.ComputeHash(File.ReadAllBytes(file)))) };
                // No public key file sits beside the program yet, so even a valid signature fails.
                Assert.False(NetSparkleCheckAndInstall.CheckDSA(null, version, file));

                // Passing false exports only the public parameters.
                File.WriteAllText(keyFile, dsa.ToXmlString(false));
                try
                {
                    Assert.True(NetSparkleCheckAndInstall.CheckDSA(null, version, file));
                    // One extra byte changes the hash, so the same signature no longer verifies.
                    File.AppendAllText(file, "!");
                    Assert.False(NetSparkleCheckAndInstall.CheckDSA(null, version, file));
                }
                finally
                {
                    // Deleting the key in finally means the download test finds no key file.
                    File.Delete(keyFile);
                }
            }
        }

        [Fact]
        public async Task ForcedUpdateForAListedUser_DownloadsTheMsiWithoutInstallingIt()
        {
            Tenant.SetParameter("forceupdate", "true");
            Tenant.SetParameter("forceuser", Alice);
            // Sends the download into Folder; the variable is removed afterwards so later tests do
            // not inherit it.
            Environment.SetEnvironmentVariable("temp", Folder);
            try
            {
                await SyncAsync();
            }
            finally
            {
                Environment.SetEnvironmentVariable("temp", null);
            }

            string msi = Path.Combine(Folder, "ZaltaLio.Desktop-9.0.0.msi");
            Assert.Equal("MSI 9.0\n", File.ReadAllText(msi));
            // No publisher's key beside the program: the installer is not started.
            Assert.False(NetSparkleCheckAndInstall.CheckDSA(null, new VersionDTO { DsaSignature = "" }, msi));
        }
    }
}
