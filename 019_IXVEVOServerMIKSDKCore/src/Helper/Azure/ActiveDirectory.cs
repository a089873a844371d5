/*
 * Signs a user in to Azure Active Directory through MSAL and uses the resulting token to call
 * Microsoft Graph and to POST to a separate HTTP endpoint. CreateInstance builds the public client
 * application. InitTokens must run next, before any Graph method or PostToKms, because it fills
 * the static token and Graph client that those methods read. The client application, token result
 * and Graph client are static fields, so every instance shares one sign-in. In the Graph methods,
 * a service error matching AuthenticationFailure becomes AuthenticationFailureException, and any
 * other failure is wrapped in a plain Exception. TokenCacheHelper can persist MSAL's token cache
 * to an encrypted file for the current Windows user.
 */
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.SDKCore.Helper.Azure;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;


namespace IXVEVO.Server.MIK.SDKCore.Helper.Azure
{
    public class ActiveDirectory : IActiveDirectory
    {

        /// <summary>
        /// Static and shared by every instance; Initialize passes it to
        /// PublicClientApplicationBuilder as the application's client id.
        /// </summary>
        private static string ClientId = "YOUR_CLIENT_ID";
        /// <summary>
        /// Tenant segment of the authority; with this well-known value the authority accepts work
        /// or school accounts from any tenant rather than from one fixed tenant.
        /// </summary>
        private static string Tenant = "organizations";
        /// <summary>
        /// Replaced each time CreateInstance runs, so the client app built last is the one every
        /// existing instance uses.
        /// </summary>
        private static IPublicClientApplication _clientApp;
        private static GraphServiceClient graphServiceClient;
        /// <summary>
        /// Null until InitTokens succeeds; the Graph authentication delegate and PostToKms both
        /// read its AccessToken at the moment they send a request.
        /// </summary>
        private static AuthenticationResult authResult = null;
        /// <summary>
        /// The same array goes to both the silent and the interactive acquisition, so a token from
        /// either path carries the same requested scopes.
        /// </summary>
        private string[] scopes = { "user.read", "directory.read.all", "Files.ReadWrite.All"};

        /// <summary>
        /// Private, so instances come only through CreateInstance, which always runs Initialize
        /// before handing the object out.
        /// </summary>
        private ActiveDirectory()
        {
        }

        public static ActiveDirectory CreateInstance()
        {
            var ad = new ActiveDirectory();
            ad.Initialize();
            return ad;
        }

        private void Initialize()
        {
            try
            {
                // The final true turns on authority validation; a build failure is rethrown
                // wrapped, with the MSAL error kept as the inner exception.
                _clientApp = PublicClientApplicationBuilder.Create(ClientId)
                            .WithAuthority(AzureCloudInstance.AzurePublic, Tenant, true)
                            .Build();
            }
            catch (Exception exAuth)
            {
                throw new Exception("Could not create client for AD", exAuth);
            }
        }

        /// <summary>
        /// Gets a token silently from MSAL's cache when possible, falls back to an interactive
        /// account picker, then builds the Graph client that stamps that token on each request.
        /// </summary>
        public async Task InitTokens()
        {
            var accounts = await _clientApp.GetAccountsAsync();
            // With no cached account firstAccount is null, AcquireTokenSilent then throws, and
            // control drops into the interactive branch.
            var firstAccount = accounts.FirstOrDefault();
            try
            {
                authResult = await _clientApp.AcquireTokenSilent(scopes, firstAccount).ExecuteAsync();
            }
            catch (Exception)
            {
                try
                {
                    // Any silent failure lands here, not only a missing account;
                    // Prompt.SelectAccount shows the account picker even when an account hint is
                    // passed.
                    authResult = await _clientApp.AcquireTokenInteractive(scopes)
                       .WithAccount(accounts.FirstOrDefault())
                       .WithPrompt(Prompt.SelectAccount)
                       .ExecuteAsync();
                }
                catch (Exception ex)
                {
                    throw new Exception("Could not aquire token", ex);
                }
            }

            if (authResult != null)
            {
                try
                {
                    // The delegate reads the static authResult when each request is sent, so a
                    // later InitTokens that replaces authResult changes the token even for a
                    // client built earlier.
                    graphServiceClient = new GraphServiceClient(new DelegateAuthenticationProvider(async (requestMessage) =>
                    {
                        requestMessage.Headers.Authorization = new AuthenticationHeaderValue("bearer", authResult.AccessToken);
                        await Task.FromResult(0);
                    }));
                }
                catch(ServiceException e)
                {
                    if (e.IsMatch(GraphErrorCode.AccessDenied.ToString()))
                    {
                        throw new AccessDeniedException();
                    }
                }

                catch (Exception ex)
                {
                    throw new Exception("Could not create graph service client.", ex);
                }
            }
            else
            {
                throw new Exception("Could not aquire token: authResult is Null");
            }
        }


