/*
 * Test fixture that runs an HttpListener on a loopback port chosen at construction and answers
 * each request from an in-memory table that Put fills. SetLocation writes registry values under
 * the kit's catalog key that point at this server, and the constructor redirects TEMP to a fresh
 * folder. Serve runs on a background thread until Dispose closes the listener; Dispose also
 * removes the whole catalog key and the temp folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IXVEVO.Client.SccmCommon;
using Microsoft.Win32;

namespace IXVEVO.Compression.Tests
{
    /// <summary>
    /// Serves the catalog files a test puts in it over HTTP on 127.0.0.1, points the kit's catalog
    /// location settings at it, and gives the catalog code its own %TEMP%.
    /// </summary>
    public sealed class LocalCatalogServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Put runs on the test thread while Serve reads from the background thread; keys are
        /// compared case-insensitively, so "Cat/X.cab" finds "cat/x.cab".
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> _files = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public string BaseUrl { get; }
        public string Temp { get; } = Path.Combine(Path.GetTempPath(), "ixvevo-catalog-" + Guid.NewGuid().ToString("N"));

        public LocalCatalogServer()
        {
            Directory.CreateDirectory(Temp);
            // The variable is process-wide, so any code in this process that reads TEMP sees this
            // folder.
            Environment.SetEnvironmentVariable("TEMP", Temp);

            // Port 0 lets the OS pick a free port; the probe is stopped so the listener can bind
            // that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with "/".
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Paths have no leading slash, to match the trimmed lookup in Serve; putting the same path
        /// again replaces the content.
        /// </summary>
        public void Put(string path, byte[] content) => _files[path] = content;

        public void SetLocation(string valueName, string folder)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KitRegistryInfo.CatalogKey))
            {
                key.SetValue(valueName, BaseUrl + folder);
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks; once Dispose closes the listener it throws, and the catch
                    // ends the thread.
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Disposing the response sends it and closes the connection.
                using (var response = context.Response)
                {
                    // An AbsolutePath of "/catalog/x.cab" is looked up as "catalog/x.cab".
                    if (_files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out var content))
                    {
                        response.ContentLength64 = content.Length;
                        response.OutputStream.Write(content, 0, content.Length);
                    }
                    else
                    {
                        // Unknown paths get a 404 with an empty body.
                        response.StatusCode = 404;
                    }
                }
            }
        }

        public void Dispose()
        {
            _listener.Close();
            // With false, a missing key does not throw; the whole key is removed, including values
            // this instance did not set.
            Registry.LocalMachine.DeleteSubKeyTree(KitRegistryInfo.CatalogKey, false);
            Directory.Delete(Temp, true);
        }
    }
}
