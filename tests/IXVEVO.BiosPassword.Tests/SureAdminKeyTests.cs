/*
 * Creates local access keys without the WPF page. A generated LocalAccessKey writes a QR image
 * named after the key, which is decoded with ZXing to check its JSON fields. An AzureKms entity
 * serialized to JSON is posted by ActiveDirectory.PostToKms to an HttpListener on loopback. Serve
 * stores a prepared AuthenticationResult in ActiveDirectory's private static token field through
 * reflection, starts the listener, runs the post on a pool thread, and answers the one request
 * with the given status and body. It returns the request, the body it read and the post's result.
 * An error response reaches the caller as a KMSException carrying the body's errorCode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.SDKCore.Helper;
using IXVEVO.Server.MIK.SDKCore.Helper.Azure;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Entities;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Xunit;

namespace IXVEVO.BiosPassword.Tests
{
    /// <summary>
    /// The Sure Admin keys the EnhancedBIOSAuthMode page (WPF, not run here) creates, through the calls the page makes:
    /// the QR key file in a folder, and the key entity posted to the key service.
    /// </summary>
    public class SureAdminKeyTests
    {
        [Fact]
        public void LocalAccessKey_WritesTheQrKeyFileTheExportPathGets()
        {
            // A folder name made unique with a GUID in "N" format, which is 32 hex digits with no
            // hyphens.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            // as EnhancedBIOSAuthMode.SaveTolocalDrive
            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(new LocalAccessKeyConfig { KeyName = "lab-key" }, "");
            // The test expects 256 bytes once decoded, that is, a 2048-bit modulus (256 × 8).
            string modulus = Convert.ToBase64String(accessKey.GetModulusByte());
            // With this second argument null, the returned path is the folder plus KeyName plus
            // ".jpeg".
            string file = accessKey.SaveQRFile(folder, null);

            Assert.Equal(256, Convert.FromBase64String(modulus).Length);
            Assert.Equal(Path.Combine(folder, "lab-key.jpeg"), file);
            // The Bitmap is disposed at the end of the block, which releases its hold on the image
            // file.
            using (var bitmap = new Bitmap(file))
            {
                // the file holds the code alone; read as such, the dense code survives the JPEG's loss
                var result = new ZXing.BarcodeReader { Options = { PureBarcode = true } }.Decode(bitmap);
                Assert.NotNull(result);
                // The QR text is a flat JSON object of string values. KeyId in it must equal the
                // Base64 of GetKeyId.
                var qr = JsonConvert.DeserializeObject<Dictionary<string, string>>(result.Text);
                Assert.Equal("lab-key", qr["KeyName"]);
                Assert.Equal("001", qr["Type"]);
                Assert.Equal(Convert.ToBase64String(accessKey.GetKeyId()), qr["KeyId"]);
            }
        }

        [Fact]
        public async Task PostToKms_SendsTheKeyEntityWithTheSignInToken()
        {
            // Type and Version are left as the config's defaults and are serialized as they are
            // read.
            var keyConfig = new LocalAccessKeyConfig { KeyName = "kms-key", AADRevocation = "Lab Admins" };
            // Used both as the entity's enrollment data and as the input to GeneratePrivateKey.
            string content = "2?{\"V\": \"1\",\"KMS\": {\"URL\": \"http://127.0.0.1/\"}}";
            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(keyConfig, "");
            // the entity EnhancedBIOSAuthMode.SaveToKms builds
            string json = JsonConvert.SerializeObject(new AzureKms
            {
                AADRevocation = keyConfig.AADRevocation,
                KeyName = keyConfig.KeyName,
                KeyEnrollmentData = content,
                KeyId = Convert.ToBase64String(accessKey.GetKeyId()),
                PvtKey = accessKey.GeneratePrivateKey(content),
                Type = keyConfig.Type,
                Ver = keyConfig.Version
            });

            // A 200 status with an empty body stands for a successful upload.
            var (request, body, posted) = await Serve(json, 200, "");

            Assert.Equal("POST", request.HttpMethod);
            Assert.Equal("/kms/uploadkey", request.Url.AbsolutePath);
            // "Bearer test-token" shows that the token injected in Serve was the one sent.
            Assert.Equal("Bearer test-token", request.Headers["Authorization"]);
            Assert.True(posted);
            // The received body equals the serialized entity, so PostToKms sent the content
            // unchanged.
            Assert.Equal(json, body);
        }

        [Fact]
        public async Task PostToKms_ServiceErrorBecomesKmsExceptionWithItsErrorCode()
        {
            // A 409 whose body carries errorCode "KeyAlreadyExists" must throw KMSException, with
            // that code as its Message.
            var error = await Assert.ThrowsAsync<KMSException>(() => Serve("{}", 409, "{\"errorCode\": \"KeyAlreadyExists\"}"));

            Assert.Equal("KeyAlreadyExists", error.Message);
        }

        // Posts content through ActiveDirectory.PostToKms to a listener on 127.0.0.1 that answers with the given status and body.
        private static async Task<(HttpListenerRequest request, string body, bool posted)> Serve(string content, int status, string answer)
        {
            // Sign-in (Microsoft.Identity.Client) cannot run here: hand the class the token a sign-in would give
            ActiveDirectory activeDirectory = ActiveDirectory.CreateInstance();
            // Token "test-token", with both expiry times set one hour ahead of now.
            var token = new AuthenticationResult("test-token", false, "user", DateTimeOffset.Now.AddHours(1), DateTimeOffset.Now.AddHours(1), "tenant", null, null, new[] { "user.read" }, Guid.Empty, (AuthenticationResultMetadata)null, null);
            // The private static field is found by name. If it is renamed, GetField returns null
            // and SetValue throws NullReferenceException.
            typeof(ActiveDirectory).GetField("authResult", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, token);

            // Random.Next excludes its upper bound, so the port falls in 20000–39999. A port
            // already in use makes Start throw. HttpListener prefixes must end with "/", which
            // "/kms/" does.
            string url = "http://127.0.0.1:" + new Random().Next(20000, 40000) + "/kms/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // Only the first request is served, so Serve handles exactly one post per call.
                Task<HttpListenerContext> received = listener.GetContextAsync();
                // PostToKms returns bool synchronously, so it runs on a pool thread. This method
                // can then await the incoming request and answer it while the post waits for its
                // response.
                Task<bool> post = Task.Run(() => activeDirectory.PostToKms(new Uri(url + "uploadkey"), content));
                HttpListenerContext context = await received;
                // The body is read in full before any response is written.
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = status;
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it, and only then can the post task finish.
                context.Response.Close();
                // Only HttpMethod, Url and Headers of the request are read later, after the
                // response has closed.
                return (context.Request, body, await post);
            }
        }
    }
}
