/*
 * Reads, writes and deletes named values under a subkey of a Windows registry hive, always through
 * the 64-bit registry view. Each method opens the base key and then the subkey, and closes the
 * keys it has opened before it returns. Read reports failure as null, while Write and Delete
 * return 0 for success and -1 for failure.
 */
using System;
using Microsoft.Win32;

namespace IXVEVO.Server.MIK.Common
{
    public class WinRegistry
    {
        /// <summary>
        /// The constructor is private because the class is only used through its static methods.
        /// </summary>
        WinRegistry() { }

        /// <summary>
        /// Function to read the Windows registry information
        /// </summary>
        /// <param name="registryHive"></param>
        /// <param name="sSubKeyPath"></param>
        /// <param name="sKeyName"></param>
        /// <returns>object</returns>
        public static dynamic Read(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            // On 64-bit Windows, Registry64 reaches the 64-bit view even from a 32-bit process, so
            // the same path finds the same key either way.
            RegistryKey localKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey key = localKey.OpenSubKey(sSubKeyPath);

            // A missing subkey yields null, just as a missing value does, so callers cannot tell
            // the two cases apart.
            if (key == null)
            {
                localKey.Close();
                return null;
            }

            try
            {
                object retValue = key.GetValue(sKeyName);
                key.Close();
                localKey.Close();

                return retValue;
            }
            catch (Exception)
            {
                key.Close();
                localKey.Close();
                return null;
            }
        }

        /// <summary>
        /// Function to write the information to the Windows registry
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="registryHive"></param>
        /// <param name="sSubKeyPath"></param>
        /// <param name="sKeyName"></param>
        /// <param name="sKeyValue"></param>
        /// <returns>int</returns>
        public static int Write<T>(RegistryHive registryHive, string sSubKeyPath, string sKeyName, T sKeyValue)
        {
            RegistryKey localKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey key;
            try
            {
                // The subkey is opened writable, and if the path is absent it is created along
                // with any missing intermediate keys.
                key = localKey.OpenSubKey(sSubKeyPath, true);

                if (key == null) { key = localKey.CreateSubKey(sSubKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree); }
            }
            catch (Exception)
            {
                localKey.Close();
                return -1;
            }

            try
            {
                // SetValue picks the registry value kind from the runtime type of the value; for
                // example, an int is stored as a DWORD and a string as a REG_SZ.
                key.SetValue(sKeyName, sKeyValue);
                key.Close();
                localKey.Close();

                return 0;
            }
            catch (Exception)
            {
                key.Close();
                localKey.Close();
                return -1;
            }
        }

        /// <summary>
        /// Function to delete the Windows registry key/value
        /// </summary>
        /// <param name="registryHive"></param>
        /// <param name="sSubKeyPath"></param>
        /// <param name="sKeyName"></param>
        /// <returns>int</returns>
        public static int Delete(RegistryHive registryHive, string sSubKeyPath, string sKeyName)
        {
            RegistryKey localKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            RegistryKey key;
            try
            {
                key = localKey.OpenSubKey(sSubKeyPath, true);
            }
            catch (Exception)
            {
                localKey.Close();
                return -1;
            }

            // Unlike Write, Delete never creates the subkey, so a missing path counts as a
            // failure.
            if (key == null)
            {
                localKey.Close();
                return -1;
            }

            try
            {
                // DeleteValue throws when the named value does not exist, so deleting an absent
                // value also returns -1.
                key.DeleteValue(sKeyName);
                key.Close();
                localKey.Close();

                return 0;
            }
            catch (Exception)
            {
                key.Close();
                localKey.Close();
                return -1;
            }
        }
    }
}
