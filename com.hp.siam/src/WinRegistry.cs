/*
 * Static helpers that read, write or delete one registry value under a hive, opening keys through
 * the 64-bit registry view and closing them before returning. Failures inside the try become null
 * for Read and -1 for Write and Delete.
 */
using System;
using Microsoft.Win32;

namespace com.hp.siam
{
    public class WinRegistry
    {
        private WinRegistry() { } 
        public static object Read(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            // Registry64 reaches the native keys even from a 32-bit process on 64-bit Windows,
            // where the default view would be redirected.
            RegistryKey rk = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey sk1 = rk.OpenSubKey(sSubKeyPath);

            if (sk1 == null)
            {
                rk.Close();
                return null;
            }
            try
            {
                Object keyValue = sk1.GetValue(sKeyName);

                sk1.Close();
                rk.Close();

                return keyValue;
            }
            catch (Exception)
            {
                sk1.Close();
                rk.Close();
                return null;
            }
        }
        /// <summary>
        /// A missing subkey is created. SetValue chooses the value kind from the runtime type of
        /// sKeyValue, e.g. an int is stored as a DWORD and a string as a string value. Returns 0 on
        /// success.
        /// </summary>
        public static Int32 Write<T>(RegistryHive registryHive, string sSubKeyPath, string sKeyName, T sKeyValue)
        {
            RegistryKey rk = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey sk1 = rk.OpenSubKey(sSubKeyPath, true);
            if (sk1 == null)
            {
                sk1 = rk.CreateSubKey(sSubKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            try
            {
                sk1.SetValue(sKeyName, sKeyValue);
                sk1.Close();
                rk.Close();

                return 0;
            }
            catch (Exception)
            {
                sk1.Close();
                rk.Close();
                return -1;
            }
        }

        /// <summary>
        /// Returns -1 when the subkey is missing or when DeleteValue throws, which includes a value
        /// name that does not exist.
        /// </summary>
        public static Int32 Delete(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            RegistryKey rk = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey sk1 = rk.OpenSubKey(sSubKeyPath, true);
            if (sk1 == null)
            {
                rk.Close();
                return -1;
            }
            try
            {
                sk1.DeleteValue(sKeyName);
                sk1.Close();
                rk.Close();

                return 0;
            }
            catch (Exception)
            {
                sk1.Close();
                rk.Close();
                return -1;
            }
        }
    }
}
