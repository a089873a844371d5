using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Server.MIK.SDKCore.Helper;
using IXVEVO.Server.MIK.SDKCore.Helper.Azure;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Entities;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Xunit;

namespace IXVEVO.BiosPassword.Tests
{
    /// <summary>The Sure Admin keys the EnhancedBIOSAuthMode page creates: the QR key file and the upload to the key service.</summary>
    public class SureAdminKeyTests
    {
        [Fact]
        public void SaveTolocalDrive_WritesTheQrKeyFileAndReturnsTheModulus()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            string modulus = SureAdminKey.SaveTolocalDrive(new LocalAccessKeyConfig { KeyName = "lab-key" }, "", folder);

            Assert.Equal(256, Convert.FromBase64String(modulus).Length);
            string file = Path.Combine(folder, "lab-key.jpeg");
            Assert.True(File.Exists(file));
            using (var bitmap = new Bitmap(file))
            {
                // the file holds the code alone; read as such, the dense code survives the JPEG's loss
                var result = new ZXing.BarcodeReader { Options = { PureBarcode = true } }.Decode(bitmap);
                Assert.NotNull(result);
                var qr = JsonConvert.DeserializeObject<Dictionary<string, string>>(result.Text);
                Assert.Equal("lab-key", qr["KeyName"]);
                Assert.Equal("001", qr["Type"]);
            }
        }

        [Fact]
        public async Task SaveToKms_PostsTheKeyEntityToTheServiceUrlWithTheSignInToken()
        {
            // Sign-in (Microsoft.Identity.Client) cannot run here: hand the helper the token a sign-in would give
            ActiveDirectory activeDirectory = ActiveDirectory.CreateInstance();
            var token = new AuthenticationResult("test-token", false, "user", DateTimeOffset.Now.AddHours(1), DateTimeOffset.Now.AddHours(1), "tenant", null, null, new[] { "user.read" }, Guid.Empty, (AuthenticationResultMetadata)null, null);
            typeof(ActiveDirectory).GetField("authResult", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, token);

            int port = new Random().Next(20000, 40000);
            string url = "http://127.0.0.1:" + port + "/kms";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url + "/");
                listener.Start();
                Task<HttpListenerContext> received = listener.GetContextAsync();
                var keyConfig = new LocalAccessKeyConfig { KeyName = "kms-key", Type = "001", AADRevocation = "Lab Admins" };

                Task<string> post = Task.Run(() => SureAdminKey.SaveToKms(activeDirectory, keyConfig, "", url + "/"));
                HttpListenerContext context = await received;
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = 200;
                context.Response.Close();
                string modulus = await post;

                Assert.Equal("POST", context.Request.HttpMethod);
                Assert.Equal("/kms/uploadkey", context.Request.Url.AbsolutePath);
                Assert.Equal("Bearer test-token", context.Request.Headers["Authorization"]);
                var kms = JsonConvert.DeserializeObject<AzureKms>(body);
                Assert.Equal("kms-key", kms.KeyName);
                Assert.Equal("Lab Admins", kms.AADRevocation);
                Assert.Equal("002", kms.Ver);
                Assert.Equal("2?{\"V\": \"1\",\"KMS\": {\"URL\": \"" + url + "/\"}}", kms.KeyEnrollmentData);
                Assert.StartsWith("{\"KeyEnrollmentData\"", body);
                Assert.EndsWith(Convert.ToBase64String(Encoding.ASCII.GetBytes(kms.KeyEnrollmentData)), modulus);
            }
        }
    }
}
