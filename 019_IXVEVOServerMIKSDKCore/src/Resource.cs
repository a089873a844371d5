using System;
using System.IO;
using System.Reflection;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Reads the text resources (PowerShell templates, MOF files) embedded in this assembly.
    /// </summary>
    public static class Resource
    {
        /// <summary>
        /// Returns the text of the manifest resource <paramref name="resourceName"/>, or null when the assembly holds none of that name.
        /// </summary>
        public static string GetEmbeddedResourceStreamData(string resourceName)
        {
            try
            {
                using (Stream stream = typeof(Resource).Assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        LogService.GetInstance().Error(string.Format("Embedded resource \"{0}\" not found", resourceName), "GetEmbeddedResourceStreamData");
                        return null;
                    }
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Unable to read embedded resource " + resourceName, ex, "GetEmbeddedResourceStreamData");
                return null;
            }
        }
    }
}
