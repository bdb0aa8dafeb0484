using Microsoft.Win32;

namespace BrineLia
{
    public static class RegHelpers
    {
        /// <summary>
        /// Reads a value under HKLM (localMachine) or HKCU at rootDir + regSubPath; isReg64 null takes
        /// the default view, true or false the 64- or 32-bit one. True when the value exists.
        /// </summary>
        public static bool ReadRegistryValue(string rootDir, string regSubPath, string name, out object value, bool localMachine, bool? isReg64)
        {
            var view = isReg64 == null ? RegistryView.Default : isReg64.Value ? RegistryView.Registry64 : RegistryView.Registry32;
            using (var hive = RegistryKey.OpenBaseKey(localMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, view))
            using (var key = hive.OpenSubKey(rootDir + regSubPath))
            {
                value = key?.GetValue(name);
            }
            return value != null;
        }

        /// <summary>
        /// Reads a value under HKCU at subPath as text; false, and value untouched, when it is absent.
        /// </summary>
        public static bool ReadRegistryString(string subPath, string name, ref string value)
        {
            if (!ReadRegistryValue(subPath, "", name, out object stored, false, null))
                return false;
            value = stored.ToString();
            return true;
        }

        /// <summary>
        /// Writes a text value under HKCU at subPath, creating the key.
        /// </summary>
        public static void SaveRegistryString(string subPath, string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(subPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
