/*
 * Stores and reads named values under HKCU\Software\CompanyName\ApplicationName. Both keys are
 * opened or created on every call, so no setup step is needed before the first read or write.
 */
using Microsoft.Win32;

namespace WeakPasswords
{
    public static class RegistryUtils
    {
        public const string CompanyName = "MeldeTor Falcon Identity Protection";
        public const string ApplicationName = "Falcon Identity Protection Deployment Planner";

        public static void saveSetting(string name, object value)
        {
            RegistryKey registryKey = getFalconIdentityProtectionRegistryKey();
            registryKey.SetValue(name, value);
        }

        /// <summary>
        /// Returns defaultValue when the name is not present under the key.
        /// </summary>
        public static object getSetting(string name, object defaultValue)
        {
            RegistryKey registryKey = getFalconIdentityProtectionRegistryKey();
            return registryKey.GetValue(name, defaultValue);
        }

        /// <summary>
        /// Opens Software writable, because CreateSubKey needs write access; CreateSubKey opens the
        /// key if it already exists.
        /// </summary>
        private static RegistryKey getFalconIdentityProtectionRegistryKey()
        {
            RegistryKey registryKey = Registry.CurrentUser;
            registryKey = registryKey.OpenSubKey("Software", true);
            registryKey = registryKey.CreateSubKey(CompanyName);
            return registryKey.CreateSubKey(ApplicationName);
        }
    }
}
