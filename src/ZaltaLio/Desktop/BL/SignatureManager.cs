/*
 * Synchronises the current user's mail signatures with a remote service in a single pass,
 * ManageSignature, while reporting progress from 0 to 100. It checks for an API key and reads the
 * user's address from the registry. It then calls SetZaltaLioParameters, which fetches the service
 * parameters, lets SetAppParameters copy them into the registry and appParam, and may run a forced
 * install. With parameters and an address present, it fetches the assigned signatures and,
 * depending on the strictbehavior and banner parameters, clears local signatures, replaces banners
 * or hands the data to FileManager.ReplaceSignature. The early returns and the catch block end by
 * reporting progress 81 to 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZaltaLio.Desktop.Utils;
using ZaltaLio.Desktop.DTO;
using ZaltaLio.Desktop.Model;
using NLog;

namespace ZaltaLio.Desktop.BL
{
    /// <summary>
    /// One instance keeps state between its methods: ManageSignature sets _mail before
    /// SetZaltaLioParameters reads it, and SetAppParameters fills appParam before ManageSignature
    /// reads copyResponse. The appParam fields are overwritten only when their parameter arrives,
    /// so a reused instance keeps values from an earlier run.
    /// </summary>
    public class SignatureManager
    {
        // Logger
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Mail
        private string _mail;

        // Application data folder
        public string AppData { get; set; }

        // App parameters
        private ApplicationParameters appParam = new ApplicationParameters();

        // Management tools
        private FileManager fileManager = new FileManager();
        private WebRequestManager webRequestManager = new WebRequestManager();
        private InstallerManager installerManager = new InstallerManager();

        #region Constructor

        public SignatureManager()
        {
            // This is the current user's roaming application data folder; the property is public,
            // so callers may replace it.
            AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }
        #endregion Constructor

        /// <summary>
        /// Manages the signature.
        /// </summary>
        internal async Task ManageSignature(IProgress<int> progress)
        {
            try
            {
                Helper.WriteLogMessage("");

                // Progress
                ProgressSleep(progress, 0, 20);

                // Api key check
                if (string.IsNullOrEmpty(Helper.GetApiKey()))
                {
                    Helper.WriteLogMessage("Clé de sécurité non définie !");

                    // A missing or unreadable diagnostic value counts as false.
                    if (Helper.GetDiagnosticMode())
                    {
                        await webRequestManager.PostLog(new Exception("Clé de sécurité non définie !"), _mail);
                    }

                    // Progress
                    ProgressSleep(progress, 81, 100);
                    return;
                }

                // The address is read first, so the parameters request and the forced update for
                // listed users both see it.
                _mail = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_EMAIL);

                // Update ZaltaLio installation parameters
                ClientResultDTO bmmParams = await SetZaltaLioParameters();

                // User is authorized to use service ?
                if (bmmParams.AppParams != null)
                {
                    // Mail address registered ?
                    if (string.IsNullOrEmpty(_mail))
                    {
                        // SetZaltaLioParameters has already sent the parameters request with this
                        // empty or null address.
                        Helper.WriteLogMessage("Adresse eMail vide !");

                        if (Helper.GetDiagnosticMode())
                        {
                            await webRequestManager.PostLog(new Exception("Adresse eMail vide !"), _mail);
                        }

                        // Progress
                        ProgressSleep(progress, 81, 100);
                        return;
                    }

                    // Set mandatory keys (autoupdate and tenantId) 
                    Helper.SetMandatoryKeys();

                    // Progress
                    ProgressSleep(progress, 21, 40);

                    // Get signature from service
                    ClientResultDTO zaltaLioData = await webRequestManager.GetBoostBannerSignature(_mail, bmmParams.AppParams.First(x => x.ParamName.Equals("endpoint")).ParamValue);

                    // Any global signature for this user ?
                    if (zaltaLioData.Signatures.Count() == 0)
                    {
                        // The service returned an empty signature list for this address.
                        Helper.WriteLogMessage("Pas de signature affectée");

                        // Strict behavior = delete signature
                        if (bmmParams.AppParams.Where(c => c.ParamName == "strictbehavior").FirstOrDefault()?.ParamValue == "true")
                        {
                            // strictbehavior must equal exactly "true": the value "True" is
                            // ignored here, although the banner flag below accepts it. The banners
                            // are then deleted, and ManageLocalSignatures receives an empty list
                            // for both the full and the light signature lists.
                            fileManager.DeleteBanners();
                            fileManager.ManageLocalSignatures(new List<string>(), Constants.REGISTRY_SIGNATURES_LIST);
                            fileManager.ManageLocalSignatures(new List<string>(), Constants.REGISTRY_SIGNATURES_LIGHT_LIST);
                        }

                        if (Helper.GetDiagnosticMode())
                        {
                            await webRequestManager.PostLog(new Exception("Pas de signature affectée"), _mail);
                        }

                        // Progress
                        ProgressSleep(progress, 81, 100);
                        return;
                    }

                    // Progress
                    ProgressSleep(progress, 41, 60);

                    // The banner name is matched ignoring case, unlike the exact names used for
                    // strictbehavior and endpoint.
                    if (bmmParams.AppParams.Exists(p => p.ParamName.ToLower().Equals("banner")))
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any case and throws
                        // FormatException for other text, which ends in the outer catch.
                        if (Convert.ToBoolean(bmmParams.AppParams.Where(p => p.ParamName.ToLower().Equals("banner")).FirstOrDefault().ParamValue))
                        {
                            // Progress
                            ProgressSleep(progress, 61, 80);

                            // Banner mode clears the existing banners and installs the first
                            // signature's template, then returns without calling ReplaceSignature.
                            fileManager.DeleteBanners();
                            if (zaltaLioData.Signatures.Count() > 0)
                            {
                                fileManager.ReplaceBanners(zaltaLioData.Signatures[0].Template, appParam.copyResponse);
                            }

                            // Progress
                            ProgressSleep(progress, 81, 100);
                            return;
                        }
                    }
                    // Replace signature
                    ProgressSleep(progress, 61, 80);

                    // With several addresses, FileManager asks for each one's signatures at the
                    // "endpoint" parameter, so the parameters go with the signatures.
                    zaltaLioData.AppParams = bmmParams.AppParams;
                    // This is reached when banner is absent or false. copyResponse is set only if
                    // the service sent copyresponse and forcedbregistryupdate was not false;
                    // otherwise it keeps its default or a value from an earlier run.
                    fileManager.ReplaceSignature(progress, zaltaLioData, appParam.copyResponse);
                }
                else
                {
                    // The parameters came back without AppParams; this is logged as a security
                    // error, and no signature is touched.
                    Helper.WriteLogMessage("Erreur de sécurité");
                }

                // Progress
                ProgressSleep(progress, 81, 100);
            }
            catch (Exception ex)
            {
                // The general error is logged only when no Error value is stored under the
                // ZaltaLio key.
                if (string.IsNullOrEmpty(RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, "Error")))
                {
                    Helper.WriteLogMessage("Erreur générale");
                }

                if (Helper.GetDiagnosticMode())
                {
                    // _mail is still unset, or holds the address from an earlier run, if the
                    // failure came before it was read.
                    await webRequestManager.PostLog(ex, _mail);
                }

                // Progress
                ProgressSleep(progress, 81, 100);
            }
        }

        /// <summary>
        /// Sets ZaltaLio parameters.
        /// </summary>
        private async Task<ClientResultDTO> SetZaltaLioParameters()
        {
            // infos stays null if the request throws, and the caller then receives null.
            ClientResultDTO infos = null;

            try
            {
                // Get data from service
                infos = await webRequestManager.GetZaltaLioParameters(_mail);

                // Set application parameters
                SetAppParameters(infos);

                // Check for update
                if (appParam.forceUpdate)
                {
                    // For all users
                    if (appParam.userList == null)
                    {
                        // With no forceuser list, every user installs the update synchronously,
                        // before any signature is fetched.
                        installerManager.DownloadAndInstallSync();
                    }
                    // For specific users
                    else
                    {
                        // Whole addresses of the list, so one address inside another does not match.
                        if (appParam.userList.Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Contains(_mail))
                        {
                            // With forceuser "ann; bob,carl", the split yields ann, bob and carl.
                            // Contains compares exactly and case-sensitively, so an address stored
                            // as Bob would not match bob.
                            installerManager.DownloadAndInstallSync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is written only to the NLog logger, not through WriteLogMessage or the
                // diagnostic post.
                logger.Error(ex, "Erreur lors de la récupération des paramètres");
            }

            // Errors from the request, parameter parsing or the installer are logged here and not
            // passed on.
            return infos;
        }

        /// <summary>
        /// ProgressBar sleep
        /// </summary>
        private void ProgressSleep(IProgress<int> progress, int i, int y)
        {
            // Reports each value from i to y inclusive and sleeps 10 ms per step, so 81 to 100
            // makes 20 reports and takes about 200 ms. Thread.Sleep blocks the calling thread,
            // even inside the async ManageSignature.
            for (; i <= y; i++)
            {
                progress.Report(i);
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Applies the application parameters received from the service.
        /// </summary>
        private void SetAppParameters(ClientResultDTO bmmInfos)
        {
            // This is true by default, so the parameters are applied when forcedbregistryupdate is
            // absent.
            bool updateRegistry = true;
            var registryUpdateParam = bmmInfos.AppParams.Where(c => c.ParamName == "forcedbregistryupdate").FirstOrDefault();
            if (registryUpdateParam != null)
            {
                // A value other than true or false throws. SetZaltaLioParameters catches the
                // exception and returns infos without checking the forced update.
                updateRegistry = Convert.ToBoolean(registryUpdateParam.ParamValue);
            }
            // When false, no parameter is written or copied into appParam, so forceUpdate,
            // copyResponse and userList keep their earlier values; the sync time below is still
            // stored.
            if (updateRegistry)
            {
                foreach (ParamDTO param in bmmInfos.AppParams)
                {
                    // Names are matched exactly, and other names, such as endpoint, banner,
                    // strictbehavior and forcedbregistryupdate itself, are skipped here.
                    switch (param.ParamName)
                    {
                        // Autoupdate
                        case Constants.PARAM_AUTOUPDATE:
                            // The raw value is stored before Convert.ToBoolean parses it, so an
                            // invalid value is written first and then throws.
                            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_CHECKFORUPDATE, param.ParamValue, Microsoft.Win32.RegistryValueKind.String);
                            if (Convert.ToBoolean(param.ParamValue))
                            {
                                try
                                {
                                    // The stored last check time is parsed with the current
                                    // culture. If it is more than five minutes old, it is reset to
                                    // a fixed earlier time and the skipped version is cleared: a
                                    // check 10 minutes ago is reset, while one 2 minutes ago is
                                    // kept. Read and parse errors here are swallowed.
                                    if (!string.IsNullOrEmpty(RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_LASTCHECKTIME)))
                                    {
                                        if (Convert.ToDateTime(RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_LASTCHECKTIME)) < DateTime.Now.AddMinutes(-5))
                                        {
                                            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_LASTCHECKTIME, "01/01/2020 00:00:00", Microsoft.Win32.RegistryValueKind.String);
                                            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_SKIPTHISVERSION, string.Empty, Microsoft.Win32.RegistryValueKind.String);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            break;
                        // TTL
                        case Constants.PARAM_TTL:
                            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_TTL, param.ParamValue, Microsoft.Win32.RegistryValueKind.String);
                            break;
                        // Diagnostic mode
                        case Constants.PARAM_DIAGNOSTICMODE:
                            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_DIAGNOSTICMODE, param.ParamValue, Microsoft.Win32.RegistryValueKind.String);
                            break;
                        // Mode
                        case Constants.PARAM_MODE:
                            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_MODE, param.ParamValue, Microsoft.Win32.RegistryValueKind.String);
                            break;
                        // Force update
                        case Constants.PARAM_FORCEUPDATE:
                            appParam.forceUpdate = Convert.ToBoolean(param.ParamValue);
                            break;
                        // Reponse copie
                        case Constants.PARAM_COPYRESPONSE:
                            appParam.copyResponse = Convert.ToBoolean(param.ParamValue);
                            break;
                        // Forcer les utilisateurs
                        case Constants.PARAM_FORCEUSER:
                            // The list is cleared first, so a blank forceuser removes an earlier
                            // list, and a forced update then applies to every user.
                            appParam.userList = null;
                            if (!string.IsNullOrWhiteSpace(param.ParamValue))
                            {
                                appParam.userList = param.ParamValue;
                            }
                            break;
                    }
                }
            }
            // Stockage de la date de synchro
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_SYNCED, DateTime.Now.ToString(), Microsoft.Win32.RegistryValueKind.String);
        }
    }
}
