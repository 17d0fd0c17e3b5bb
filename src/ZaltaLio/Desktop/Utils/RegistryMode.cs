/*
 * Selects the registry hive, machine or current user, for RegistryTools calls.
 */
namespace ZaltaLio.Desktop.Utils
{
    public enum RegistryMode
    {
        LocalMachine, CurrentUser
    }
}
