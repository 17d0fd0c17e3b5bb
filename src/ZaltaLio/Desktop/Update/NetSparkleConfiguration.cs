using System;
using System.Reflection;
using ZaltaLio.Desktop.Utils;

namespace ZaltaLio.Desktop.Update
{
    /// <summary>
    /// The installed version, and the AutoUpdate values that SignatureManager writes under
    /// Constants.REGISTRY_PATH_AUTOUPDATE.
    /// </summary>
    public class NetSparkleConfiguration
    {
        #region Properties

        /// <summary>
        /// Version of the reference assembly, e.g. "1.0.0.0".
        /// </summary>
        public string InstalledVersion { get; }

        /// <summary>
        /// Only "false" turns the checks off; a missing value leaves them on.
        /// </summary>
        public bool CheckForUpdate { get; }

        /// <summary>
        /// DateTime.MinValue when no check was recorded or the date is unreadable.
        /// </summary>
        public DateTime LastCheckTime { get; }

        public string SkipThisVersion { get; }
        #endregion

        #region Constructor

        /// <summary>
        /// A null referenceAssembly reads the version of this program's own assembly.
        /// useReflectionBasedAssemblyAccessor is kept for the callers; the version is always read
        /// by reflection.
        /// </summary>
        public NetSparkleConfiguration(string referenceAssembly, bool useReflectionBasedAssemblyAccessor)
        {
            var assembly = referenceAssembly == null ? Assembly.GetExecutingAssembly() : Assembly.Load(referenceAssembly);
            InstalledVersion = assembly.GetName().Version.ToString();
            CheckForUpdate = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_CHECKFORUPDATE).ToLower() != "false";
            DateTime.TryParse(RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_LASTCHECKTIME), out var lastCheckTime);
            LastCheckTime = lastCheckTime;
            SkipThisVersion = RegistryTools.ReadFromRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_SKIPTHISVERSION);
        }
        #endregion

        /// <summary>
        /// Records now as the time of the last check, in the form SignatureManager reads back.
        /// </summary>
        public void TouchCheckTime()
        {
            RegistryTools.WriteInRegistry(RegistryMode.CurrentUser, Constants.REGISTRY_PATH_AUTOUPDATE, Constants.REGISTRY_LASTCHECKTIME, DateTime.Now.ToString(), Microsoft.Win32.RegistryValueKind.String);
        }
    }
}
