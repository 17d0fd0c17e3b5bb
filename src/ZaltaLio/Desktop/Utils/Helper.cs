/*
 * Static helpers, most of them built on the values under HKCU\Software\ZaltaLio read through
 * RegistryTools, which gives an empty string for anything missing, so checks use IsNullOrEmpty.
 * The status text, color and icon all give a stored Error value priority over the Modified time.
 * The class also sets the Outlook options, finds the user's email address, picks the API key and
 * service address, extracts image links from HTML, converts between RTF and plain text, and
 * detects a file's encoding.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using NLog;
using Microsoft.Office.Interop.Outlook;
using ZaltaLio.Desktop.DTO;
using System;
using System.Text;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.DirectoryServices.AccountManagement;
using System.Windows.Forms;

namespace ZaltaLio.Desktop.Utils
{
    public static class Helper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keeps only ASCII letters, digits, spaces and hyphens; for example "Sign_é 2!" becomes
        /// "Sign 2".
        /// </summary>
        internal static string GetSafeName(this string name)
        {
            logger.Info("Récupération d'une chaine de caractères uniquement alpha-numérique");
            var rgx = new Regex("[^a-zA-Z0-9 -]");
            return rgx.Replace(name, "");
        }

        /// <summary>
        /// Returns true when modified is empty or more than TTL minutes old; for example, with TTL
        /// 60 a time stamp 61 minutes old gives true and one 30 minutes old gives false. Text that
        /// fails to parse leaves modifiedDate at DateTime.MinValue, which also gives true.
        /// </summary>
        internal static bool NeedUpdate(string modified, int TTL)
        {
            logger.Info("Vérification de la nécessité d'une mise à jour");
            if (string.IsNullOrEmpty(modified))
                return true;
            DateTime.TryParse(modified, out var modifiedDate);
            if (DateTime.Now > modifiedDate.AddMinutes(TTL))
                return true;
            return false;
        }

        /// <summary>
        /// Makes one ImageDTO for each distinct absolute URI found in a quoted img src, named after
        /// its last path segment. Two tags with the same src give one entry, while two URLs that
        /// end in the same file name give two entries with the same Name. Each src must be
        /// absolute, because new Uri rejects relative text.
        /// </summary>
        internal static List<ImageDTO> ParseImages(string template)
        {
            logger.Info("Récupération des images dans un template");
            var images = new List<ImageDTO>();
            string pattern = @"<img.+?src=[\""'](?<url>.*?)[\""'].*?>";
            MatchCollection matches = Regex.Matches(template, pattern);
            foreach (Match match in matches)
            {
                var uri = new Uri(match.Groups["url"].Value);
                var filename = Path.GetFileName(uri.LocalPath);
                if (!images.Exists(x=>x.Uri.AbsoluteUri == uri.AbsoluteUri))
                {
                    var imgDTO = new ImageDTO
                    {
                        Name = filename,
                        Uri = uri
                    };
                    images.Add(imgDTO);
                }
            }
            return images;
        }


        /// <summary>
        /// The status text is chosen in priority order: the stored Error message, then the Modified
        /// time with the month name and time of day, then a no-signature note when only Synced is
        /// set, then a no-sync note.
        /// </summary>
        internal static string GetLastSyncMessage()
        {
            logger.Info("Définition du dernier message de synchronisation");
            var error = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Error");
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }
            var modified = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Modified");
            var synced = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Synced");
            if (!string.IsNullOrEmpty(modified))
            {
                var converted = DateTime.Parse(modified);
                return "Synchronisation effectuée" + Environment.NewLine + converted.ToString("dd MMMM  yyyy | HH:mm:ss");
            }
            if (!string.IsNullOrEmpty(synced))
            {
                return "Pas de signature affectée";
            }
            return "Aucune synchronisation effectuée";
        }

        /// <summary>
        /// Blue when neither Error nor Modified is set, Red whenever Error is set, and Green when
        /// only Modified is set. GetIcon follows the same order with the info, alert and check
        /// images.
        /// </summary>
        internal static string GetColor()
        {
            var error = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Error");
            var modified = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Modified");
            if (string.IsNullOrEmpty(error) && string.IsNullOrEmpty(modified))
                return "Blue";
            if (!string.IsNullOrEmpty(error))
                return "Red";
            if (!string.IsNullOrEmpty(modified))
                return "Green";
            return "Red";
        }

        internal static string GetIcon()
        {
            var error = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Error");
            var modified = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Modified");
            if (string.IsNullOrEmpty(error) && string.IsNullOrEmpty(modified))
                return @"/Resources/ic_info.png";
            if (!string.IsNullOrEmpty(error))
                return @"/Resources/ic_alert.png";
            if (!string.IsNullOrEmpty(modified))
            {
                var date = DateTime.Parse(modified);
                return @"/Resources/ic_check.png";
            }
            return @"/Resources/ic_alert.png";
        }

        /// <summary>
        /// Stores message as the Error value, which then takes priority in the status text, color
        /// and icon. An empty string clears that priority; null writes nothing and keeps the
        /// earlier message.
        /// </summary>
        internal static void WriteLogMessage(string message)
        {
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Error", message, RegistryValueKind.String);
        }

        /// <summary>
        /// Sets Send Pictures With Document to 1 in the Outlook mail options of Office 14.0, 15.0
        /// and 16.0, and creates each key when it is missing.
        /// </summary>
        internal static void SetMandatoryKeys()
        {
            var keyName = "Send Pictures With Document";
            var keyValue = "1";
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Office\14.0\Outlook\Options\Mail", keyName, keyValue, RegistryValueKind.DWord);
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Office\15.0\Outlook\Options\Mail", keyName, keyValue, RegistryValueKind.DWord);
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Office\16.0\Outlook\Options\Mail", keyName, keyValue, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Tries the Exchange primary SMTP address of Outlook's current user first. Any exception
        /// there moves on to the directory address of the current Windows user, which is read on a
        /// worker thread and waited for up to 10 seconds. An empty string is returned when both
        /// fail or the wait runs out.
        /// </summary>
        public static string GetEmail()
        {
            logger.Info("Récupération de l'email via l'AD");
            try
            {
                Microsoft.Office.Interop.Outlook.Application outlookApp = new Microsoft.Office.Interop.Outlook.Application();
                Microsoft.Office.Interop.Outlook.MailItem mailItem = (Microsoft.Office.Interop.Outlook.MailItem)(outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem));
                Microsoft.Office.Interop.Outlook.Inspector inspector = mailItem.GetInspector;
                Microsoft.Office.Interop.Outlook.ExchangeUser exchangeUser = outlookApp.Session.CurrentUser.AddressEntry.GetExchangeUser();
                if (exchangeUser != null && !string.IsNullOrEmpty(exchangeUser.PrimarySmtpAddress))
                {
                    return exchangeUser.PrimarySmtpAddress;
                }
            }
            catch
            {

            }
            try
            {
                Task<string> task = Task.Run(() => UserPrincipal.Current.EmailAddress);
                if (task.Wait(TimeSpan.FromSeconds(10)))
                    return task.Result;
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// The machine-wide ApiKey takes priority; the per-user value is used only when the machine
        /// one is missing or empty.
        /// </summary>
        public static string GetApiKey()
        {
            var admin = RegistryTools.ReadFromRegistry(RegistryMode.LocalMachine, "Software\\ZaltaLio", "ApiKey");
            if (string.IsNullOrEmpty(admin))
            {
                return RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "ApiKey");
            }
            return admin;
        }

        /// <summary>
        /// Snapshot of the settings shown on the diagnostic screen, in display order.
        /// </summary>
        public static Dictionary<string, string> GetRegistryReport()
        {
            return new Dictionary<string, string>()
            {
                { "ApiKey", GetApiKey() },
                { "Email", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Email") },
                { "Modified", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Modified") },
                { "Mode", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Mode") },
                { "ListOfSignatures", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "ListOfSignatures") },
                { "ListOfLightSignatures", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "ListOfLightSignatures") },
                { "TTL", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "TTL") },
                { "SignaturesFolder", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "SignaturesFolder") },
                { "CheckForUpdate", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, @"Software\ZaltaLio\ZaltaLio.Desktop\AutoUpdate", "CheckForUpdate") },
                { "LastCheckTime", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, @"Software\ZaltaLio\ZaltaLio.Desktop\AutoUpdate", "LastCheckTime") },
                { "Send Pictures 14.0", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Office\14.0\Outlook\Options\Mail", "Send Pictures With Document") },
                { "Send Pictures 15.0", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Office\15.0\Outlook\Options\Mail", "Send Pictures With Document") },
                { "Send Pictures 16.0", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Office\16.0\Outlook\Options\Mail", "Send Pictures With Document") },
                { "Run", RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Run", "ZaltaLio") },
            };
        }

        /// <summary>
        /// Base address of every service call: the ServiceUrl value when it is set, else
        /// Constants.SERVICE_URL.
        /// </summary>
        public static string GetServiceUrl()
        {
            var serviceUrl = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_SERVICEURL);
            return string.IsNullOrEmpty(serviceUrl) ? Constants.SERVICE_URL : serviceUrl;
        }

        /// <summary>
        /// True only for text that bool.TryParse reads as true, such as "True" or "true".
        /// </summary>
        public static bool GetDiagnosticMode()
        {
            bool.TryParse(RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "DiagnosticMode"), out bool isDiag);
            return isDiag;
        }

        /// <summary>
        /// Converts RTF to plain text through a WinForms RichTextBox. WriteToRtfFile does the
        /// reverse, so formatting is not kept.
        /// </summary>
        public static string ReadFromRtf(string filePath)
        {
            using (RichTextBox rtBox = new RichTextBox())
            {
                string contents = File.ReadAllText(filePath);
                rtBox.Rtf = contents;
                return rtBox.Text;
            }
        }

        public static void WriteToRtfFile(string filePath, string content)
        {
            using (RichTextBox rtBox = new RichTextBox())
            {
                rtBox.Text = content;
                File.WriteAllText(filePath, rtBox.Rtf);
            }
        }
        /// <summary>
        /// The reader checks for a byte order mark on its first read, so one character is read
        /// before CurrentEncoding is taken. A file without a mark reports Encoding.Default.
        /// </summary>
        public static Encoding GetEncoding(string filename)
        {
            // Read the BOM
            using (var streamReader = new StreamReader(filename, Encoding.Default, true))
            {
                if (streamReader.Peek() >= 0)
                    streamReader.Read();

                return streamReader.CurrentEncoding;
            }
        }
    }
}
