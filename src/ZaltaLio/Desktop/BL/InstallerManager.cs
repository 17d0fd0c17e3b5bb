/*
 * Decides whether a newer release exists and, if so, downloads the installer package and installs
 * it. IsUpdateRequired asks GetLatestVersion for the highest version listed at VersionsUrl. It
 * then compares that version with the installed one reported by NetSparkleConfiguration.
 * DownloadAndInstallSync runs this check and saves the package to the temp folder. It installs the
 * package only after NetSparkleCheckAndInstall accepts its DSA signature. All steps block the
 * calling thread, and VersionsUrl can be changed between construction and the first check.
 */
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ZaltaLio.Desktop.Update.DTO;
using ZaltaLio.Desktop.Update;

namespace ZaltaLio.Desktop.BL
{
    public class InstallerManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public string AppData { get; set; }

        /// <summary>
        /// The versions address; Sparkle sets it to the one it was given.
        /// </summary>
        public string VersionsUrl { get; set; }

        public InstallerManager()
        {
            // Holds the roaming application data folder; the methods shown here never read it.
            AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Both parts are joined as is, so any separator between base URL and endpoint must
            // already be part of one of them.
            VersionsUrl = Utils.Helper.GetServiceUrl() + Utils.Constants.ENDPOINT_VERSION;
        }

        public void DownloadAndInstallSync()
        {
            if (IsUpdateRequired(out VersionDTO versionDTO))
            {
                // The file name is cut after the first ".msi" of the last URL segment, so
                // "App-1.2.msi?x=1" gives IndexOf 7, Substring(0, 11) and "App-1.2.msi", dropping
                // any query string.
                string[] pathSegments = versionDTO.MsiLink.Split('/');
                string fileName = pathSegments[pathSegments.Length - 1];
                int lastIndex = fileName.IndexOf(".msi");
                fileName = fileName.Substring(0, lastIndex + 4);
                // Expanding %temp% places the download in the current user's temp folder,
                // overwriting a previous file of the same name.
                string dwlPath = System.Environment.ExpandEnvironmentVariables("%temp%\\" + fileName);

                using (WebClient myWebClient = new WebClient())
                {
                    Uri dwlUri = new Uri(versionDTO.MsiLink);
                    myWebClient.DownloadFile(dwlUri, dwlPath); //local
                }

                // The downloaded file is installed only when its DSA signature check against the
                // fetched version data passes; otherwise it is left in the temp folder.
                if (NetSparkleCheckAndInstall.CheckDSA(null, versionDTO, dwlPath))
                {
                    NetSparkleCheckAndInstall.Install(null, dwlPath);
                }
            }
        }

        /// <summary>
        /// Returns true only when the fetched version is strictly greater than the installed one;
        /// any error while fetching is logged and yields false with a null latestVersion.
        /// </summary>
        public bool IsUpdateRequired(out VersionDTO latestVersion)
        {
            logger.Info("Téléchargement des informations de mise à jour");

            try
            {
                latestVersion = GetLatestVersion(Utils.Helper.GetApiKey());
            }
            catch (Exception ex)
            {
                logger.Info("Erreur lors de la récupération des informations de mise à jour " + ex.Message);
                latestVersion = null;
            }

            // GetLatestVersion returns an empty VersionDTO for an empty or null list, and that
            // case also ends here because its Version is null.
            if (latestVersion == null || latestVersion.Version == null || latestVersion.MsiLink == null)
            {
                logger.Info("Aucune information sur des mises à jour");
                return false;
            }

            logger.Info("Dernière version disponible est " + latestVersion.Version);
            NetSparkleConfiguration config = new NetSparkleConfiguration(null, true);
            Version installedVersion = new Version(config.InstalledVersion);

            // Version compares components numerically, so "2.10" beats "2.9", and an equal version
            // such as "2.1.0" against "2.1.0" means no update.
            if (new Version(latestVersion.Version) <= installedVersion)
            {
                logger.Info("Pas de mise à jour nécessaire");
                return false;
            }

            return true;
        }

        public VersionDTO GetLatestVersion(string apiKey)
        {
            var versions = new List<VersionDTO>();
            var result = new VersionDTO();

            // Sends a synchronous GET; network failures and error statuses surface as exceptions,
            // which IsUpdateRequired catches.
            var request = (HttpWebRequest)WebRequest.Create(VersionsUrl);
            request.Method = "GET";
            request.ContentType = "application/json";

            var response = request.GetResponse();

            var text = String.Empty;

            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                text = reader.ReadToEnd();
            }

            versions = JsonConvert.DeserializeObject<List<VersionDTO>>(text);

            if (versions != null && versions.Count > 0)
            {
                // Entries whose Version does not parse are ranked as 0.0, so they sort last; with
                // "1.9" and "1.10" the result is the "1.10" entry.
                result = versions.OrderByDescending(x =>
                {
                    Version parsed;
                    return Version.TryParse(x.Version, out parsed) ? parsed : new Version();
                }).FirstOrDefault();

            }

            return result;
        }
    }
}
