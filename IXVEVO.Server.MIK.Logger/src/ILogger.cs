/*
 * Declares the logging calls used across the program: Info and Error take a message, an exception
 * or both, optionally with the calling method's name, while Warn takes only a message or an
 * exception; LogService implements it.
 */
using System;

namespace IXVEVO.Server.MIK.Logger
{
    /// <summary>The program's log, as its callers across the parts write to it.</summary>
    public interface ILogger
    {
        void Info(string message);
        void Info(Exception exception);
        void Info(Exception exception, string methodName);
        void Info(string message, string methodName);
        void Info(string message, Exception exception);

        void Warn(string message);
        void Warn(Exception exception);

        void Error(string message);
        void Error(Exception exception);
        void Error(Exception exception, string methodName);
        void Error(string message, string methodName);
        void Error(string message, Exception exception);
        void Error(string message, Exception exception, string methodName);
    }
}
