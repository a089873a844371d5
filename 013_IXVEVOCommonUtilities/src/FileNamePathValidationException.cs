/*
 * Exception thrown by FileNamePathValidation when a name or path fails its pattern; each
 * constructor only forwards to Exception.
 */
using System;

namespace IXVEVO.Common.Utilities
{
	[Serializable]
	public class FileNamePathValidationException : Exception
	{
		public FileNamePathValidationException()
			: base()
		{
		}

		public FileNamePathValidationException(string message)
		: base(message)
		{
		}

		public FileNamePathValidationException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
