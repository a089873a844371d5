/*
 * Checks that LogService hands out one shared logger, and that an error entry with its caller and
 * exception lands in the newest MIK*.log file in LogService.LogFolder.
 */
using System;
using System.IO;
using System.Linq;
using IXVEVO.Server.MIK.Logger;
using Xunit;

namespace IXVEVO.Common.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void GetInstance_WritesLinesToTheProgramLogFile()
        {
            ILogger log = LogService.GetInstance();
            Assert.Same(log, LogService.GetInstance());
            // A fresh GUID marker makes the entry unique, so text left in the same file by earlier
            // runs cannot satisfy the check.
            string marker = Guid.NewGuid().ToString("N");
            log.Error("failed " + marker, new InvalidOperationException("boom"), "Caller");

            // Picks the most recently written matching file, since the folder may hold several log
            // files.
            string file = Directory.GetFiles(LogService.LogFolder, "MIK*.log").OrderBy(File.GetLastWriteTimeUtc).Last();
            string text;
            // FileShare.ReadWrite lets the file be read even while it is still open for writing.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                text = reader.ReadToEnd();
            // An error line reads [ERR], the caller, a colon and the message; the exception's type
            // name and message also appear in the file.
            Assert.Contains("[ERR] Caller: failed " + marker, text);
            Assert.Contains("InvalidOperationException: boom", text);
        }
    }
}
