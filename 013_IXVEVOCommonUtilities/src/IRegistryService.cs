/*
 * Reads, writes and deletes registry values, addressed by hive, subkey path and value name. Read
 * returns one value, ReadKeys returns a name-to-value map, and Write and Delete return an int
 * status.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace IXVEVO.Common.Utilities
{
	public interface IRegistryService
	{
		object Read(RegistryHive registryHive, string subKeyPath, string keyName);

		Dictionary<string, object> ReadKeys(RegistryHive registryHive, string subKeyPath);

		int Write<T>(RegistryHive registryHive, string subKeyPath, string keyName, T keyValue);

		int Delete(RegistryHive registryHive, string subKeyPath, string keyName);
	}
}
