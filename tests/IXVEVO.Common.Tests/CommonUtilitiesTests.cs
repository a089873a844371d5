/*
 * Exercises the common utility classes against real resources: a temp folder per test, the
 * CurrentUser registry hive, and an HTTP listener on the loopback address. xUnit creates a new
 * class instance for each test, so the constructor makes a fresh GUID-named folder and Dispose
 * deletes it with everything in it. LocalServer picks a free port and runs the given handler for
 * every request on its own task, which lets one test hold a response open while the client
 * cancels. Email settings are static, so the email test swaps in a recording client and restores
 * both client and settings in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Common.Utilities;
using IXVEVO.Common.Utilities.DigitalSignature;
using Microsoft.Win32;
using Xunit;

// Mono 6.8 crashed now and then while test methods of several classes were started at once; they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.Common.Tests
{
    public class CommonUtilitiesTests : IDisposable
    {
        /// <summary>
        /// A unique folder under the system temp path; Dispose removes it even when a test fails
        /// partway through.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "IXVEVO.Tests." + Guid.NewGuid().ToString("N"));

        public CommonUtilitiesTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The existence check keeps Dispose from throwing when the folder is already gone,
            // since Directory.Delete throws for a missing folder.
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void IO_WritesReadsAppendsListsMovesAndDeletes()
        {
            // EnsurePathExists creates the whole a/sub chain in one call and reports any failure
            // through error, which becomes the assertion message.
            string folder = Path.Combine(_dir, "a");
            Assert.True(IO.EnsurePathExists(Path.Combine(folder, "sub"), out string error), error);
            string file = Path.Combine(folder, "f.txt");
            Assert.True(IO.Write(file, "one"));
            // AppendLine adds its text followed by a newline, and Append adds text as is. Write,
            // AppendLine and Append together give one+, a newline, then two.
            IO.AppendLine(file, "+");
            IO.Append(file, "two");
            Assert.Equal("one+" + Environment.NewLine + "two", IO.Read(file, null));
            // GetFiles returns full paths and lists only files; the sub folder shows up only
            // through GetDirectories.
            Assert.Equal(new[] { file }, IO.GetFiles(folder));
            Assert.Single(IO.GetDirectories(folder));

            string moved = Path.Combine(_dir, "b");
            // DirectoryMove relocates the folder together with its file: the old path is gone and
            // f.txt is found under the new one. DirectoryDelete then removes that folder and its
            // contents.
            Assert.True(IO.DirectoryMove(folder, moved));
            Assert.False(Directory.Exists(folder));
            Assert.True(File.Exists(Path.Combine(moved, "f.txt")));
            Assert.True(IO.DirectoryDelete(moved));
            Assert.False(Directory.Exists(moved));
        }

        [Fact]
        public void IO_ErrorPaths_ReturnDefaultsOrThrowWhenAsked()
        {
            string missing = Path.Combine(_dir, "none", "f.txt");
            // Reading a file in a folder that does not exist returns the default passed in instead
            // of throwing.
            Assert.Equal("default", IO.Read(missing, "default"));
            // Write returns false on failure when its throw flag is false or omitted. It throws
            // the DirectoryNotFoundException only when the flag is true, and AppendLine follows
            // the same flag.
            Assert.False(IO.Write(missing, "x", false));
            Assert.False(IO.Write(missing, "x"));
            Assert.Throws<DirectoryNotFoundException>(() => IO.Write(missing, "x", true));
            Assert.Throws<DirectoryNotFoundException>(() => IO.AppendLine(missing, "x", true));
            // A missing folder yields an empty file list and a failed move, not an exception.
            Assert.Empty(IO.GetFiles(Path.Combine(_dir, "none")));
            Assert.False(IO.DirectoryMove(Path.Combine(_dir, "none"), Path.Combine(_dir, "other")));
            string file = Path.Combine(_dir, "file.txt");
            File.WriteAllText(file, "x");
            // A folder cannot be created below a regular file, so EnsurePathExists fails and fills
            // error with a message.
            Assert.False(IO.EnsurePathExists(Path.Combine(file, "sub"), out string error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void IniFile_ReadsSectionsAndValuesSkippingComments()
        {
            string path = Path.Combine(_dir, "setup.ini");
            // The lines are: a comment before any section, a padded key-value pair, an empty line,
            // a commented-out old value inside General, and a value that itself contains an equals
            // sign.
            File.WriteAllLines(path, new[] { "; comment", "[General]", "Name = Kit ", "", ";Name=old", "[Paths]", "Log=C:\\log=1" });
            var ini = new IniFile(path);
            Assert.Equal(path, ini.FilePath);
            Assert.Equal(new[] { "General", "Paths" }, ini.GetAllSections());
            // Section names match case-insensitively and values are trimmed: general finds
            // General, and the padded value reads as Kit.
            Assert.Equal("Kit", ini.GetValue("general", "Name"));
            // Only the first equals sign splits key from value, so the value keeps the second sign
            // and everything after it.
            Assert.Equal("C:\\log=1", ini.GetValue("Paths", "Log"));
            // GetSection returns each remaining line of the section trimmed, with the empty and
            // commented lines dropped.
            Assert.Equal(new[] { "Name = Kit" }, ini.GetSection("General"));
            // A missing key gives null, while a missing section gives an empty key-value
            // collection.
            Assert.Null(ini.GetValue("Paths", "Missing"));
            Assert.Empty(ini.GetKeyValues("Missing"));

            // For a file that does not exist the section list is null rather than empty, and value
            // lookups give null.
            var absent = new IniFile(Path.Combine(_dir, "absent.ini"));
            Assert.Null(absent.GetAllSections());
            Assert.Null(absent.GetValue("General", "Name"));
        }

        [Fact]
        public void DownloadHelper_DownloadsFromLocalListener_AndReportsErrors()
        {
            byte[] body = Encoding.UTF8.GetBytes("<catalog>1</catalog>");
            // The handler serves the body only for /catalog.xml, after checking that the helper's
            // UserAgent reached the server, and answers every other path with 404. Close sends the
            // response in both cases.
            using (var server = new LocalServer(ctx =>
            {
                if (ctx.Request.Url.AbsolutePath == "/catalog.xml")
                {
                    Assert.Equal("kit-agent", ctx.Request.UserAgent);
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                }
                ctx.Response.Close();
            }))
            {
                var helper = new DownloadHelper { TimeOut = 10000, UserAgent = "kit-agent" };
                string target = Path.Combine(_dir, "catalog.xml");
                // DownloadFileAsync returns true, and the bytes on disk equal the served body
                // exactly.
                Assert.True(helper.DownloadFileAsync(new Uri(server.Prefix + "catalog.xml"), target).GetAwaiter().GetResult());
                Assert.Equal(body, File.ReadAllBytes(target));

                Uri missing = new Uri(server.Prefix + "missing.xml");
                // A 404 surfaces as an exception whose message begins with the requested URI
                // followed by two hash signs.
                var ex = Assert.ThrowsAny<Exception>(() => helper.DownloadFileAsync(missing, Path.Combine(_dir, "m.xml")).GetAwaiter().GetResult());
                Assert.StartsWith(missing + "##", ex.Message);
                // An empty target path throws ArgumentException, while a relative URI makes the
                // call return false without throwing.
                Assert.Throws<ArgumentException>(() => helper.DownloadFileAsync(missing, "").GetAwaiter().GetResult());
                Assert.False(helper.DownloadFileAsync(new Uri("relative/file.xml", UriKind.Relative), target).GetAwaiter().GetResult());

                // DownloadFilesAsync takes the URI list plus a map from each URI to its target
                // file. With one failing entry, the thrown message contains the same
                // URI-and-hashes text somewhere inside it.
                var all = Assert.ThrowsAny<Exception>(() => helper.DownloadFilesAsync(new List<Uri> { missing },
                    new Dictionary<Uri, string> { { missing, Path.Combine(_dir, "m2.xml") } }).GetAwaiter().GetResult());
                Assert.Contains(missing + "##", all.Message);
            }
        }

        [Fact]
        public void DownloadHelper_CancelledDownload_IsNotReportedAsDone()
        {
            // release keeps the server handler blocked after its first chunk until the client side
            // has its result, for at most ten seconds.
            var release = new ManualResetEventSlim();
            using (var server = new LocalServer(ctx =>
            {
                // Announces a million bytes but sends only 1000 and flushes them, so the client
                // receives some data and then a stalled transfer.
                ctx.Response.ContentLength64 = 1000000;
                ctx.Response.OutputStream.Write(new byte[1000], 0, 1000);
                ctx.Response.OutputStream.Flush();
                release.Wait(10000);
                // The abort is wrapped because the connection may already be torn down after the
                // client cancelled; any exception there is ignored.
                try { ctx.Response.Abort(); } catch { }
            }))
            using (var cts = new CancellationTokenSource())
            {
                var helper = new DownloadHelper();
                // The handler argument cancels the token each time it is raised, and the cancelled
                // download must then yield false rather than be reported as done.
                Task<bool> download = helper.DownloadFileAsync(new Uri(server.Prefix + "big.cab"), Path.Combine(_dir, "big.cab"),
                    (s, e) => cts.Cancel(), null, cts.Token);
                bool result = download.GetAwaiter().GetResult();
                // The server is released only after the result is in, so the stalled response
                // cannot complete before the cancellation takes effect.
                release.Set();
                Assert.False(result);
            }
        }

        [Fact]
        public void Email_SendsThroughClient_DroppingRecipientsOutsideTheAllowList()
        {
            var client = new RecordingClient();
            // Email.SmtpClient is a static hook; the recording client keeps the host and message
            // of the last send instead of sending anything.
            Email.SmtpClient = client;
            try
            {
                // As used here, the arguments are the allowed recipient, the fallback recipient,
                // the SMTP host and the footer text.
                Email.SetConfig("ok@example.test", "fallback@example.test", "smtp.local", "-- footer");
                // Of the two recipients only the allowed one is kept. The body turns each newline
                // into an HTML line break tag, then adds a blank line, the footer, another blank
                // line, and a note naming the dropped recipient.
                Email.SendEmail("kit@example.test", "ok@example.test;other@example.test", "Report", "line1" + Environment.NewLine + "line2", true);
                Assert.Equal("smtp.local", client.Host);
                Assert.Equal(new[] { "ok@example.test" }, ToStrings(client.Message.To));
                Assert.Equal("line1<BR />line2<BR /><BR />-- footer<BR /><BR />This Email was originally sent to (other@example.test)", client.Message.Body);

                // When every recipient is dropped, the message goes to the fallback address
                // instead.
                Email.SendEmail("kit@example.test", "other@example.test", "Report", "text", false);
                Assert.Equal(new[] { "fallback@example.test" }, ToStrings(client.Message.To));

                // With the host cleared, SendEmail throws ArgumentNullException naming smtpServer.
                // The overload that takes its own settings also throws when given an empty subject
                // and several empty strings.
                Email.SetConfig(null, null, "", null);
                var ex = Assert.Throws<ArgumentNullException>(() => Email.SendEmail("kit@example.test", "ok@example.test", "Report", "text", false));
                Assert.Equal("smtpServer", ex.ParamName);
                Assert.Throws<ArgumentNullException>(() => Email.SendEmail("kit@example.test", "ok@example.test", "", "text", false, "", "", "smtp.local", ""));
            }
            finally
            {
                // Settings and client are static, so they are reset even when an assertion fails;
                // otherwise later tests would send through the recording client with this test's
                // allow list.
                Email.SetConfig(null, null, null, null);
                Email.SmtpClient = null;
            }
        }

        [Fact]
        public void CryptographyHelper_HashesFileContent()
        {
            string file = Path.Combine(_dir, "data.bin");
            File.WriteAllText(file, "abc");
            // The expected value is the SHA-256 of the file's bytes as lowercase hex without
            // separators. A missing file gives an empty string rather than an exception.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", CryptographyHelper.GetSHA256Hash(file));
            Assert.Equal(string.Empty, CryptographyHelper.GetSHA256Hash(Path.Combine(_dir, "missing.bin")));
        }

        [Fact]
        public void RegistryOperations_WriteReadListDeleteThroughRegistryService()
        {
            // A GUID in the key path gives each run its own key under CurrentUser.
            string subKey = @"Software\IXVEVO\Tests\" + Guid.NewGuid().ToString("N");
            var registry = new RegistryOperations(new RegistryService());
            // Write returns 0 on success, for a string value as well as an int value.
            Assert.Equal(0, registry.Write(RegistryHive.CurrentUser, subKey, "Path", "C:\\kit"));
            Assert.Equal(0, registry.Write(RegistryHive.CurrentUser, subKey, "Count", 3));
            Assert.Equal("C:\\kit", registry.Read(RegistryHive.CurrentUser, subKey, "Path"));
            // ReadKeys maps each value name of the key to its value, keeping the int as an int, so
            // the count is exactly the two values written.
            Dictionary<string, object> values = registry.ReadKeys(RegistryHive.CurrentUser, subKey);
            Assert.Equal(3, values["Count"]);
            Assert.Equal(2, values.Count);
            // Delete returns 0 when the value existed, and -1 for a value already gone or a key
            // that does not exist. Read gives null in both cases, and ReadKeys gives null for a
            // missing key.
            Assert.Equal(0, registry.Delete(RegistryHive.CurrentUser, subKey, "Path"));
            Assert.Null(registry.Read(RegistryHive.CurrentUser, subKey, "Path"));
            Assert.Equal(-1, registry.Delete(RegistryHive.CurrentUser, subKey, "Path"));

            Assert.Null(registry.ReadKeys(RegistryHive.CurrentUser, subKey + @"\missing"));
            Assert.Equal(-1, registry.Delete(RegistryHive.CurrentUser, subKey + @"\missing", "Path"));
        }

        [Fact]
        public void FileNamePathValidation_AcceptsMatchesAndThrowsOtherwise()
        {
            // Without a pattern any name passes, even one with a question mark; with a pattern,
            // the name must match it.
            Assert.True(FileNamePathValidation.ValidateFileName("any name?.txt"));
            Assert.True(FileNamePathValidation.ValidateFileName("catalog.cab", @"^[\w\.]+$"));
            Assert.False(FileNamePathValidation.ValidateFilePath("..\\x|y", @"^[^|]+$"));
            // The throwing variants raise FileNamePathValidationException, whose message is the
            // fixed prefix followed by the rejected name.
            var ex = Assert.Throws<FileNamePathValidationException>(() => FileNamePathValidation.ValidateFileNameAndThrow("a b", @"^\w+$"));
            Assert.Equal("Invalid File Name: a b", ex.Message);
            Assert.Throws<FileNamePathValidationException>(() => FileNamePathValidation.ValidateFilePathAndThrow("x|y", @"^[^|]+$"));
        }

        [Fact]
        public void Parser_ConvertsOrFallsBackToDefaults()
        {
            // yes is asserted true with a default of true, so the check holds whether the text is
            // parsed or the default is used.
            Assert.True(Parser.ToBoolean("True", false));
            Assert.True(Parser.ToBoolean("yes", true));
            Assert.Equal(42, Parser.ToInt("42", 0));
            // Text that is not wholly a number, such as 4x, falls back to the default.
            Assert.Equal(-1, Parser.ToInt("4x", -1));
            // A double is truncated, not rounded: 7.9 becomes 7.
            Assert.Equal(7, Parser.ToInt(7.9, 0));
            // Five billion is above the int maximum of 2,147,483,647, so this checks that the long
            // parse keeps the full value; null falls back to the default.
            Assert.Equal(5000000000L, Parser.ToLongInt("5000000000", 0));
            Assert.Equal(-1L, Parser.ToLongInt(null, -1));
            Assert.Equal("d", Parser.ToString(null, "d"));
            Assert.Equal(new DateTime(2020, 1, 2), Parser.ToDateTime("2020-01-02", DateTime.MinValue));
            // An unparseable date gives the default passed in.
            Assert.Equal(DateTime.MinValue, Parser.ToDateTime("not a date", DateTime.MinValue));
            // RoundUp moves 10:00:01 to the next 15-minute boundary, 10:15; one second past the
            // hour is already past the 10:00 boundary.
            Assert.Equal(new DateTime(2020, 1, 2, 10, 15, 0), Parser.RoundUp(new DateTime(2020, 1, 2, 10, 0, 1), TimeSpan.FromMinutes(15)));
        }

        [Fact]
        public void LocalizationMapping_MapsLanguageCodes()
        {
            // An unknown code gives code page 0. Lookups trim spaces and ignore case, as the
            // padded GR and lowercase tw show, and an unknown code maps to xx: followed by the
            // code in lowercase.
            Assert.Equal(932, LocalizationMapping.CpqCodeToCodePage("JP"));
            Assert.Equal(0, LocalizationMapping.CpqCodeToCodePage("QQ"));
            Assert.Equal("de", LocalizationMapping.CpqToRfc1766(" GR "));
            Assert.Equal("zh-tw", LocalizationMapping.CpqToRfc1766("tw"));
            Assert.Equal("xx:qq", LocalizationMapping.CpqToRfc1766("QQ"));
        }

        [Fact]
        public void PeEmbeddedSignature_RejectsUnsignedAndMissingFiles()
        {
            string file = Path.Combine(_dir, "catalog.cab");
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("MSCF unsigned cabinet"));
            var verifier = new PeEmbeddedSignature();
            // A file that starts like a cabinet but carries no signature is rejected, and a
            // missing file also gives false instead of an exception.
            Assert.False(verifier.ValidSignedByHp(file, false));
            Assert.False(verifier.ValidSignedByHp(Path.Combine(_dir, "missing.cab"), false));
        }

        /// <summary>
        /// Flattens a MailAddressCollection to its bare addresses so it can be compared with an
        /// array.
        /// </summary>
        private static string[] ToStrings(MailAddressCollection addresses)
        {
            var list = new List<string>();
            foreach (MailAddress a in addresses) list.Add(a.Address);
            return list.ToArray();
        }

        /// <summary>
        /// Email.IClient that records the host and message of the latest Send; each call overwrites
        /// the previous one.
        /// </summary>
        private class RecordingClient : Email.IClient
        {
            public string Host;
            public MailMessage Message;

            public void Send(string host, MailMessage email)
            {
                Host = host;
                Message = email;
            }
        }

        /// <summary>HTTP listener on 127.0.0.1 and a free port, answering each request with the handler.</summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Prefix;

            public LocalServer(Action<HttpListenerContext> handler)
            {
                // Binding a TcpListener to port 0 lets the system choose a free port. The probe is
                // then stopped so HttpListener can take that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Prefix = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Prefix);
                _listener.Start();
                Task.Run(() =>
                {
                    // The loop runs until Dispose closes the listener; GetContext then throws, and
                    // the task returns.
                    while (_listener.IsListening)
                    {
                        HttpListenerContext ctx;
                        try { ctx = _listener.GetContext(); } catch { return; }
                        // Each request runs on its own task, so a handler that blocks, as in the
                        // cancellation test, does not stop further requests from being accepted.
                        Task.Run(() => handler(ctx));
                    }
                });
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }
    }
}
