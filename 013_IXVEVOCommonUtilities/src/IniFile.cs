/*
 * Answers INI-style queries over lines read once from a file or supplied directly. GetSection
 * collects the lines of the first matching bracketed section, GetKeyValues splits them at the
 * first '=', and GetValue looks up one key. Each query returns null when no lines were loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Common.Utilities.Interfaces;

namespace IXVEVO.Common.Utilities
{
	public class IniFile : IIniFile
	{
		private const int IdxKey = 0;
		private const int IdxValue = 1;

		private readonly string[] _lines;
		public string FilePath { get; }

		public IniFile(string iniPath)
		{
			// A missing file leaves _lines and FilePath null, so queries return null instead of
			// throwing.
			if (File.Exists(iniPath))
			{
				_lines = File.ReadAllLines(iniPath);
				FilePath = iniPath;
			}
		}

		public IniFile(string[] content)
		{
			_lines = content;
		}

		private static bool IsComment(string line)
		{
			// Only a semicolon in the first column counts, so an indented ";x" is not a comment.
			return line.Length > 0 && line[0] == ';';
		}


		private static bool IsSection(string line, out string sectionName)
		{
			sectionName = null;

			if (line.Length > 2 && line[0] == '[' && line[line.Length - 1] == ']')
			{
				// For "[Main]", Substring(1) gives "Main]", and taking Length-2 = 4 characters
				// gives "Main". "[]" and "[  ]" are not sections.
				sectionName = line.Substring(1).Substring(0, line.Length - 2).Trim();
			}

			return !string.IsNullOrEmpty(sectionName);
		}

		public string[] GetAllSections()
		{
			if (_lines == null)
				return null;

			var sections = new List<string>();
			foreach (var line in _lines)
			{
				string newSection;
				if (IsSection(line, out newSection))
				{
					sections.Add(newSection);
				}
			}

			return sections.ToArray();
		}

		public string[] GetSection(string section, bool trimLines = true, bool ignoreEmptyLines = true)
		{
			if (_lines == null)
				return null;

			var lines = new List<string>();
			bool isMatched = false;

			foreach (var line in _lines)
			{
				if (!IsComment(line) && (!ignoreEmptyLines || !string.IsNullOrWhiteSpace(line)))
				{
					string newSection;
					if (isMatched)
					{
						// The next header ends the section, so only the first section whose name
						// matches case-insensitively is returned.
						if (IsSection(line, out newSection))
							break;

						lines.Add(trimLines ? line.Trim() : line);
					}
					else if (IsSection(line, out newSection) &&
								string.Compare(newSection, section, StringComparison.OrdinalIgnoreCase) == 0)
					{
						isMatched = true;
					}
				}
			}

			return lines.ToArray();
		}

		public List<string[]> GetKeyValues(string section, bool trimLines = true)
		{
			var lines = GetSection(section, trimLines);
			if (lines == null)
				return null;

			var kv = new List<string[]>();
			foreach (var line in lines)
			{
				int idx = line.IndexOf('=');
				// Lines without '=', or starting with it, are skipped. The value keeps any later
				// '=' signs, so "a=b=c" gives key "a" and value "b=c".
				if (idx > 0)
				{
					kv.Add(new[] { line.Substring(0, idx).Trim(), line.Substring(idx + 1).Trim() });
				}
			}

			return kv;
		}

		public string GetValue(string section, string key)
		{
			var kvs = GetKeyValues(section);
			// Keys are compared exactly and case-sensitively, and the first match wins.
			var kv = kvs?.Find(x => x[IdxKey] == key);
			if (kv == null)
				return null;

			return kv[IdxValue];
		}
	}
}