        /// <summary>
        /// Removes only the first cached account from MSAL and returns false when none is cached;
        /// the static authResult and Graph client keep their current values.
        /// </summary>
        public async Task<bool> SignOutAsync()
        {
            var accounts = await _clientApp.GetAccountsAsync();
            if (accounts.Any())
            {
                try
                {
                    await _clientApp.RemoveAsync(accounts.FirstOrDefault());
                    return true;
                }
                catch (MsalException ex)
                {
                    throw new Exception("Could not logout.", ex);
                }
            }
            return false;
        }
        /// <summary>
        /// Fetches the signed-in user from Graph and turns every public instance property of the
        /// returned object into a name-to-value entry, e.g. DisplayName maps to the user's display
        /// name, and unset properties map to null.
        /// </summary>
        public async Task<Dictionary<string, object>> GetProfileAsync()
        {
            try
            {
                var profileRequest = await graphServiceClient.Me.Request().GetAsync();
                return profileRequest.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).ToDictionary(prop => prop.Name, prop => prop.GetValue(profileRequest, null));
            }
            catch (ServiceException e)
            {
                // Only this Graph error code gets its own exception type; other service errors,
                // and the null Graph client seen when InitTokens has not run, end up as plain
                // Exception.
                if(e.IsMatch(GraphErrorCode.AuthenticationFailure.ToString()))
                {
                    throw new AuthenticationFailureException("Graph Service Authentication failed", e);
                }
                throw new Exception("Could not get profile of this account", e);
            }
            catch (Exception ex)
            {
                throw new Exception("Could Not get profile", ex);
            }

        }
        /// <summary>
        /// Lists every group the token can read, page after page; each group becomes a dictionary
        /// with ID, Name and Mail, where Mail is null for a group without an address.
        /// </summary>
        public async Task<List<Dictionary<string, string>>> GetOrgADGroupsAsync()
        {
            List<Dictionary<string, string>> groups = new List<Dictionary<string, string>>();

            try
            {
                IGraphServiceGroupsCollectionPage groupRequest = await graphServiceClient.Groups.Request().GetAsync();
                if (groupRequest?.Count > 0)
                {
                    groups.AddRange(groupRequest.Select(group => new Dictionary<string, string>() { { "ID", group.Id }, { "Name", group.DisplayName}, { "Mail", group.Mail} }));
                }

                // Follows NextPageRequest until Graph stops returning one; with pages of 100, 100
                // and 40 groups, three requests yield 240 entries.
                while (groupRequest?.NextPageRequest != null)
                {
                    groupRequest = await groupRequest.NextPageRequest.GetAsync();
                    if (groupRequest?.Count > 0)
                    {
                        groups.AddRange(groupRequest.Select(group => new Dictionary<string, string>() { { "ID", group.Id }, { "Name", group.DisplayName }, { "Mail", group.Mail } }));
                    }
                }

            }
            catch (ServiceException e)
            {
                if (e.IsMatch(GraphErrorCode.AuthenticationFailure.ToString()))
                {
                    throw new AuthenticationFailureException("Graph Service Authentication failed", e);
                }
                throw new Exception("Could not get AD Groups", e);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get AD Groups", ex);
            }
            return groups;
        }

