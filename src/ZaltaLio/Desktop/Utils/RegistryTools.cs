/*
 * Reads and writes registry values in either the current user's hive or the machine hive, as
 * RegistryMode chooses. On 64-bit Windows the machine hive is opened in its 64-bit view, so a
 * 32-bit process sees the same keys as a 64-bit one and not the redirected ones. Reads always
 * return a string, and a missing key or value gives an empty string.
 */
using Microsoft.Win32;
using NLog;
using System;

namespace ZaltaLio.Desktop.Utils
{
    public static class RegistryTools
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        internal static bool ValueExist(RegistryMode mode, string registryPath, string searchValue)
        {
            // Searches the hive that mode names, the machine's in its 64-bit view on 64-bit Windows
            // as ReadFromRegistry does; a missing key gives false.
            var baseRegistryKey = mode == RegistryMode.CurrentUser ? Registry.CurrentUser
                : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            using (var rk = baseRegistryKey.OpenSubKey(registryPath, false))
            {
                if (rk == null)
                    return false;
                // Compares each value's data, not its name, with searchValue through ToString. A
                // value that fails to read is skipped, and the first match ends the search.
                foreach (var keyName in rk.GetValueNames())
                {
                    try
                    {
                        if (rk.GetValue(keyName)?.ToString() == searchValue)
                        {
                            return true;
                        }
                    }
                    catch {}
                }
            }
            return false;
        }

        internal static string ReadFromRegistry(RegistryMode mode, string registryPath, string keyName)
        {
            logger.Info("Lecture de la clé " + keyName + " dans le registre");
            object keyValue = null;
            RegistryKey baseRegistryKey = null;
            switch (mode)
            {
                case RegistryMode.LocalMachine:
                    if (Environment.Is64BitOperatingSystem)
                    {
                        baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    }
                    else
                    {
                        baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    }
                    break;
                case RegistryMode.CurrentUser:
                    baseRegistryKey = Registry.CurrentUser;
                    break;
            }

            // The key is opened read-only. A value that is not a string is returned through
            // ToString, so a DWord comes back as decimal text.
            using (RegistryKey rk = baseRegistryKey.OpenSubKey(registryPath, false))
            {
                if (rk != null)
                    keyValue = rk.GetValue(keyName, null);
            }
            return (keyValue ?? string.Empty).ToString();
        }



        internal static void WriteInRegistry(RegistryMode mode, string registryPath, string keyName, string value, Microsoft.Win32.RegistryValueKind type)
        {
            logger.Info("Ecriture de la clé " + keyName + " dans le registre");
            // A null value writes nothing and leaves any existing value in place.
            if (value == null)
            {
                return;
            }
            RegistryKey baseRegistryKey = null;
            switch (mode)
            {
                case RegistryMode.LocalMachine:
                    if (Environment.Is64BitOperatingSystem)
                    {
                        baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    }
                    else
                    {
                        baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    }
                    break;
                case RegistryMode.CurrentUser:
                    baseRegistryKey = Microsoft.Win32.Registry.CurrentUser;
                    break;

            }


            // The key is opened for writing. When it is missing, CreateSubKey builds the whole
            // path, including any missing parent keys, and the value is written there.
            using (RegistryKey rk = baseRegistryKey.OpenSubKey(registryPath, true))
            {
                if (rk != null)
                {
                    logger.Info("Ecriture de la clé");
                    rk.SetValue(keyName, value, type);
                    
                }
                else
                    using (RegistryKey sk = baseRegistryKey.CreateSubKey(registryPath))
                    {
                        if (sk != null)
                        {
                            logger.Info("Ecriture de la clé");
                            sk.SetValue(keyName, value, type);
                        }
                        return;
                    }
            }

        }





    }
}
