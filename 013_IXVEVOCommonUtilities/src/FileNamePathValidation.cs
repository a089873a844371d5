/*
 * Checks file names and paths against a regular expression. The pattern comes from the argument,
 * else from the app setting named by the key constant, else DefaultRegex. The AndThrow variants
 * turn a failed match into FileNamePathValidationException.
 */
using System.Configuration;
using System.Text.RegularExpressions;

namespace IXVEVO.Common.Utilities
{
	public class FileNamePathValidation
	{
		public const string FileNameRegexConfigKey = "FileNameRegex";
		public const string FilePathRegexConfigKey = "FilePathRegex";
		private const string DefaultRegex = "";

		public static bool ValidateFileName(string filename, string regex = null)
		{
			// A new Regex is built on every call, and IsMatch succeeds on a match anywhere in the
			// input unless the pattern is anchored, as in "^[A-Za-z]+$".
			Regex regEx = new Regex(regex ?? ConfigurationManager.AppSettings[FileNameRegexConfigKey] ?? DefaultRegex);
			return regEx.IsMatch(filename);
		}

		public static bool ValidateFilePath(string filePath, string regex = null)
		{
			Regex regEx = new Regex(regex ?? ConfigurationManager.AppSettings[FilePathRegexConfigKey] ?? DefaultRegex);
			return regEx.IsMatch(filePath);
		}

		public static void ValidateFileNameAndThrow(string filename, string regex = null)
		{
			if (!ValidateFileName(filename, regex))
			{
				throw new FileNamePathValidationException("Invalid File Name: " + filename);
			}
		}


		public static void ValidateFilePathAndThrow(string filepath, string regex = null)
		{
			if (!ValidateFilePath(filepath, regex))
			{
				throw new FileNamePathValidationException("Invalid File Path: " + filepath);
			}
		}
	}
}
