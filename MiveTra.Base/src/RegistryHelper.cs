using System;
using Microsoft.Win32;

namespace MiveTra.Base
{
    /// <summary>
    /// Reads values from the registry.
    /// </summary>
    internal static class RegistryHelper
    {
        /// <summary>
        /// Reads a registry value; null if the key or value is missing or cannot be read.
        /// </summary>
        public static object TryReadRegistryValue(RegistryHive hive, string keyName, string valueName, RegistryView view)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(keyName))
                {
                    return key != null ? key.GetValue(valueName) : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
