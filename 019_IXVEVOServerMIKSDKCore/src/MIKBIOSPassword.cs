/*
 * Turns a plain BIOS password into an encoded blob by running an external password utility, then
 * saves or reads that blob through the MIKSCCM wrapper, either globally in the site control file
 * or for a named collection. CreateBiosPassword finds the utility folder (registry first, then the
 * installed-product WMI list), runs the utility silently so it writes the encoded password to a
 * temporary file, reads that file back and Base64-encodes it. The CreateAndStore methods chain
 * that step with one of the private StoreBiosPassword overloads, and the Retrieve methods pass
 * back whatever Base64 text MIKSCCM supplies. Completion of the utility is tracked by a flag that
 * the process Exited event sets and the calling thread polls.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Diagnostics;
using System.Management;
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Win32;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class MIKBIOSPassword
    {
        /// <summary>
        /// Static, so every construction through the MIKSCCM constructor replaces the logger that
        /// all instances share.
        /// </summary>
        private static ILogger log;
        private MIKSCCM m_MIKSCCM;
        /// <summary>
        /// Empty means no install folder is known, and InvokeHPPasswordUtility treats it that way;
        /// GetBCUBinaryLocation overwrites it on each password creation.
        /// </summary>
        private string m_BCUInstallLocation = @"";
        private string m_HPPasswordUtility = @"HPQPswd.exe";
        /// <summary>
        /// Written by the Exited handler, which runs on another thread, and polled by
        /// InvokeHPPasswordUtility's wait loop.
        /// </summary>
        private bool m_PasswordUtilityExited = false;

        public MIKBIOSPassword(MIKSCCM mikSCCM)
        {
            log = LogService.GetInstance();
            this.m_MIKSCCM = mikSCCM;
            
            // Check if the environment variables are embedded in the provided path
            m_BCUInstallLocation = Environment.ExpandEnvironmentVariables(m_BCUInstallLocation);
        }

        /// <summary>
        /// Leaves m_MIKSCCM unset, so the store and retrieve methods need an instance built with
        /// the other constructor.
        /// </summary>
        public MIKBIOSPassword()
        {

        }

        /// <summary>
        /// Sets m_BCUInstallLocation only when the registry folder really holds the utility;
        /// otherwise it falls back to the first Win32_Product match, and Convert.ToString turns a
        /// missing InstallLocation into an empty string.
        /// </summary>
        private void GetBCUBinaryLocation()
        {
            // Look for the path in the native registry view first
            string strLocation = WinRegistry.Read(RegistryHive.LocalMachine, @"SOFTWARE\IXVEVO\MIK\Paths", "BcuBinaryPath");
            // Reading the Wow6432Node path covers the case where the value was written through the
            // 32-bit registry view.
            if (strLocation == null)
            {
                // Look for the path in the 32-bit registry view
                strLocation = WinRegistry.Read(RegistryHive.LocalMachine, @"SOFTWARE\Wow6432Node\IXVEVO\MIK\Paths", "BcuBinaryPath");
                if (strLocation == null)
                {
                    log.Error("Failed to read the registry value for BCU binary path from \"IXVEVO\\MIK\\Paths\"", "GetBCUBinaryLocation");
                }
            }

            if (strLocation != null)
            {
                // Check if the environment variables are embedded in the fetched path
                strLocation = Environment.ExpandEnvironmentVariables(strLocation);

                string sHPPasswordUtilityPath = Path.Combine(strLocation, @m_HPPasswordUtility);
                if (!File.Exists(sHPPasswordUtilityPath))
                {
                    log.Error($"\"{m_HPPasswordUtility}\" doesn't exist at path \"{sHPPasswordUtilityPath}\". Retrieving from Win32_Product WMI Provider", "GetBCUBinaryLocation");
                    // Clearing the location here means the WMI lookup below is the only remaining
                    // source; if it finds nothing, the utility call reports BCU_NOT_INSTALLED.
                    m_BCUInstallLocation = @"";
                }
                else
                {
                    m_BCUInstallLocation = strLocation;
                    return;
                }
            }
            
            // Build a ManagementScope object using the "\\<machine>\ROOT\CIMV2" namespace.
            ManagementScope msMgmtScope = new ManagementScope(@"\\localhost\ROOT\CIMV2");

            // Create the name of the product we are looking for
            string sQuery = "SELECT * FROM Win32_Product WHERE Name='IXVEVO BIOS Configuration Utility'";
            ObjectQuery oqQuery = new ObjectQuery(sQuery);

            // Create the ManagementObject searcher object using the 'ManagementScope' and 'ObjectQuery' objects
            ManagementObjectSearcher mosSearch = new ManagementObjectSearcher(msMgmtScope, oqQuery);
            foreach (ManagementObject moManagement in mosSearch.Get())
            {
                this.m_BCUInstallLocation = Convert.ToString(moManagement["InstallLocation"]);
                // The result of this query should return only 1 record in the collection, so exit the loop after the first
                break;
            }
        }

        /// <summary>
        /// An empty password skips the utility and returns SUCCESS with base64Password untouched,
        /// while a null password throws at the Equals call.
        /// </summary>
        public MIKResult CreateBiosPassword(string password, ref string base64Password)
        {
            string passwordBinFile = Path.GetTempFileName();

            // Runs before every creation, so an install or move of the utility is picked up
            // without creating a new object.
            GetBCUBinaryLocation();

            if (!password.Equals(""))
            {

                MIKResult mikResult = InvokeHPPasswordUtility(password, passwordBinFile);
                if (mikResult != MIKResult.SUCCESS)
                    return mikResult;
                // The file is read only after the utility has signalled exit, so its full contents
                // are in place.
                byte[] bytes = ReadPasswordBinFile(passwordBinFile);
                base64Password = System.Convert.ToBase64String(bytes);
                if (File.Exists(passwordBinFile))
                    File.Delete(passwordBinFile);
            }

            return MIKResult.SUCCESS;
        }

        private MIKResult StoreBiosPassword(string base64Password)
        {
            return m_MIKSCCM.StorePropertyInSiteControlFile("GlobalBiosPassword", base64Password);
        }

        private MIKResult StoreBiosPassword(string base64Password, string collectionName)
        {
            return m_MIKSCCM.StorePasswordInSMSCollection(base64Password, collectionName);
        }
        
        /// <summary>
        /// The global value is stored first, and collections are only written after that succeeds.
        /// A failure partway through the loop returns at once, so collections already processed
        /// keep the new password and the remaining ones are left unchanged.
        /// </summary>
        public MIKResult CreateAndStoreBiosPassword(string password, bool applyPasswordToAllCollections = false)
        {
            string base64Password = "";

            MIKResult mikResult = CreateBiosPassword(password, ref base64Password);
            if (mikResult != MIKResult.SUCCESS)
            {
                log.Error("Failed to create BIOS password", "CreateAndStoreBiosPassword");
                return mikResult;
            }

            mikResult = StoreBiosPassword(base64Password);
            if (mikResult != MIKResult.SUCCESS)
            {
                return mikResult;
            }

            if (applyPasswordToAllCollections)
            {
                Microsoft.ConfigurationManagement.ManagementProvider.IResultObject collections = null;
                try
                {
                    // IsBuiltIn = 0 limits the update to collections that were not created by the
                    // system.
                    string collectionQuery = $"select * from SMS_Collection where IsBuiltIn = 0";
                    collections = m_MIKSCCM.RunQuery(collectionQuery);
                }
                catch (Exception)
                {
                    // A failed query returns FAILED even though the global password has already
                    // been stored.
                    return MIKResult.FAILED;
                }
                foreach (Microsoft.ConfigurationManagement.ManagementProvider.IResultObject collection in collections)
                {
                    string collectionName = collection["Name"].StringValue;
                    mikResult = StoreBiosPassword(base64Password, collectionName);
                    if (mikResult != MIKResult.SUCCESS)
                    {
                        log.Error("Failed to create & store BIOS password", "CreateAndStoreBiosPassword");
                        return mikResult;
                    }
                }
            }
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Stores the password only on the named collection and leaves the global site control
        /// value alone.
        /// </summary>
        public MIKResult CreateAndStoreBiosPassword(string password, string collectionName)
        {
            string base64Password = "";
            MIKResult mikResult = CreateBiosPassword(password, ref base64Password);
            if (mikResult != MIKResult.SUCCESS)
            {
                log.Error("Failed to create BIOS password", "CreateAndStoreBiosPassword");
                return mikResult;
            }
            mikResult = StoreBiosPassword(base64Password, collectionName);
            if (mikResult != MIKResult.SUCCESS)
            {
                return mikResult;
            }
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Gives back the stored Base64 form, not the plain password.
        /// </summary>
        public MIKResult RetrieveBiosPassword(ref string base64Password)
        {
            return m_MIKSCCM.RetrievePropertyInSiteControlFile("GlobalBiosPassword", ref base64Password);
        }

        public MIKResult RetrieveBiosPassword(ref string base64Password, string collectionName)
        {
            return m_MIKSCCM.RetrievePasswordFromSMSCollection(ref base64Password, collectionName);
        }

        private MIKResult InvokeHPPasswordUtility(string password, string passwordBinFile)
        {
            if (m_BCUInstallLocation.Equals(""))
            {
                log.Error("IXVEVO BIOS Configuration Utility is not found.", "InvokeHPPasswordUtility");
                return MIKResult.BCU_NOT_INSTALLED;
            }

            string sUtilityPath = Path.Combine(m_BCUInstallLocation, m_HPPasswordUtility);
            if (!File.Exists(sUtilityPath))
            {
                log.Error($"\"{m_HPPasswordUtility}\" doesn't exist at path \"{sUtilityPath}\"", "InvokeHPPasswordUtility");
                return MIKResult.UNABLE_TO_RETRIEVE_PASSWORD_UTILITY;
            }

            // /s runs the utility silently, /p passes the password and /f names the output file.
            // Both values go inside quotes, so the password is escaped for Windows argument
            // parsing.
            string sUtilityArguments = string.Format("/s /p\"{0}\" /f\"{1}\"", EscapeArgument(password), passwordBinFile);
            try
            {
                // Reset before starting the process so a flag left over from an earlier run cannot
                // end this wait at once.
                m_PasswordUtilityExited = false;
                Process passwordCreationProcess = new Process();
                passwordCreationProcess.StartInfo.CreateNoWindow = true;
                passwordCreationProcess.StartInfo.FileName = sUtilityPath;
                passwordCreationProcess.StartInfo.Arguments = sUtilityArguments;
                // Without EnableRaisingEvents the Exited event never fires, the flag stays false,
                // and every call would end in the timeout.
                passwordCreationProcess.EnableRaisingEvents = true;
                passwordCreationProcess.Exited += new EventHandler(PasswordUtilityExited);
                passwordCreationProcess.Start();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Unable to invoke the application \"{0}\"", sUtilityPath), ex, "InvokeHPPasswordUtility");
                return MIKResult.UNABLE_TO_INVOKE_PASSWORD_UTILITY;
            }

            // Wait until process to finished and exit 
            int timeout = 0;
            // Each pass adds 100 ms before checking the limit, so a hung process exits the loop on
            // the 51st check, after about 5 seconds of sleeping, with timeout at 5100.
            while (!m_PasswordUtilityExited )
            {
                timeout += 100;
                if (timeout > 5000)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            // Timeout only exceeds 5000 when the loop broke out, so an exit seen within the limit
            // falls through to SUCCESS.
            if (timeout > 5000)
            {
                log.Error("Timeout occurred while creating password", "InvokeHPPasswordUtility");
                return MIKResult.TIMEOUT_OCCURRED_WHILE_CREATING_PASSWORD;
            }
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Example: a\"b becomes a\\\"b, because the backslash before the quote is doubled and the
        /// quote is escaped. A trailing backslash in dir\ becomes dir\\, so it cannot escape the
        /// closing quote added by the format string.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Double the backslashes before quotes and at the end, then escape the quotes
            string escaped = Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        private void PasswordUtilityExited(object sender, System.EventArgs e)
        {
            m_PasswordUtilityExited = true;
        }

        /// <summary>
        /// The loop repeats ReadBytes until the buffer holds the whole file length, in case one
        /// call returns fewer bytes than requested.
        /// </summary>
        private byte[] ReadPasswordBinFile(string passwordBinFile)
        {
            using (BinaryReader br = new BinaryReader(File.Open(passwordBinFile, FileMode.Open, FileAccess.Read)))
            {
                int index = 0;
                // The cast to int is enough here because the utility's output file is small.
                int totalLength = (int)br.BaseStream.Length;
                byte[] binFileContent = new byte[totalLength];

                while (index < totalLength)
                {
                    byte[] wholeChunk = br.ReadBytes(totalLength - index);

                    Buffer.BlockCopy(wholeChunk, 0, binFileContent, index, wholeChunk.Length);
                    index += wholeChunk.Length;
                }
                return binFileContent;
            }
        }
    }
}
