using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using ZaltaLio.Desktop.Utils;

namespace ZaltaLio.Desktop.Tests
{
    public class SignatureSyncTests : ServiceTestBase
    {
        /// <summary>
        /// Account subkey of the "Outlook" profile under Office 16.0; only the first test creates
        /// it.
        /// </summary>
        private const string ProfileKey = @"Software\Microsoft\Office\16.0\Outlook\Profiles\Outlook\9375CFF0413111d3B88A00104B2A6676\00000002";

        [Fact]
        public async Task UserWithSignatures_WritesSignaturesImagesListsAndDefaults()
        {
            // The account is named with Alice's address; the test then expects her default
            // signatures to be written into this same key.
            using (var profile = Registry.CurrentUser.CreateSubKey(ProfileKey))
            {
                profile.SetValue("Account Name", Alice);
            }

            await SyncAsync();

            // In the default Embedded mode, the image source must become a path relative to the
            // signatures folder. The image must be saved in a folder named like the signature.
            Assert.Equal("<html><body><p>Alice Martin</p><img src=\"Bmm-Standard/logo.png\"></body></html>", File.ReadAllText(SignaturePath("Bmm-Standard")));
            Assert.True(File.Exists(Path.Combine(Folder, "Bmm-Standard", "logo.png")));
            // The TemplateLight gives a second, reply signature named "Bmm-Resp.-" plus the
            // signature's name, here without the image.
            Assert.Equal("<html><body><p>Alice Martin</p></body></html>", File.ReadAllText(SignaturePath("Bmm-Resp.-Standard")));
            Assert.Equal("Bmm-Standard", Get(Constants.REGISTRY_SIGNATURES_LIST));
            Assert.Equal("Bmm-Resp.-Standard", Get(Constants.REGISTRY_SIGNATURES_LIGHT_LIST));
            Assert.Equal("60", Get(Constants.REGISTRY_TTL));
            Assert.Equal("Embedded", Get(Constants.REGISTRY_MODE));
            using (var profile = Registry.CurrentUser.OpenSubKey(ProfileKey))
            {
                Assert.Equal("Bmm-Standard", profile.GetValue("New Signature"));
                Assert.Equal("Bmm-Resp.-Standard", profile.GetValue("Reply-Forward Signature"));
            }
            Assert.StartsWith("Synchronisation effectuée", Helper.GetLastSyncMessage());
            Assert.Equal("Green", Helper.GetColor());
            Assert.Equal("/Resources/ic_check.png", Helper.GetIcon());
        }

        [Fact]
        public async Task LinkedMode_DownloadsNoImageAndKeepsItsAddress()
        {
            Tenant.SetParameter("mode", "Linked");

            await SyncAsync();

            Assert.Contains("src=\"" + Service.Address + "files/logo.png\"", File.ReadAllText(SignaturePath("Bmm-Standard")));
            Assert.False(Directory.Exists(Path.Combine(Folder, "Bmm-Standard")));
        }

        [Fact]
        public async Task SignatureNoLongerSent_IsDeletedOnTheNextSync()
        {
            // A second signature added for Alice must be written; removing it again at index 1
            // must delete its file and leave only "Bmm-Standard" in the list.
            Tenant.Users[Alice].Add(JObject.FromObject(new { Name = "Commercial", Template = "<p>Alice Martin, ventes</p>" }));
            await SyncAsync();
            Assert.True(File.Exists(SignaturePath("Bmm-Commercial")));

            Tenant.Users[Alice].RemoveAt(1);
            await SyncAsync();

            Assert.False(File.Exists(SignaturePath("Bmm-Commercial")));
            Assert.Equal("Bmm-Standard", Get(Constants.REGISTRY_SIGNATURES_LIST));
        }

        [Fact]
        public async Task ReplyTemplateSentLater_KeepsTheMainSignatureThatTheLightListHeld()
        {
            // Without a TemplateLight, the main signature must serve as reply signature. When the
            // reply template returns, the switch must neither delete the main file nor its image.
            var standard = Tenant.Users[Alice][0];
            var templateLight = standard["TemplateLight"];
            standard.Remove("TemplateLight");
            await SyncAsync();
            Assert.Equal("Bmm-Standard", Get(Constants.REGISTRY_SIGNATURES_LIGHT_LIST));

            standard["TemplateLight"] = templateLight;
            await SyncAsync();

            Assert.True(File.Exists(SignaturePath("Bmm-Standard")));
            Assert.True(File.Exists(Path.Combine(Folder, "Bmm-Standard", "logo.png")));
            Assert.Equal("Bmm-Resp.-Standard", Get(Constants.REGISTRY_SIGNATURES_LIGHT_LIST));
        }

        [Fact]
        public async Task TwoAddresses_WriteTheSignaturesOfEach()
        {
            // Two addresses joined by ";": each signature name must gain "_" and its address, and
            // the list must hold both in that order.
            Set(Constants.REGISTRY_EMAIL, Alice + ";" + Bob);

            await SyncAsync();

            Assert.Contains("Alice Martin", File.ReadAllText(SignaturePath("Bmm-Standard_" + Alice)));
            Assert.Contains("Bob Durand", File.ReadAllText(SignaturePath("Bmm-Standard_" + Bob)));
            Assert.Equal("Bmm-Standard_" + Alice + ";Bmm-Standard_" + Bob, Get(Constants.REGISTRY_SIGNATURES_LIST));
        }

        [Fact]
        public async Task BannerMode_AddsTheBanner_AndTheNextSyncWithoutItRemovesIt()
        {
            // The first sync has no banner, so the second must add it to an existing file and the
            // third, after the parameter is removed, must take it out.
            await SyncAsync();
            Tenant.SetParameter("banner", "true");
            await SyncAsync();
            Assert.Contains("<div class=\"BmmBanner\">", File.ReadAllText(SignaturePath("Bmm-Standard")));

            Tenant.Parameters.RemoveAll(p => (string)p["ParamName"] == "banner");
            await SyncAsync();

            Assert.DoesNotContain("BmmBanner", File.ReadAllText(SignaturePath("Bmm-Standard")));
        }

        [Fact]
        public async Task NoSignatureAssignedWithStrictBehavior_DeletesTheLocalSignatures()
        {
            // After a first sync, Alice loses all her signatures while strictbehavior is on. Her
            // file, image folder and list must all be cleared, with the message that none is
            // assigned.
            await SyncAsync();
            Tenant.Users.Remove(Alice);
            Tenant.SetParameter("strictbehavior", "true");

            await SyncAsync();

            Assert.False(File.Exists(SignaturePath("Bmm-Standard")));
            Assert.False(Directory.Exists(Path.Combine(Folder, "Bmm-Standard")));
            Assert.Equal("", Get(Constants.REGISTRY_SIGNATURES_LIST));
            Assert.Equal("Pas de signature affectée", Helper.GetLastSyncMessage());
        }

        /// <summary>
        /// An empty key, a refused key and an empty address must each end in a red status with its
        /// own message rather than an exception.
        /// </summary>
        [Theory]
        [InlineData("", Alice, "Clé de sécurité non définie !")]
        [InlineData("refused-key", Alice, "Erreur de paramétrage")]
        [InlineData("demo-key", "", "Adresse eMail vide !")]
        public async Task Errors_EndWithTheirMessageAndWithoutAnException(string apiKey, string email, string message)
        {
            Set(Constants.REGISTRY_APIKEY, apiKey);
            Set(Constants.REGISTRY_EMAIL, email);

            await SyncAsync();

            Assert.Equal(message, Helper.GetLastSyncMessage());
            Assert.Equal("Red", Helper.GetColor());
        }
    }
}
