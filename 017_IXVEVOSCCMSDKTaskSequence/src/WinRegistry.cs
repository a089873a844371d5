/*
 * Thin wrappers over the Windows registry that open the hive's 64-bit view, act on one value under
 * a subkey, and close the keys they opened before returning a result. Read returns the value or
 * null; Write and Delete return 0 on success and -1 on failure instead of throwing, though errors
 * raised while opening the base key or subkey are not caught.
 */
using System;
using Microsoft.Win32;


namespace IXVEVO.SCCM.SDK.TaskSequence
{
    public class WinRegistry
    {

        public static object Read(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            RegistryKey baseKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey subKey = baseKey.OpenSubKey(sSubKeyPath);
            if (subKey == null)
            {
                baseKey.Close();
                return null;
            }
            try
            {
                // GetValue yields null for a missing value, so the caller cannot tell a missing
                // value from a missing subkey.
                object oRetVal = subKey.GetValue(sKeyName);
                subKey.Close();
                baseKey.Close();
                return oRetVal;
            }
            catch (Exception ex)
            {
                subKey.Close();
                baseKey.Close();
                return null;
            }

        }

        public static int Write<T>(RegistryHive registryHive, string sSubKeyPath, string sKeyName, T sKeyValue)
        {
            RegistryKey baseKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            // Opened writable; a missing subkey is created below, along with any missing parent
            // keys.
            RegistryKey subKey = baseKey.OpenSubKey(sSubKeyPath, true);
            if (subKey == null)
            {
                try
                {
                    subKey = baseKey.CreateSubKey(sSubKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                catch (Exception ex)
                {
                    baseKey.Close();
                    return -1;
                }
            }
            try
            {
                // SetValue picks the registry type from the value's runtime type; for example an
                // int is stored as a DWORD and a string as a string value.
                subKey.SetValue(sKeyName, sKeyValue);
                subKey.Close();
                baseKey.Close();
                return 0;
            }
            catch (Exception ex)
            {
                subKey.Close();
                baseKey.Close();
                return -1;
            }
        }

        public static int Delete(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            RegistryKey baseKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey subKey = baseKey.OpenSubKey(sSubKeyPath, true);
            if (subKey == null)
            {
                baseKey.Close();
                return -1;
            }
            try
            {
                // DeleteValue throws when the value does not exist, which ends in -1.
                subKey.DeleteValue(sKeyName);
                subKey.Close();
                baseKey.Close();
                return 0;
            }
            catch (Exception ex)
            {
                subKey.Close();
                baseKey.Close();
                return -1;
            }
        }
    }
}
