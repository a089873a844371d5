/*
 * Points Serilog's static logger at a file under the local application data MibeTia folder and
 * records that it did, so callers can check IsLogExist first, as DashboardController does.
 */
using System;
using System.IO;
using Serilog;

namespace Plugin.MibeTia
{
    /// <summary>
    /// Sets up the plug-in's Serilog log file once per console process.
    /// </summary>
    public static class SerilogInitialize
    {
        private static bool _logInitialized;

        public static bool IsLogExist()
        {
            return _logInitialized;
        }

        public static void SerilogInit(string fileName)
        {
            var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MibeTia");
            // With a daily rolling interval the file sink puts the date into the file name,
            // starting a new file each day.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.File(Path.Combine(logFolder, fileName), rollingInterval: RollingInterval.Day)
                .CreateLogger();
            _logInitialized = true;
        }
    }
}
