/*
 * Checks that Helper.SetMandatoryKeys sets "Send Pictures With Document" to "1" in the current
 * user's Outlook Mail options for Office 14.0, 15.0 and 16.0.
 */
using Xunit;
using ZaltaLio.Desktop.Utils;

namespace ZaltaLio.Desktop.Tests
{
    public class StartTests : ServiceTestBase
    {
        [Fact]
        public void SetMandatoryKeys_WritesSendPicturesForOffice14To16()
        {
            Helper.SetMandatoryKeys();

            foreach (var version in new[] { "14.0", "15.0", "16.0" })
            {
                Assert.Equal("1", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Office\" + version + @"\Outlook\Options\Mail", "Send Pictures With Document"));
            }
        }
    }
}
