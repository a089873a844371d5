using System;

namespace IXVEVO.Client.Common
{
    public static class UriHelper
    {
        /// <summary>
        /// The last segment of a URL's path (query and fragment left out), e.g. ".../sp12345.exe" gives "sp12345.exe".
        /// </summary>
        public static string GetFileName(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            string path = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : url.Split('?', '#')[0];
            return Uri.UnescapeDataString(path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1));
        }
    }
}