        /// <summary>
        /// Same paging and output shape as GetOrgADGroupsAsync, but over the signed-in user's
        /// memberOf collection instead of all groups.
        /// </summary>
        public async Task<List<Dictionary<string, string>>> GetADGroupsMemberOfAsync()
        {
            List<Dictionary<string, string>> groups = new List<Dictionary<string, string>>();
            try
            {
                var groupsResponse = await graphServiceClient.Me.MemberOf.Request().GetAsync();
                if (groupsResponse?.Count > 0)
                {
                    // memberOf can also return other directory object types; the exact-type test
                    // keeps only Group objects, so nothing else reaches the cast below.
                    groups.AddRange(
                        groupsResponse.Where(response => response.GetType() == typeof(Group))
                            .Select(response => (Group)response)
                            .Select(group => new Dictionary<string, string>(){{ "ID", group.Id },
                                {"Name", group.DisplayName }, {"Mail", group.Mail } }));
                }

                while (groupsResponse?.NextPageRequest != null)
                {
                    groupsResponse = await groupsResponse.NextPageRequest.GetAsync();
                    if (groupsResponse?.Count > 0)
                    {
                        groups.AddRange(
                            groupsResponse.Where(response => response.GetType() == typeof(Group))
                                .Select(response => (Group)response)
                                .Select(group => new Dictionary<string, string>(){{ "ID", group.Id },
                                {"Name", group.DisplayName }, {"Mail", group.Mail } }));
                    }
                }
            }
            catch (ServiceException e)
            {
                if (e.IsMatch(GraphErrorCode.AuthenticationFailure.ToString()))
                {
                    throw new AuthenticationFailureException("Graph Service Authentication failed", e);
                }
                throw new Exception("Could not get AD Groups",e);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get AD Group", ex);
            }
            return groups;
        }

        /// <summary>
        /// Sends the whole stream as the content of fileName under the root of the group's drive in
        /// one request and returns true; every failure throws, so false is never returned.
        /// </summary>
        public async Task<bool> UploadFileAsync(string fileName, FileStream fileStream, string groupId)
        {
            try
            {
                // ItemWithPath resolves fileName relative to the drive root, so slashes in
                // fileName address subfolders.
                var item = await graphServiceClient.Groups[groupId].Drive.Root.ItemWithPath(fileName).Content.Request().PutAsync<DriveItem>(fileStream);
                return true;
            }
            catch (ServiceException e)
            {
                if (e.IsMatch(GraphErrorCode.AuthenticationFailure.ToString()))
                {
                    throw new AuthenticationFailureException("Graph Service Authentication failed", e);
                }
                throw new Exception("Could not upload to One Drive", e);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not upload to One Drive", ex);
            }
        }

        /// <summary>
        /// Lists only the direct children of the group drive's root, folders included, across all
        /// pages, as Name and WebUrl pairs.
        /// </summary>
        public async Task<List<Dictionary<string, string>>> ListFilesAsync(string groupId)
        {
            List<Dictionary<string, string>> files = new List<Dictionary<string, string>>();
            try
            {
                var items = await graphServiceClient.Groups[groupId].Drive.Root.Children.Request().GetAsync();
                if(items?.Count > 0)
                {
                    foreach(var i in items)
                    {
                        files.Add(new Dictionary<string, string> { { "Name", i.Name }, { "WebUrl", i.WebUrl } });
                    }
                }

                while (items?.NextPageRequest != null)
                {
                    items = await items.NextPageRequest.GetAsync();
                    if (items?.Count > 0)
                    {
                        foreach (var i in items)
                        {
                            files.Add(new Dictionary<string, string> { { "Name", i.Name }, { "WebUrl", i.WebUrl } });
                        }
                    }
                }
            }
            catch (ServiceException e)
            {
                if (e.IsMatch(GraphErrorCode.AuthenticationFailure.ToString()))
                {
                    throw new AuthenticationFailureException("Graph Service Authentication failed", e);
                }
                throw new Exception("Could not list files in one drive", e);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not list files in one drive", ex);
            }
            return files;
        }

