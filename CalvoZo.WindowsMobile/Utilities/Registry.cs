/*
 * Reads and writes string and DWORD values under the current user's registry, and deletes them.
 * GetString and GetDWORD share GetValue, which turns a missing key or value into an
 * ArgumentException. CreateString and CreateDWORD share SetValue, which creates the key path when
 * needed. Every call works on HKEY_CURRENT_USER, whatever hive is passed.
 */
using System;
using Microsoft.Win32;

namespace CalvoZo.WindowsMobile.Utilities
{
    /// <summary>
    /// The only member, which matches the methods below: they always use
    /// Microsoft.Win32.Registry.CurrentUser and never read the hive argument.
    /// </summary>
    public enum RegistryHive
    {
        CurrentUser
    }

    /// <summary>
    /// Values under a key of the system registry. A value that isn't there throws, so callers
    /// can fall back to their defaults.
    /// </summary>
    public static class Registry
    {
        /// <summary>
        /// Opens the key read-only and disposes it on return or throw. The message names the full
        /// path as key\valueName.
        /// </summary>
        private static object GetValue(RegistryHive hive, string key, string valueName)
        {
            using (RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
            {
                // A key that cannot be opened gives a null value, so a missing key is reported the
                // same way as a missing value.
                object value = k == null ? null : k.GetValue(valueName);
                if (value == null)
                {
                    throw new ArgumentException(string.Format("No registry value {0}\\{1}.", key, valueName));
                }
                return value;
            }
        }

        /// <summary>
        /// CreateSubKey opens the key, or creates it and any missing parents, so a first write
        /// succeeds on a fresh registry. The kind fixes the stored type.
        /// </summary>
        private static void SetValue(RegistryHive hive, string key, string valueName, object value, RegistryValueKind kind)
        {
            using (RegistryKey k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key))
            {
                k.SetValue(valueName, value, kind);
            }
        }

        public static string GetString(RegistryHive hive, string key, string valueName)
        {
            return (string)GetValue(hive, key, valueName);
        }

        /// <summary>
        /// A DWORD comes back as a boxed int, and unchecked reinterprets its bits: a stored -1
        /// reads as 4294967295. A value stored as a string makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static uint GetDWORD(RegistryHive hive, string key, string valueName)
        {
            return unchecked((uint)(int)GetValue(hive, key, valueName));
        }

        public static void CreateString(RegistryHive hive, string key, string valueName, string value)
        {
            SetValue(hive, key, valueName, value, RegistryValueKind.String);
        }

        /// <summary>
        /// The inverse of GetDWORD: 4294967295 is stored as -1, so the value round-trips unchanged.
        /// </summary>
        public static void CreateDWORD(RegistryHive hive, string key, string valueName, uint value)
        {
            SetValue(hive, key, valueName, unchecked((int)value), RegistryValueKind.DWord);
        }

        /// <summary>
        /// Deleting a value that isn't there does nothing.
        /// </summary>
        public static void Delete(RegistryHive hive, string key, string valueName)
        {
            // The key is opened writable because DeleteValue needs write access. A key that isn't
            // there is skipped.
            using (RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key, true))
            {
                if (k != null)
                {
                    k.DeleteValue(valueName, false);
                }
            }
        }
    }
}
