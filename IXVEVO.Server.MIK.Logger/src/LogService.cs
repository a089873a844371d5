/*
 * Provides the program's single logger, created on the first request, which turns each call into
 * one Serilog event written to a daily file under the user's local application data. All public
 * overloads funnel into Write, which prefixes the calling method's name when one is given.
 * Overloads that take only an exception log its message. Callers reach the logger through the
 * static GetInstance, typed as ILogger.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Events;

namespace IXVEVO.Server.MIK.Logger
{
    /// <summary>Hands out the one logger of the program; it writes to a daily log file.</summary>
    public sealed class LogService : ILogger
    {
        private static readonly object sync = new object();
        private static LogService instance;
        private readonly Serilog.ILogger log;

        /// <summary>Folder of the log files: %LOCALAPPDATA%\IXVEVO\MIK\Logs (on Mono ~/.local/share/IXVEVO/MIK/Logs).</summary>
        public static string LogFolder { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IXVEVO", "MIK", "Logs");

        /// <summary>The log file of this program (the date is added to the name per day).</summary>
        public static string LogFile => Path.Combine(LogFolder, "MIK.log");

        private LogService()
        {
            // shared: true lets several processes append to the same file; each event line starts
            // with a millisecond timestamp and a three-letter level.
            log = new LoggerConfiguration()
                .WriteTo.File(LogFile, rollingInterval: RollingInterval.Day, shared: true,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
                .CreateLogger();
        }

        public static ILogger GetInstance()
        {
            // The lock makes concurrent first calls build only one LogService; every later call
            // returns that same instance.
            lock (sync)
            {
                return instance ?? (instance = new LogService());
            }
        }

        private void Write(LogEventLevel level, string message, Exception exception, string methodName)
        {
            // Example: message Loaded with method Read becomes Read: Loaded; a null or empty
            // method name leaves the message as it is.
            string text = string.IsNullOrEmpty(methodName) ? message : $"{methodName}: {message}";
            // The text is passed as a property of a fixed template, so braces inside a message are
            // printed rather than read as placeholders; :l prints the string without quotes.
            log.Write(level, exception, "{Text:l}", text);
        }

        public void Info(string message) => Write(LogEventLevel.Information, message, null, null);
        /// <summary>
        /// A null exception gives a null message and no exception details.
        /// </summary>
        public void Info(Exception exception) => Write(LogEventLevel.Information, exception?.Message, exception, null);
        public void Info(Exception exception, string methodName) => Write(LogEventLevel.Information, exception?.Message, exception, methodName);
        public void Info(string message, string methodName) => Write(LogEventLevel.Information, message, null, methodName);
        public void Info(string message, Exception exception) => Write(LogEventLevel.Information, message, exception, null);

        public void Warn(string message) => Write(LogEventLevel.Warning, message, null, null);
        public void Warn(Exception exception) => Write(LogEventLevel.Warning, exception?.Message, exception, null);

        public void Error(string message) => Write(LogEventLevel.Error, message, null, null);
        public void Error(Exception exception) => Write(LogEventLevel.Error, exception?.Message, exception, null);
        public void Error(Exception exception, string methodName) => Write(LogEventLevel.Error, exception?.Message, exception, methodName);
        public void Error(string message, string methodName) => Write(LogEventLevel.Error, message, null, methodName);
        public void Error(string message, Exception exception) => Write(LogEventLevel.Error, message, exception, null);
        public void Error(string message, Exception exception, string methodName) => Write(LogEventLevel.Error, message, exception, methodName);
    }
}
