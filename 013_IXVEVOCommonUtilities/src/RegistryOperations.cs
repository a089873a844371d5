/*
 * Forwards each registry call unchanged to the injected IRegistryService, so results, including
 * null and -1 failures, are whatever that service returns.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace IXVEVO.Common.Utilities
{
	public class RegistryOperations
	{
		#region Private Fields
		private readonly IRegistryService _registryService;
		#endregion

		public RegistryOperations(IRegistryService registryService)
		{
			// The service is not null-checked, so a null one surfaces as NullReferenceException on
			// the first call.
			_registryService = registryService;
		}

		public object Read(RegistryHive registryHive, string subKeyPath, string keyName)
		{
			return _registryService.Read(registryHive, subKeyPath, keyName);
		}

		public Dictionary<string, object> ReadKeys(RegistryHive registryHive, string subKeyPath)
		{
			return _registryService.ReadKeys(registryHive, subKeyPath);
		}

		public int Write<T>(RegistryHive registryHive, string subKeyPath, string keyName, T keyValue) 
		{
			return _registryService.Write<T>(registryHive, subKeyPath, keyName, keyValue);
		}

		public int Delete(RegistryHive registryHive, string subKeyPath, string keyName)
		{
			return _registryService.Delete(registryHive, subKeyPath, keyName);
		}

	}
}
