/*
 * Declares two exception types for the wizard template. Each has the four usual Exception
 * constructors, and each constructor passes its arguments straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.Server.MIK.UI.Templates.WizardTemplate
{
    /// <summary>
    /// There is no access modifier, so the type is internal and can be caught by type only inside
    /// this assembly.
    /// </summary>
    class PolicyNotInitializedException : Exception
    {
        public PolicyNotInitializedException() { }
        public PolicyNotInitializedException(string message) : base(message) { }
        public PolicyNotInitializedException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// This serialization constructor restores the base Exception fields when an instance is
        /// deserialized.
        /// </summary>
        protected PolicyNotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    class ManifestFileMissingException : Exception
    {
        public ManifestFileMissingException() { }
        public ManifestFileMissingException(string message) : base(message) { }
        public ManifestFileMissingException(string message, Exception innerException) : base(message, innerException) { }
        protected ManifestFileMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
