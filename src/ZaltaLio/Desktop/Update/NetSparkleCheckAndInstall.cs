using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using ZaltaLio.Desktop.Update.DTO;

namespace ZaltaLio.Desktop.Update
{
    /// <summary>
    /// Checks a downloaded installer against the publisher's DSA key, and runs it.
    /// </summary>
    public static class NetSparkleCheckAndInstall
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// True only when item.DsaSignature, the base64 DSA signature of the file's SHA-1 hash,
        /// verifies against the publisher's key; false when the signature, the key or the file is
        /// missing.
        /// </summary>
        public static bool CheckDSA(Sparkle sparkle, VersionDTO item, string filePath)
        {
            logger.Info("Vérification de la signature DSA de " + filePath);
            string keyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Utils.Constants.DSA_PUBLIC_KEY_FILE);
            if (string.IsNullOrEmpty(item.DsaSignature) || !File.Exists(keyPath) || !File.Exists(filePath))
            {
                logger.Info("Signature, clé publique ou fichier absent");
                return false;
            }

            using (var dsa = new DSACryptoServiceProvider())
            using (var sha1 = SHA1.Create())
            using (var stream = File.OpenRead(filePath))
            {
                dsa.FromXmlString(File.ReadAllText(keyPath));
                return dsa.VerifySignature(sha1.ComputeHash(stream), Convert.FromBase64String(item.DsaSignature));
            }
        }

        /// <summary>
        /// Starts Windows Installer on the file.
        /// </summary>
        public static void Install(Sparkle sparkle, string filePath)
        {
            logger.Info("Installation de " + filePath);
            Process.Start("msiexec", "/i \"" + filePath + "\"");
        }
    }
}
