/*
 * Reads, writes and deletes registry values through the 64-bit view of the given hive, opening the
 * base key and the subkey on each call. A missing subkey gives null from the read methods and -1
 * from Write and Delete, while 0 means success.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace IXVEVO.Common.Utilities
{
   public class RegistryService : IRegistryService
   {
       public object Read(RegistryHive registryHive, string subKeyPath, string keyName)
       {
           RegistryKey rootKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
           RegistryKey subKey = rootKey.OpenSubKey(subKeyPath);
           if (subKey == null)
           {
               rootKey.Close();
               return null;
           }

           // GetValue returns null for an absent name, so a null result does not distinguish a
           // missing subkey from a missing value.
           object retValue = subKey.GetValue(keyName);
           subKey.Close();
           rootKey.Close();
           return retValue;
       }

       public int Write<T>(RegistryHive registryHive, string subKeyPath, string keyName, T keyValue)
       {
           RegistryKey rootKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
           // Opens the subkey writable or creates it, along with any missing intermediate keys.
           // The method returns -1 only if neither call yields a key.
           RegistryKey subKey = rootKey.OpenSubKey(subKeyPath, true) ?? rootKey.CreateSubKey(subKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
           if (subKey == null)
           {
               rootKey.Close();
               return -1;
           }

           // SetValue infers the registry kind from the runtime type of keyValue, so an int
           // becomes a DWORD and a string becomes a string value.
           subKey.SetValue(keyName, keyValue);
           subKey.Close();
           rootKey.Close();
           return 0;
       }

       public int Delete(RegistryHive registryHive, string subKeyPath, string keyName)
       {
           RegistryKey rootKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
           RegistryKey subKey = rootKey.OpenSubKey(subKeyPath, true);
           if (subKey == null)
           {
               rootKey.Close();
               return -1;
           }

           try
           {
               // DeleteValue throws ArgumentException when the value does not exist, and that case
               // is mapped to -1.
               subKey.DeleteValue(keyName);
           }
           catch (System.ArgumentException)
           {
               subKey.Close();
               rootKey.Close();
               return -1;
           }
           subKey.Close();
           rootKey.Close();
           return 0;
       }

       public Dictionary<string, object> ReadKeys(RegistryHive registryHive, string subKeyPath)
       {
           RegistryKey rootKey = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
           RegistryKey subKey = rootKey.OpenSubKey(subKeyPath);
           if (subKey == null)
           {
               rootKey.Close();
               return null;
           }

           var keyValues = new Dictionary<string, object>();
           // Collects value names and their data, not subkeys. A subkey with no values gives an
           // empty dictionary rather than null.
           foreach (var name in subKey.GetValueNames())
           {
               var val = subKey.GetValue(name);
               keyValues.Add(name, val);
           }

           subKey.Close();
           rootKey.Close();
           return keyValues;
       }
   }
}
