/*
 * Reads one INI file at FilePath: its section names, a section's lines, a section's key/value
 * pairs, or a single value.
 */
using System.Collections.Generic;

namespace IXVEVO.Common.Utilities.Interfaces
{
	public interface IIniFile
	{
		string FilePath { get; }

		string[] GetAllSections();

		string[] GetSection(string section, bool trimLines = true, bool ignoreEmptyLines = true);

		List<string[]> GetKeyValues(string section, bool trimLines = true);

		string GetValue(string section, string key);
	}
}