        /// <summary>
        /// Sends content synchronously as a UTF-8 POST with the current bearer token and returns
        /// true only on 200 OK; InitTokens must have run first, because authResult is read without
        /// a null check.
        /// </summary>
        public bool PostToKms(Uri uri, string content)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpWebRequest.Method = "POST";
                // This assignment changes the process-wide default used by every later
                // ServicePointManager connection, not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                httpWebRequest.KeepAlive = false;
                // HTTP/1.0 together with KeepAlive off means each call opens a new connection.
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                httpWebRequest.Headers.Add("Authorization", "Bearer " + authResult.AccessToken);
                httpWebRequest.Accept = "application/json";
                byte[] body = System.Text.Encoding.UTF8.GetBytes(content);
                // Uses the UTF-8 byte count, not the string length: "é" is one char but two bytes.
                httpWebRequest.ContentLength = body.Length;
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                    stream.Close();
                }
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // GetResponse throws WebException for error statuses, so this branch sees only
                    // non-error codes; a 201 or 204 goes to the else and becomes
                    // KMSException("Created") or KMSException("NoContent").
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        httpWebResponse.Close();
                        return true;
                    }
                    else
                    {
                        throw new KMSException(httpWebResponse.StatusCode.ToString());
                    }
                }
            }
            catch (WebException ex)
            {
                string errorCode;

                // With no response at all, for example when the connection fails, the original
                // WebException is rethrown unchanged.
                if (ex.Response != null)
                {
                    using (WebResponse errorResponse = ex.Response)
                    using (StreamReader reader = new StreamReader(errorResponse.GetResponseStream()))
                    {
                        string responseString = reader.ReadToEnd();
                        JObject data;
                        try
                        {
                            // A body that is not a JSON object, including a JSON array, fails
                            // here, which leads to rethrowing the original WebException.
                            data = JObject.Parse(responseString);
                        }
                        catch (JsonReaderException)
                        {
                            data = null;
                        }
                        if (data == null)
                        {
                            throw;
                        }
                        // If the object has no errorCode property this yields null, and
                        // KMSException is still thrown with that null.
                        errorCode = (string)data["errorCode"];
                    }

                }
                else
                {
                    throw;
                }

                // Reached only after a JSON error body has been read; the using blocks have
                // already disposed the response and reader.
                throw new KMSException(errorCode);
            }
        }
    }
    /// <summary>
    /// Thrown by InitTokens when building the Graph client raises a ServiceException with the
    /// AccessDenied Graph error code.
    /// </summary>
    [Serializable]
    public class AccessDeniedException : Exception
    {
        public AccessDeniedException()
        { }

        public AccessDeniedException(string message)
            : base(message)
        { }

        public AccessDeniedException(string message, Exception inner)
        : base(message, inner)
        { }
    }

    /// <summary>
    /// Thrown by the Graph methods when the service error code matches AuthenticationFailure, with
    /// the ServiceException as the inner exception.
    /// </summary>
    [Serializable]
    public class AuthenticationFailureException : Exception
    {
        public AuthenticationFailureException()
        { }
        public AuthenticationFailureException(string message)
            : base(message)
        { }

        public AuthenticationFailureException(string message, Exception inner)
        : base(message, inner)
        { }
    }

    /// <summary>
    /// Persists an MSAL token cache in one file per Windows user, encrypted with DPAPI in the
    /// CurrentUser scope so that only the same user account can decrypt it; EnableSerialization
    /// hooks a given cache up to it.
    /// </summary>
    class TokenCacheHelper
    {
        /// <summary>
        /// Path to the token cache
        /// </summary>
        public static readonly string CacheFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/BEAM/Cache";
        /// <summary>
        /// Forward slashes work as path separators on Windows, and DPAPI through ProtectedData
        /// already ties this code to Windows.
        /// </summary>
        public static readonly string CacheFilePath = CacheFolder + "/auth.msalcache.bin3";
        /// <summary>
        /// Serializes cache file reads and writes among threads of this process only.
        /// </summary>
        private static readonly object FileLock = new object();

        /// <summary>
        /// Runs before MSAL reads the cache: it loads and decrypts the file, or passes null when no
        /// file exists so the cache starts empty.
        /// </summary>
        public static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                args.TokenCache.DeserializeMsalV3(System.IO.File.Exists(CacheFilePath)
                    ? ProtectedData.Unprotect(System.IO.File.ReadAllBytes(CacheFilePath),
                                                null,
                                                DataProtectionScope.CurrentUser)
                    : null);
            }
        }

        /// <summary>
        /// Runs after MSAL uses the cache and rewrites the whole file only when the cache changed,
        /// e.g. after a new token was stored.
        /// </summary>
        public static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // if the access operation resulted in a cache update
            if (args.HasStateChanged)
            {
                lock (FileLock)
                {
                    // reflect changes in the persistent store
                    System.IO.File.WriteAllBytes(CacheFilePath,
                                       ProtectedData.Protect(args.TokenCache.SerializeMsalV3(),
                                                             null,
                                                             DataProtectionScope.CurrentUser)
                                      );
                }
            }
        }

        /// <summary>
        /// Creates the cache folder if needed and wraps any failure, and only then registers both
        /// callbacks, so a folder error leaves the cache unhooked.
        /// </summary>
        internal static void EnableSerialization(ITokenCache tokenCache)
        {
            try
            {
                if (!System.IO.Directory.Exists(CacheFolder))
                {
                    System.IO.Directory.CreateDirectory(CacheFolder);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Folder Not Found.", ex);
            }

            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }


    }


}
