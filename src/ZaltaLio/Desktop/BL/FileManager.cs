/*
 * Synchronizes HTML mail signatures in the signatures folder with signatures received from a
 * server, and adds or removes a banner in those files. ReplaceSignature drives the main path. For
 * each received template, ManageTemplate may download its images into a folder named after the
 * signature and rewrite their links (ManageImages), then writes the .htm file (WriteSignature) and
 * records the name. The recorded names become the default new and reply signatures, set through
 * Word's COM email options and through Outlook profile registry keys. ManageLocalSignatures then
 * deletes the files of names stored in the registry by an earlier run but not kept by this one.
 * The folder and image mode are read from the registry under Software\ZaltaLio at each use,
 * falling back to the roaming AppData signatures folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using ZaltaLio.Desktop.DTO;
using ZaltaLio.Desktop.Utils;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using NLog;
using Application = Microsoft.Office.Interop.Word.Application;

namespace ZaltaLio.Desktop.BL
{
    /// <summary>
    /// Class FileManager.
    /// </summary>
    public class FileManager
    {
        /// <summary>
        /// Email address or addresses read from the registry by ReplaceSignature; after several
        /// addresses it holds the last one processed. ReplaceBanners passes it on as the Outlook
        /// account, so it is null there unless ReplaceSignature has set it on this instance first.
        /// </summary>
        private string _mail;

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets or sets the application data.
        /// </summary>
        /// <value>The application data.</value>
        public string AppData { get; set; }

        /// <summary>
        /// The web request manager
        /// </summary>
        WebRequestManager webRequestManager = new WebRequestManager();
        /// <summary>
        /// Initializes a new instance of the <see cref="FileManager"/> class.
        /// </summary>
        public FileManager()
        {
            // Roaming application data folder of the current user; the default signatures folder
            // is built under it whenever the SignaturesFolder registry value is empty.
            AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }
        /// <summary>
        /// Manages the template.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="template">The template.</param>
        /// <param name="managedSignatures">The managed signatures.</param>
        public void ManageTemplate(string name, string template, List<string> managedSignatures)
        {

            logger.Info("Gestion des template");
            // A null or empty template writes nothing and leaves the name out of
            // managedSignatures, so ManageLocalSignatures will not keep an older file of that
            // name.
            if (!string.IsNullOrEmpty(template))
            {
                var signatureMode = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Mode");
                // Images are downloaded locally only when Mode is unset or "Embedded"; any other
                // mode keeps the remote image URLs in the written HTML.
                if (string.IsNullOrEmpty(signatureMode) || signatureMode == "Embedded")
                {
                    template = ManageImages(template, name);
                }

                WriteSignature(template, name);
                // Adding the name marks it as kept; the caller's list later replaces the stored
                // registry list and decides which old files survive cleanup.
                managedSignatures.Add(name);
            }
        }
        /// <summary>
        /// Manages the images.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="name">The name.</param>
        /// <returns>System.String.</returns>
		public string ManageImages(string template, string name)
        {
            logger.Info("Gestion des images");
            // Each parsed image gives a URI and a file name. For each one, the file is downloaded
            // into a subfolder named after the signature, and the absolute URI in the HTML is
            // replaced by a path relative to the signatures folder, so the .htm and its images
            // stay together.
            var images = Helper.ParseImages(template);
            var signaturesFolder = string.Empty;
            var dir = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "SignaturesFolder");
            if (string.IsNullOrEmpty(dir))
            {
                signaturesFolder = this.AppData + "\\\\Microsoft\\Signatures";
            }
            else
            {
                signaturesFolder = dir;
            }
            logger.Info("Ecriture des images dans le dossier : " + signaturesFolder);
            // For name "Bmm-Sales" this yields signaturesFolder\Bmm-Sales, next to the
            // Bmm-Sales.htm that WriteSignature writes.
            string imageFolder = string.Format("{0}\\{1}", signaturesFolder, name);
            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }
            using (var myClient = new WebClient())
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this choice also
                // applies to any HTTPS request made later in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                foreach (var image in images)
                {
                    try
                    {
                        string destinationFile = string.Format("{0}\\{1}", imageFolder, image.Name);
                        // Image names that resolve outside the image folder, such as ones holding
                        // "..\", are skipped; the template then keeps the remote URL for that
                        // image.
                        if (!IsInsideFolder(imageFolder, destinationFile))
                        {
                            logger.Warn("Nom d'image invalide ignoré - " + image.Name);
                            continue;
                        }
                        // Relative link with a forward slash, e.g. "Bmm-Sales/logo.png", pointing
                        // into the image folder next to the .htm file.
                        string newImageSrc = string.Format("{0}/{1}", name, image.Name);
                        myClient.DownloadFile(image.Uri, destinationFile);
                        // Replace swaps every occurrence of the URI. It runs only after a
                        // successful download, so a failed image keeps its original link.
                        template = template.Replace(image.Uri.AbsoluteUri, newImageSrc);
                    }
                    catch (Exception ex)
                    {
                        // One failing image is logged and skipped; the remaining images are still
                        // processed.
                        logger.Error(ex, "Erreur lors du traitement d'une image - " + image.Name);
                    }
                }
            }
            return template;
        }

        /// <summary>
        /// Returns true when path, once made absolute, lies under folder. The separator appended to
        /// the root stops a sibling with a longer name from matching: for folder C:\S\Bmm-A the
        /// root is C:\S\Bmm-A\, so C:\S\Bmm-A2\x.png is rejected while C:\S\Bmm-A\x.png passes. The
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes the signature.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="name">The name.</param>
        /// <param name="encode">The encode.</param>
        public void WriteSignature(string template, string name, Encoding encode = null)
        {
            // UTF-8 is the default for new signatures; ReplaceBanners and DeleteBanners pass the
            // encoding detected in the existing file, so the rewrite keeps it.
            if (encode == null)
                encode = Encoding.UTF8;

            logger.Info("Enregistrement du template en local");
            if (!string.IsNullOrEmpty(template))
            {
                try
                {
                    var dir = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "SignaturesFolder");
                    var name_file=string.Empty;
                    if (string.IsNullOrEmpty(dir))
                    {
                        // The signature file is <name>.htm directly in the signatures folder;
                        // File.WriteAllText replaces any existing file of that name.
                        name_file = this.AppData + "\\\\Microsoft\\Signatures\\" + name + ".htm";
                    }
                    else
                    {
                        name_file = dir + "\\" + name + ".htm";
                    }
                    logger.Info("Ecriture de la signature : " + name_file);
                    File.WriteAllText(name_file, template, encode);
                }
                catch (Exception ex)
                {
                    // Write errors are logged and not rethrown, so ManageTemplate still records
                    // the name as managed.
                    logger.Error(ex, "Erreur lors de l'écriture de la signature " + name);
                }
            }
        }

        /// <summary>
        /// Processes the signature.
        /// </summary>
        public void ReplaceSignature(IProgress<int> progress, ClientResultDTO bmmInfos, bool copyResponse)
        {
            
            logger.Info("Gestion de la signature");
            _mail = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Email");
            // Without an Email value in the registry nothing is synced, and no file or registry
            // list changes.
            if (string.IsNullOrEmpty(_mail)) return;

            else if (!_mail.Contains(";"))
            {
                // Runs only when at least one signature has a non-empty template; otherwise
                // existing files and registry lists stay as they are.
                if (bmmInfos.Signatures != null && bmmInfos.Signatures.Count > 0 && bmmInfos.Signatures.Where(x => !string.IsNullOrEmpty(x.Template)).ToList().Count > 0)
                {

                    logger.Info("Gestion des signatures récupérées");
                    var managedSignatures = new List<string>();
                    var managedLightSignatures = new List<string>();
                    foreach (var signature in bmmInfos.Signatures)
                    {
                        logger.Info("Gestion de la signature " + signature.Name);
                        var safeName = Helper.GetSafeName(signature.Name);
                        // Example: a signature named "Sales" whose safe name stays "Sales" gives
                        // "Bmm-Sales" for new mail and "Bmm-Resp.-Sales" for replies.
                        var name = "Bmm-" + safeName;
                        var lightname = "Bmm-Resp.-" + safeName;
                        ManageTemplate(name, signature.Template, managedSignatures);
                        if (copyResponse)
                        {
                            // Without a reply template, the reply slot reuses the main template
                            // and name. The same Bmm-Sales.htm is then written a second time and
                            // Bmm-Sales enters the light list, where ManageLocalSignatures keeps
                            // it as in use.
                            if (signature.TemplateLight == null)
                            {
                                signature.TemplateLight = signature.Template;
                                lightname = name;
                            }
                            
                                ManageTemplate(lightname, signature.TemplateLight, managedLightSignatures);
                            
                        }

                        // Timestamp of the last change, rewritten after each signature.
                        RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Modified", DateTime.Now.ToString(),
                          RegistryValueKind.String);
                    }
                    // Both default setters take the first name of each list; the Word-based one
                    // runs only in this single-address path.
                    SetDefaultSignatureWithWord(managedSignatures, managedLightSignatures, copyResponse);
                    SetDefaultSignatureWithWordV2(managedSignatures, managedLightSignatures, _mail, copyResponse);
                    // The main list is stored before the light list, because cleaning the light
                    // list reads the main list back from the registry to spare names still in use.
                    ManageLocalSignatures(managedSignatures, "ListOfSignatures");
                    ManageLocalSignatures(managedLightSignatures, "ListOfLightSignatures");
                }
            }
            else
            {
                String[] listMail = _mail.Split(';');
                // Names are gathered across all addresses, so the final cleanup deletes only what
                // no address produced.
                var total_managedSignatures = new List<string>();
                var total_managedLightSignatures = new List<string>();
                foreach (String one_mail in listMail)
                {
                    _mail = one_mail;
                    // The server endpoint comes from the AppParams entry named "endpoint"; First
                    // throws if there is none, and that exception leaves this method.
                    var result = webRequestManager.GetBoostBannerSignature(_mail, bmmInfos.AppParams.First(x => x.ParamName.Equals("endpoint")).ParamValue);
                    if (result.Result.Signatures != null && result.Result.Signatures.Count > 0 && result.Result.Signatures.Where(x => !string.IsNullOrEmpty(x.Template)).ToList().Count > 0)
                    {

                        logger.Info("Gestion des signatures récupérées");
                        var managedSignatures = new List<string>();
                        var managedLightSignatures = new List<string>();
                       
                        foreach (var signature in result.Result.Signatures)
                        {
                            logger.Info("Gestion de la signature " + signature.Name);
                            // Suffixing the address keeps equal signature names of two addresses
                            // from overwriting each other, e.g. "Bmm-Sales_<address>".
                            var safeName = Helper.GetSafeName(signature.Name) + "_" + _mail;
                            var name = "Bmm-" + safeName;
                            var lightname = "Bmm-Resp.-" + safeName;
                            ManageTemplate(name, signature.Template, managedSignatures);
                            if (copyResponse)
                            {
                                if (signature.TemplateLight == null)
                                {
                                    signature.TemplateLight = signature.Template;
                                    lightname = name;
                                }
                                ManageTemplate(lightname, signature.TemplateLight, managedLightSignatures);
                            }

                            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Modified", DateTime.Now.ToString(),
                              RegistryValueKind.String);
                        }
                        // Only the Outlook registry defaults are set here, once per address, so
                        // each account gets the first signature produced for it.
                        SetDefaultSignatureWithWordV2(managedSignatures, managedLightSignatures, _mail, copyResponse);
                        total_managedSignatures.AddRange(managedSignatures);
                        total_managedLightSignatures.AddRange(managedLightSignatures);
                    }
                }
                
                // Cleanup runs once after all addresses, with the combined lists, in the same
                // main-then-light order as the single-address path.
                ManageLocalSignatures(total_managedSignatures, "ListOfSignatures");
                ManageLocalSignatures(total_managedLightSignatures, "ListOfLightSignatures");
            }
        }

        /// <summary>
        /// Replaces the banners.
        /// </summary>
        /// <param name="bannerText">The banner text.</param>
        public void ReplaceBanners(string bannerText, bool copyResponse)
        {
            // With no signature files, the banner becomes a standalone Bmm-Sign signature that is
            // listed and made the default; otherwise it is inserted into every .htm file of the
            // folder. The Modified timestamp is written at the end in both cases, even when
            // bannerText is null.
            var signaturesFolder = string.Empty;
            var dir = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "SignaturesFolder");
            if (string.IsNullOrEmpty(dir))
            {
                signaturesFolder = this.AppData + "\\\\Microsoft\\Signatures\\";
            }
            else
            {
                signaturesFolder = dir+"\\";
            }
            var dirInfo = new DirectoryInfo(signaturesFolder);
            // Exists is checked first, so GetFiles is never called on a missing folder.
            if (!Directory.Exists(signaturesFolder) || dirInfo.GetFiles().Count() == 0)
            {
                if (bannerText != null)
                {
                    if (bannerText.Contains("<a href=\"\">"))
                    {
                        // An empty link is unwrapped: every <a href=""> and every </a> in the text
                        // are removed, keeping the link content.
                        bannerText = bannerText.Replace("<a href=\"\">", "").Replace("</a>", "");
                    }
                    // The BmmBanner div is the marker that DeleteBanners searches for to cut the
                    // banner back out.
                    var banner = string.Format("<div class=\"BmmBanner\">{0}</div>", bannerText);
                    var signatureMode = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Mode");
                    if (string.IsNullOrEmpty(signatureMode) || signatureMode == "Embedded")
                    {
                        banner = ManageImages(banner, "Bmm-Sign");
                    }
                    WriteSignature(banner, "Bmm-Sign");
                    // This replaces the stored main list with Bmm-Sign alone; older names in it
                    // are cleaned up, and on this path the folder holds no files for them.
                    ManageLocalSignatures(new List<string>() { "Bmm-Sign" }, "ListOfSignatures");
                    SetDefaultSignatureWithWord(new List<string>() { "Bmm-Sign" }, new List<string>(), copyResponse);
                    SetDefaultSignatureWithWordV2(new List<string>() { "Bmm-Sign" }, new List<string>(), _mail, copyResponse);
                }
            }
            else
            {
                foreach (var file in dirInfo.GetFiles())
                {
                    if (file.Name.Contains(".htm"))
                    {
                        // Name without extension, e.g. "Bmm-Sales.htm" gives "Bmm-Sales", so
                        // WriteSignature rewrites the same file and ManageImages uses that
                        // signature's own image folder.
                        var fileName = file.Name.Substring(0, file.Name.IndexOf(".htm"));
                        // The encoding detected from the file is used both to read it and to write
                        // it back.
                        var encode = Helper.GetEncoding(file.FullName);
                        var text = File.ReadAllText(file.FullName, encode);
                        if (bannerText != null)
                        {
                            if (bannerText.Contains("<a href=\"\">"))
                            {
                                bannerText = bannerText.Replace("<a href=\"\">", "").Replace("</a>", "");
                            }
                            var banner = string.Format("<div class=\"BmmBanner\">{0}</div>", bannerText);
                            var signatureMode = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Mode");
                            if (string.IsNullOrEmpty(signatureMode) || signatureMode == "Embedded")
                            {
                                banner = ManageImages(banner, fileName);
                            }
                            // The position is taken from a lowercased copy, so a body end tag in
                            // any case is found. The banner goes right before it, or is appended
                            // when the file has none.
                            if (text.ToLower().Contains("</body>"))
                            {
                                text = text.Insert(text.ToLower().IndexOf("</body>"), banner);
                            }
                            else
                            {
                                text += banner;
                            }

                            WriteSignature(text, fileName, encode);
                        }
                    }
                }
            }
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "Modified", DateTime.Now.ToString(),
                           RegistryValueKind.String);
        }

        /// <summary>
        /// Deletes the banners.
        /// </summary>
        public void DeleteBanners()
        {
            // Undoes ReplaceBanners. The standalone Bmm-Sign signature and its image folder are
            // deleted, and in every other .htm file the banner div is cut out and the file
            // rewritten in its own encoding. Nothing happens when the folder is missing.
            var signaturesFolder = string.Empty;
            var dir = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "SignaturesFolder");
            if (string.IsNullOrEmpty(dir))
            {
                signaturesFolder = this.AppData + "\\\\Microsoft\\Signatures\\";
            }
            else
            {
                signaturesFolder = dir+"\\";
            }
            if (Directory.Exists(signaturesFolder))
            {
                var dirInfo = new DirectoryInfo(signaturesFolder);
                foreach (var file in dirInfo.GetFiles())
                {
                    if (file.Name.Contains("Bmm-Sign.htm"))
                    {
                        file.Delete();
                        // The Bmm-Sign image folder written by ManageImages is removed together
                        // with all its content.
                        if (Directory.Exists(dirInfo + "\\Bmm-Sign"))
                        {
                            Directory.Delete(dirInfo + "\\Bmm-Sign", true);
                        }
                    }
                    else if (file.Name.Contains(".htm"))
                    {
                        var fileName = file.Name.Substring(0, file.Name.IndexOf(".htm"));
                        var encode = Helper.GetEncoding(file.FullName);
                        var text = File.ReadAllText(file.FullName, encode);
                        // Only files where the banner div starts after the first character are
                        // changed.
                        if (text.IndexOf("<div class=\"BmmBanner\">") > 0)
                        {
                            var part1 = text.Substring(0, text.IndexOf("<div class=\"BmmBanner\">"));
                            var part2 = text.Substring(text.IndexOf("<div class=\"BmmBanner\">"));
                            // The banner goes just before </body> or at the end, so its own closing
                            // tag is the last one, whatever divs it holds.
                            part2 = part2.Substring(part2.LastIndexOf("</div>") + 6);
                            // Example: for "<p>x</p><div
                            // class="BmmBanner"><div>y</div></div></body>", part1 is "<p>x</p>".
                            // Skipping the 6 characters of the last "</div>" leaves part2 as
                            // "</body>", so the file becomes "<p>x</p></body>".
                            text = part1 + part2;
                            WriteSignature(text, fileName, encode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Manages the local signatures.
        /// </summary>
        /// <param name="managedSignatures">The managed signatures.</param>
        /// <param name="registryEntry">The registry entry.</param>
            public void ManageLocalSignatures(List<string> managedSignatures, string registryEntry)
        {
            //gestion des signatures obsolètes
            logger.Info("Supression des anciens templates");
            // Names from the previous run are stored ';'-separated under registryEntry, and every
            // stored name missing from managedSignatures loses its .htm file and image folder.
            // Then managedSignatures, including names whose deletion failed, replaces the stored
            // list, so it must hold every name that should survive.
            var signatures = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", registryEntry);
			
            if (!string.IsNullOrEmpty(signatures))
            {
                // Empty parts, e.g. from "A;;B" or a trailing ';', are dropped.
                var signaturesToClean = signatures.Split(';').Where(x => !string.IsNullOrEmpty(x)).ToList();
                if (signaturesToClean != null && signaturesToClean.Count > 0)
                {
                    var signaturesFolder = string.Empty;
                    var dir = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", "SignaturesFolder");
                    if (string.IsNullOrEmpty(dir))
                    {
                        signaturesFolder = this.AppData + "\\\\Microsoft\\Signatures";
                    }
                    else
                    {
                        signaturesFolder = dir;
                    }
                    // The light list holds the main name of a signature without a reply template;
                    // a name that the main list, written just before, now holds is still in use.
                    var inUse = registryEntry == Constants.REGISTRY_SIGNATURES_LIGHT_LIST ? RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_ZALTALIO, Constants.REGISTRY_SIGNATURES_LIST).Split(';') : new string[0];
                    // Except also removes duplicates. Example: stored "A;B;C", managed [A],
                    // nothing in use: B and C are deleted and the registry then holds "A".
                    var signaturesToDelete = signaturesToClean.Except(managedSignatures).Except(inUse).ToList();
                    foreach (var signatureName in signaturesToDelete)
                    {
                        // Same layout as ManageImages and WriteSignature: <folder>\<name> for
                        // images and <folder>\<name>.htm for the signature.
                        var pathImage = string.Format("{0}\\{1}", signaturesFolder, signatureName);
                        var pathMail = string.Format("{0}\\{1}.htm", signaturesFolder, signatureName);
                        try
                        {
                            if (File.Exists(pathMail))
                            {
                                File.Delete(pathMail);
                            }
                            if (Directory.Exists(pathImage))
                            {
                                Directory.Delete(pathImage, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Kept in the list, so the next sync tries again.
                            managedSignatures.Add(signatureName);
                            logger.Error(ex, "Erreur lors de la suppression de la signature " + signatureName);
                        }
                    }
                    
                }
            }
            
            // An empty list stores an empty string, so the next run has nothing to clean.
            var signatureInline = string.Join(";", managedSignatures);
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, "Software\\ZaltaLio", registryEntry, signatureInline,
                                             RegistryValueKind.String);
        }

        /// <summary>
        /// Sets the default signature with word v2.
        /// </summary>
        /// <param name="managedSignatures">The managed signatures.</param>
        /// <param name="managedLightSignatures">The managed light signatures.</param>
        /// <param name="account">The account.</param>
        public void SetDefaultSignatureWithWordV2(List<string> managedSignatures, List<string> managedLightSignatures, string account, bool copyResponse)
        {
            // Sets the default new and reply signatures of one mail account directly in the
            // Outlook profile registry. The first name of each list is used, and the reply name
            // falls back to the main one; with both lists empty, an empty name is written.
            try
            {
                // Only this profile subkey under Office versions 13.0 to 16.0 is searched;
                // versions whose key is absent are skipped.
                string[] outlookVersions = { @"Software\Microsoft\Office\13.0\Outlook\Profiles\Outlook\9375CFF0413111d3B88A00104B2A6676",
                                      @"Software\Microsoft\Office\14.0\Outlook\Profiles\Outlook\9375CFF0413111d3B88A00104B2A6676",
                                      @"Software\Microsoft\Office\15.0\Outlook\Profiles\Outlook\9375CFF0413111d3B88A00104B2A6676",
                                      @"Software\Microsoft\Office\16.0\Outlook\Profiles\Outlook\9375CFF0413111d3B88A00104B2A6676"
            };

                string defaultSignature = string.Empty;
                string defaultLightSignature = string.Empty;

                if (managedSignatures.Count > 0)
                {
                    defaultSignature = managedSignatures[0];
                }
                if (managedLightSignatures.Count > 0)
                {
                    defaultLightSignature = managedLightSignatures[0];
                }
                else
                {
                    defaultLightSignature = defaultSignature;
                }
                foreach (string entry in outlookVersions)
                {
                    using (var reg = Registry.CurrentUser.OpenSubKey(entry))
                    if (reg != null)
                    {
                        string[] accKeys = reg.GetSubKeyNames();

                        // Sift through each account in the outlook entry
                        foreach (string strKey in accKeys)
                        {
                            // Each account subkey is opened writable. Equals(object, object)
                            // compares the stored Account Name with account by value, and a null
                            // account matches subkeys that have no such value.
                            using (RegistryKey regKey = reg.OpenSubKey(strKey, true))
                            if (Equals(regKey.GetValue("Account Name"), account))
                            {
                                regKey.SetValue("New Signature", defaultSignature);
                                if (copyResponse)
                                {
                                    // The reply value is written only when copyResponse is set;
                                    // otherwise the existing reply setting is left unchanged.
                                    regKey.SetValue("Reply-Forward Signature", defaultLightSignature);
                                }
                            }
                        }



                    }

                }
            }
            catch (Exception ex)
            {
                // Any error, such as a key that cannot be opened for writing, stops the remaining
                // versions and accounts and is only logged.
                logger.Error(ex, "Erreur lors de la définition de la signature par défaut dans le profil Outlook");
            }
        }

        /// <summary>
        /// Sets the default signature with word.
        /// </summary>
        /// <param name="managedSignatures">The managed signatures.</param>
        /// <param name="managedLightSignatures">The managed light signatures.</param>
        public void SetDefaultSignatureWithWord(List<string> managedSignatures, List<string> managedLightSignatures, bool copyResponse)
        {
            // Sets the default new and reply signatures through Word's COM email options, picking
            // the first name of each list with the same fallback as SetDefaultSignatureWithWordV2.
            logger.Info("Définition de la signature par défaut");
            string defaultSignature = string.Empty;
            string defaultLightSignature = string.Empty;
            if (managedSignatures.Count > 0)
            {
                defaultSignature = managedSignatures[0];
            }
            if (managedLightSignatures.Count > 0)
            {
                defaultLightSignature = managedLightSignatures[0];
            }
            else
            {
                defaultLightSignature = defaultSignature;
            }
            logger.Info("Initialisation de l'API Word");
            try
            {
                Microsoft.Office.Interop.Word.Application wApp = null;

                logger.Info("Utilisation de l'API Word");
                // Creates a Word instance from its COM class ID; this throws when that class is
                // not registered, and the catch below logs it.
                wApp = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(
        Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
				// The property writes run on another thread through BeginInvoke, so a COM call
				// that hangs cannot hold this method past the wait below.
				Func<Boolean> setWordSignatures = () =>
            {
                wApp.Application.EmailOptions.EmailSignature.NewMessageSignature = defaultSignature;
                if (copyResponse)
                {
                    wApp.Application.EmailOptions.EmailSignature.ReplyMessageSignature = defaultLightSignature;
                }
                return true;
            };
            var invocation = setWordSignatures.BeginInvoke(null, null);
            // Waits at most 10000 ms, that is 10 seconds. On timeout the result is not collected,
            // the abort is logged, and Word is still quit below.
            if (invocation.AsyncWaitHandle.WaitOne(10000))
            {
                // Throws here what the action threw, so no failure is logged as a success.
                setWordSignatures.EndInvoke(invocation);
                logger.Info("Utilisation de l'API Word avec succès");
            }
            else
            {
                logger.Info("Utilisation de l'API Word avortée");
            }
                if (wApp != null)
                {
                    // Type.Missing lets Quit use Word's defaults for saving, format and routing.
                    object saveChanges = Type.Missing;
                    object originalFormat = Type.Missing;
                    object routeDocument = Type.Missing;
                    ((_Application)wApp).Quit(ref saveChanges, ref originalFormat, ref routeDocument);
                    // Releases this process's reference to the COM object once Quit has returned.
                    Marshal.ReleaseComObject(wApp);
                }
            }
            catch (Exception ex)
            {
                // Creation, property and quit errors are only logged; in ReplaceSignature the
                // registry-based setter still runs afterwards.
                logger.Error(ex, "Erreur lors de la définition de la signature par défaut");
            }
        }
    }
}
