/*
 * Builds PowerShell discovery and remediation script text by filling embedded script templates
 * with string.Format arguments. A PSGenerator wraps a MIKPlugin, and InitializePSGenerator must
 * run before any generator method; otherwise each generator logs an error and returns null. Each
 * generator loads its template with Resource.GetEmbeddedResourceStreamData, replaces path-unsafe
 * characters in the configuration item name, and builds a PowerShell expression for a per-item log
 * folder. It then formats the template with a fixed argument layout, followed by any
 * plugin-specific strings. Values placed inside double-quoted PowerShell strings go through
 * EscapeQuotes first, and failures come back as a null result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class PSGenerator
    {
        /// <summary>
        /// Static, so all instances share it; each constructor call reassigns it from
        /// LogService.GetInstance().
        /// </summary>
        private static ILogger log;

        /// <summary>
        /// Supplies the default discovery and remediation template resource names. When it is null,
        /// every generator logs an error and returns null.
        /// </summary>
        private MIKPlugin m_MIKPlugin;
        /// <summary>
        /// Holds PowerShell source text, not a resolved path. The default is an expression joining
        /// $Env:ProgramData with a single-quoted relative path. GetClientLogFolder looks for the
        /// $Env: marker to decide how to append the item name.
        /// </summary>
        private string m_sPluginLogFolder = "$Env:ProgramData + '\\IXVEVO\\IXVEVO MIK\\Logs'";
        /// <summary>
        /// Set only by InitializePSGenerator, and every generator checks it before doing any work.
        /// </summary>
        private bool bIsInstanceInitialized = false;

        /// <summary>
        /// Only stores the plugin and resets the ready flag; the registry is not read until
        /// InitializePSGenerator runs.
        /// </summary>
        public PSGenerator(MIKPlugin mikPlugin)
        {
            log = LogService.GetInstance();
            m_MIKPlugin = mikPlugin;
            bIsInstanceInitialized = false;
        }

        /// <summary>
        /// Overrides the log folder setting from an HKLM registry value when one exists, then marks
        /// the instance ready. It always returns 0. A repeat call rereads the registry and keeps
        /// the previous folder when the value is absent.
        /// </summary>
        public int InitializePSGenerator()
        {
            log.Info("Initializing the PSGenerator Object");
            
            string sPluginLogFolder = WinRegistry.Read(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\IXVEVO\\MIK\\Paths", "ClientPluginLogPath");
            // When the value is absent, the default $Env: expression stays. A registry value such
            // as C:\Logs has no $Env: marker, so GetClientLogFolder will quote it as a literal
            // path instead.
            if (null != sPluginLogFolder)
            {
                // The @ is the verbatim-identifier prefix and does not change the value stored.
                m_sPluginLogFolder = @sPluginLogFolder;
            }
            log.Info(string.Format("Plugin Log Folder = {0}", m_sPluginLogFolder));

            bIsInstanceInitialized = true;
            return 0;
        }


        /// <summary>
        /// Generates the Supplementary Discovery PowerShell Script Content for a particular task
        /// </summary>
        /// <param name="featureType" type="Types.FeatureType">FeatureType indicating feature request</param>
        /// <param name="configurationItemName" type="string">Configuration item name</param>
        /// <param name="payload" type="string">XML payload to be assigned to Settings Input Payload</param>
        /// <param name="isManaged" type="bool">Indicates if feature assignment is an Assignment or Removal</param>
        /// <returns type="string">Returns the content of the PowerShell script</returns>
        public string GeneratePSDiscoveryContent(FeatureType featureType, string configurationItemName, string payload, bool isManaged)
        {
            log.Info("Creating the Discovery PowerShell Script for feature \"" + featureType.ToString() + "\" & application name \"" + configurationItemName + "\"");

            // Stops before the template is read when the instance was never initialized or the
            // plugin is null.
            if (!VerifyInitialization())
            {
                return null;
            }

            string sTemplateResourceName = m_MIKPlugin.sTemplateResourceNameDiscoveryScript;
            string sDiscoveryPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                // Only a missing template is rejected here. An empty template formats to an empty
                // script, unlike the remediation overload, which rejects empty text too.
                if (null == sResourceData)
                {
                    log.Error("Unable to retrieve embedded resource discovery script \"" + sTemplateResourceName + "\"");
                    return null;
                }
                // The name is sanitized before the folder is built, so the folder and slot {1} use
                // the same text; for example, App:1/x becomes App-1-x.
                configurationItemName = ConfirmToFolderNameConventions(configurationItemName);
                string sLogFolder = GetClientLogFolder(configurationItemName);
                // Slots are {0} log folder expression, {1} sanitized name, {2} escaped payload (or
                // empty when isManaged is false), and {3} "1" or "0". Literal braces in the
                // PowerShell template must be doubled, and a placeholder above {3} makes
                // string.Format throw FormatException, which ends in the catch.
                sDiscoveryPSContent = string.Format(sResourceData, sLogFolder, configurationItemName , isManaged ? EscapeQuotes(payload) : "", isManaged ? "1" : "0");
            }
            catch (Exception ex)
            {
                // The exception is logged and sDiscoveryPSContent stays null, so the caller
                // receives null.
                log.Error("Error while generating discovery script \"" + ex.Message + "\"");
            }

            return sDiscoveryPSContent;
        }

        /// <summary>
        /// Remediation counterpart of the four-slot discovery overload, with the same slot layout.
        /// It loads the template through GetResourceData and rejects an empty template as well as a
        /// missing one.
        /// </summary>
        public string GeneratePSRemediationContent(FeatureType featureType, string configurationItemName, string payload, bool isManaged)
        {
            log.Info("Creating the Remediation PowerShell Script for feature \"" + featureType.ToString() + "\" & application name \"" + configurationItemName + "\"");
                 
            if (!VerifyInitialization())
            {
                return null;
            }
            
            string sTemplateResourceName = m_MIKPlugin.sTemplateResourceNameRemediationScript;
            string sRemediationPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = GetResourceData(sTemplateResourceName);
                // A null template was already logged by GetResourceData; an empty one is rejected
                // here without a log entry.
                if (string.IsNullOrEmpty(sResourceData))
                {
                    return null;
                }
                configurationItemName = ConfirmToFolderNameConventions(configurationItemName);
                string sLogFolder = GetClientLogFolder(configurationItemName);
                // Same four slots as the discovery overload: folder, name, escaped payload or
                // empty, and the 1/0 flag.
                sRemediationPSContent = string.Format(sResourceData, sLogFolder, configurationItemName , isManaged ? EscapeQuotes(payload) : "", isManaged ? "1" : "0");
            }
            catch (Exception ex)
            {
                // Logs the message and falls through with sRemediationPSContent still null.
                log.Error("Error while generating remediation script \"" + ex.Message + "\"");
            }

            return sRemediationPSContent;
        }

        /// <summary>
        /// Escapes text for a double-quoted PowerShell string using PowerShell's backtick escape.
        /// Backticks are doubled first so the backticks added before quotes and dollars are not
        /// doubled again; the input a"$b`c becomes a`"`$b``c. Values whose runtime type name is not
        /// String, including null, are returned unchanged.
        /// </summary>
        public static dynamic EscapeQuotes(dynamic obj)
        {
            if (obj != null && (obj.GetType().Name.ToLower().Equals("string")))
            {
                obj = obj.Replace("`", "``").Replace("\"", "`\"").Replace("$", "`$");
            }
            return obj;
        }
        /// <summary>
        /// Called with a template resource name; it logs and returns null when the embedded
        /// resource cannot be read.
        /// </summary>
        private string GetResourceData(string configurationItemName)
        {
            string sResourceData = Resource.GetEmbeddedResourceStreamData(configurationItemName);
            if (null == sResourceData)
            {
                log.Error("Unable to retrieve embedded resource discovery script \"" + configurationItemName + "\"");
                return null;
            }

            return sResourceData;
        }
        
        /// <summary>
        /// Precondition check used by the two four-slot generators. The remaining generators repeat
        /// the same two checks inline with the same log messages.
        /// </summary>
        private bool VerifyInitialization()
        {
            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return false;
            }

            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Generates the Supplementary Discovery PowerShell Script Content for a particular task
        /// </summary>
        /// <returns type="string">Returns the content of the PowerShell script</returns>
        public string GeneratePSDiscoveryContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, dynamic sPropertyValue, string sXMLPayload, params string[] pluginSpecificData)
        {
            log.Info(string.Format("Creating the Discovery PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            // Same two preconditions as VerifyInitialization, checked inline; both return null
            // after logging.
            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            string sTemplateResourceName = null;

            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }

            sTemplateResourceName = m_MIKPlugin.sTemplateResourceNameDiscoveryScript;

            string sDiscoveryPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource discovery script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // Fixed slots {0} to {6} are folder, name, provider namespace, provider class,
                // property name, escaped property value, and the XML payload, which is inserted
                // without escaping. A null providerInfo throws here and the catch returns null.
                object[] argsPSDiscovery = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue),
                    sXMLPayload
                };

                // Marks where plugin-specific strings start: with 7 fixed slots and two plugin
                // strings, those land at {7} and {8}.
                int iArgsCount = argsPSDiscovery.Length;

                // The params array is empty when the caller passes nothing. An explicit null would
                // throw here and end in the catch.
                if (pluginSpecificData.Length > 0)
                {
                    // Array.Resize allocates a larger array and copies the fixed slots into it;
                    // the loop below fills the new tail in order.
                    Array.Resize(ref argsPSDiscovery, argsPSDiscovery.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSDiscovery[iArgsCount + i] = pluginSpecificData[i];
                    }
                }
                // Extra arguments the template does not reference are ignored, but a placeholder
                // past the end of the array throws FormatException.
                sDiscoveryPSContent = string.Format(sResourceData, argsPSDiscovery);
            }
            catch (Exception)
            {
                // Unlike the four-slot overload, this catch returns null without logging the
                // exception.
                return null;
            }

            return sDiscoveryPSContent;
        }

        /// <summary>
        /// Generates the Supplementary Discovery PowerShell Script Content for a particular task
        /// </summary>
        /// <returns type="string">Returns the content of the PowerShell script</returns>
        //to be used by MM Features only
        public string GeneratePSDiscoveryContentSansPayload(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, dynamic sPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {
            log.Info(string.Format("Creating the Discovery PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }


            // The plugin is checked although the template name comes from the caller rather than
            // from the plugin.
            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }

            string sDiscoveryPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource discovery script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // Six fixed slots, {0} to {5}: the layout above without the XML payload.
                // Plugin-specific strings therefore start at {6}.
                object[] argsPSDiscovery = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue)
                };

                int iArgsCount = argsPSDiscovery.Length;

                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref argsPSDiscovery, argsPSDiscovery.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSDiscovery[iArgsCount + i] = pluginSpecificData[i];
                    }
                }
                sDiscoveryPSContent = string.Format(sResourceData, argsPSDiscovery);
            }
            catch (Exception)
            {
                // Any failure, including a null providerInfo or a format error, returns null
                // without logging.
                return null;
            }

            return sDiscoveryPSContent;
        }


        /// <summary>
        /// Generates the Supplementary Remediation PowerShell Script Content for a particular task
        /// </summary>
        /// <returns type="string">Returns the content of the PowerShell script</returns>
        public string GenerateBEAMPSRemediationContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sXMLDiscoveryPayload, string sXMLRemediationPayload, string sXMLRemediationBEAMPayload, 
                                                        string sPropertyName, dynamic sPropertyValue, params string[] pluginSpecificData)
        {
            log.Info(string.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            string sTemplateResourceName = null;

            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }

            // Uses the plugin's remediation template, so it shares a template with
            // GeneratePSRemediationContent.
            sTemplateResourceName = m_MIKPlugin.sTemplateResourceNameRemediationScript;

            string sRemediationPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // Nine fixed slots, {0} to {8}: folder, name, provider namespace, class and
                // method, discovery XML, remediation XML, property name, and escaped property
                // value. The XML arguments are not escaped.
                object[] argsPSRemediation = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sXMLDiscoveryPayload,
                    sXMLRemediationPayload,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue)
                };

                int iArgsCount = argsPSRemediation.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref argsPSRemediation, argsPSRemediation.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSRemediation[iArgsCount + i] = pluginSpecificData[i];
                    }
                }

                // One more slot is added after the plugin-specific strings, so the BEAM payload's
                // index moves with their count: {9} with none, {11} with two.
                Array.Resize(ref argsPSRemediation, argsPSRemediation.Length + 1);
                //This parameter has to be last, otherwise peripherals won't work
                argsPSRemediation[argsPSRemediation.Length - 1] = sXMLRemediationBEAMPayload;

                sRemediationPSContent = string.Format(sResourceData, argsPSRemediation);
            }
            catch (Exception ex)
            {
                // Logs through a fresh LogService.GetInstance() call instead of the static field,
                // then returns null.
                LogService.GetInstance().Error(ex.Message);
                return null;
            }

            return sRemediationPSContent;
        }


        /// <summary>
        /// Fills the plugin's remediation template with the same nine fixed slots as
        /// GenerateBEAMPSRemediationContent, followed by any plugin-specific strings. Nothing is
        /// appended after them.
        /// </summary>
        public string GeneratePSRemediationContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sXMLDiscoveryPayload, string sXMLRemediationPayload, 
                                                        string sPropertyName, dynamic sPropertyValue, params string[] pluginSpecificData)
        {
            log.Info(string.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));


            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }


            string sTemplateResourceName = null;


            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }


            sTemplateResourceName = m_MIKPlugin.sTemplateResourceNameRemediationScript;


            string sRemediationPSContent = null;


            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // Same layout as the BEAM generator; plugin-specific strings start at {9} and are
                // the last arguments.
                object[] argsPSRemediation = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sXMLDiscoveryPayload,
                    sXMLRemediationPayload,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue)
                };

                int iArgsCount = argsPSRemediation.Length;

                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref argsPSRemediation, argsPSRemediation.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSRemediation[iArgsCount + i] = pluginSpecificData[i];
                    }
                }

                sRemediationPSContent = string.Format(sResourceData, argsPSRemediation);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }

            return sRemediationPSContent;
        }

        //to be used by MMGen4+ Features only
        public string GeneratePSRemediationContentSansPayload(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, dynamic sPropertyValue, string sDiscoveryPropertyName, string sDiscoveryPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {
            // The template name comes from the caller; the plugin is only checked for null.
            log.Info(string.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }

            string sRemediationPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // Slots {0} to {6} are folder, name, namespace, class, method, property name and
                // escaped value, then the discovery property name at {7} and its escaped value at
                // {8}. No XML payloads are passed, and plugin-specific strings start at {9}.
                object[] argsPSRemediation = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue),
                    sDiscoveryPropertyName,
                    EscapeQuotes(sDiscoveryPropertyValue)
                };

                int iArgsCount = argsPSRemediation.Length;

                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref argsPSRemediation, argsPSRemediation.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSRemediation[iArgsCount + i] = pluginSpecificData[i];
                    }
                }

                sRemediationPSContent = string.Format(sResourceData, argsPSRemediation);
            }
            catch (Exception ex)
            {
                // Logs the exception message and returns null, as the other provider-based
                // remediation generators do.
                LogService.GetInstance().Error(ex.Message);
                return null;
            }

            return sRemediationPSContent;
        }

        //to be used by MM Gen4+ Features only
        public string GeneratePSRemediationContentOnlyPut(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, dynamic sPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {
            // Takes its template name from the caller and passes only one property name and value
            // to it.
            log.Info(string.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }

            string sRemediationPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // Seven fixed slots end with the property name at {5} and its escaped value at
                // {6}, so plugin-specific strings start at {7}.
                object[] argsPSRemediation = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue)
                };

                int iArgsCount = argsPSRemediation.Length;

                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref argsPSRemediation, argsPSRemediation.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSRemediation[iArgsCount + i] = pluginSpecificData[i];
                    }
                }

                sRemediationPSContent = string.Format(sResourceData, argsPSRemediation);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }

            return sRemediationPSContent;
        }

        //to be used by report files feature only
        public string GeneratePSRemediationContentForFilesList(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, dynamic sPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {
            // Builds a remediation script that handles a list of file paths, generating numbered
            // PowerShell lines for each path. The template name comes from the caller.
            log.Info(string.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }

            string sRemediationPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // The dynamic value must hold a List<string>. Any other runtime type throws at
                // this cast and the catch returns null; a null value casts to null.
                List<string> listFiles = (List<string>)sPropertyValue;

                // A null or empty list skips the template entirely and returns a stub script that
                // writes 0 and exits with code 0.
                if (listFiles == null)
                    return "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                if (listFiles.Count == 0)
                {
                    return "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }

                // Three fragments are built in step, one entry per file and numbered from 1:
                // variable assignments with log lines, Base64 encodings, and put_value XML
                // elements.
                var sbPaths = new StringBuilder();
                StringBuilder sbEncodedPaths = new StringBuilder();
                StringBuilder sbPut = new StringBuilder();

                int iCounter = 1;

                sbPaths.Append("echo \" ====================== Paths list ====================== \" | Out-File $logFile -Append");
                sbPaths.AppendLine();

                // The encoded and put fragments each begin with a lone carriage return, while the
                // paths fragment begins with a header echo line.
                sbEncodedPaths.Append("\r");
                sbPut.Append("\r");

                foreach (string fileName in listFiles)
                {
                    string sFileName = fileName;

                    // Only one trailing backslash is removed, so C:\Temp\ becomes C:\Temp. An
                    // empty entry makes Last() throw and a null entry also throws; either ends in
                    // the catch with a null result.
                    if (sFileName.Last() == '\\')
                    {
                        sFileName = sFileName.Remove(sFileName.Length - 1);
                    }

                    // Escaping keeps a dollar sign or quote in a path from expanding or closing
                    // the double-quoted string it is placed in.
                    string sEscapedFileName = (string)EscapeQuotes(sFileName);

                    // For a first file C:\Temp this emits $filePath1 = "C:\Temp", then an echo of
                    // that variable to $logFile. $logFile is not defined in the fragment, so the
                    // template must define it.
                    sbPaths.Append(string.Format("$filePath{0} = \"{1}\"", iCounter, sEscapedFileName));
                    sbPaths.AppendLine();
                    sbPaths.Append(string.Format("echo \"Path = $filePath{0}\" | Out-File $logFile -Append", iCounter, sEscapedFileName));
                    // At script run time this turns the path into UTF-16 little-endian bytes and
                    // then Base64, storing the result in the matching numbered $encodedPath
                    // variable.
                    sbEncodedPaths.Append(string.Format("$encodedPath{0} = [Convert]::ToBase64String([Text.Encoding]::Unicode.GetBytes($filePath{0}))", iCounter));
                    // The property name is placed unescaped inside a single-quoted XML attribute.
                    // The element body references the numbered encoded variable with the same
                    // counter.
                    sbPut.Append(string.Format("<si:put_value name='{1}' interpretAs='string'>$encodedPath{0}</si:put_value>", iCounter, sPropertyName));

                    sbPaths.Append("\r\n");
                    sbEncodedPaths.Append("\r\n");
                    sbPut.Append("\r\n");

                    //increase counter
                    iCounter++;
                }

                // Slots {0} to {5} match GeneratePSRemediationContentOnlyPut, followed by the
                // paths fragment at {6}, the encoded fragment at {7} and the put fragment at {8}.
                // Plugin-specific strings start at {9}.
                object[] argsPSRemediation = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sPropertyName,
                    sbPaths.ToString(),
                    sbEncodedPaths.ToString(),
                    sbPut.ToString()
                };

                int iArgsCount = argsPSRemediation.Length;

                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref argsPSRemediation, argsPSRemediation.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSRemediation[iArgsCount + i] = pluginSpecificData[i];
                    }
                }

                sRemediationPSContent = string.Format(sResourceData, argsPSRemediation);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }

            return sRemediationPSContent;
        }


        //to be used by MM Gen4+ Features only
        public string GenerateScheduleImageDownloadRemediationContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, dynamic sPropertyValue, dynamic scheduleTime, dynamic scheduleDays, string sTemplateResourceNameRemediationScript, params string[] pluginSpecificData)
        {
            log.Info(string.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", 
                featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            string sTemplateResourceName = null;

            if (null == m_MIKPlugin)
            {
                log.Error("Policy undefined in MIK SDK");
                return null;
            }

            // The template name comes from the caller's argument, not from the plugin.
            sTemplateResourceName = sTemplateResourceNameRemediationScript;

            string sRemediationPSContent = null;

            try
            {
                //Read the Powershell Script template from the embedded resource
                string sResourceData = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);
                if (null == sResourceData)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                string sLogFolder = GetClientLogFolder(sConfigurationItemName);

                // Seven fixed slots with no provider method name: folder, name, namespace, class
                // at {3}, then escaped property value {4}, schedule time {5} and schedule days
                // {6}. Non-string values pass through EscapeQuotes unchanged and are formatted by
                // string.Format.
                object[] argsPSRemediation = {
                    sLogFolder,
                    sConfigurationItemName,
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    EscapeQuotes(sPropertyValue),
                    EscapeQuotes(scheduleTime),
                    EscapeQuotes(scheduleDays)
                };

                int iArgsCount = argsPSRemediation.Length;

                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref argsPSRemediation, argsPSRemediation.Length + pluginSpecificData.Length);
                    for (int i = 0; i < pluginSpecificData.Length; i++)
                    {
                        argsPSRemediation[iArgsCount + i] = pluginSpecificData[i];
                    }
                }

                sRemediationPSContent = string.Format(sResourceData, argsPSRemediation);
            }
            catch (Exception ex)
            {
                // Any failure, including a null providerInfo or a placeholder past {6} with no
                // plugin strings, is logged and returns null.
                LogService.GetInstance().Error(ex.Message);
                return null;
            }

            return sRemediationPSContent;
        }


        /// <summary>
        /// Replaces each backslash, pipe, asterisk, slash, colon, question mark, double quote,
        /// less-than and greater-than character with a hyphen. The pipes inside the character class
        /// are literal, so a pipe in the name is replaced too, and A|B:C becomes A-B-C. A null name
        /// makes Regex.Replace throw ArgumentNullException, which the callers' catch turns into
        /// null.
        /// </summary>
        private string ConfirmToFolderNameConventions(string sLogFolder)
        {
            return System.Text.RegularExpressions.Regex.Replace(sLogFolder, @"[\\|*|/|:|?|""|<|>|]", "-");
        }

        /// <summary>
        /// Returns PowerShell source for a folder path, not the path itself. With the default
        /// setting and item App, it yields $Env:ProgramData + '\IXVEVO\IXVEVO MIK\Logs' + '\App'.
        /// With a registry value of C:\Logs, it yields 'C:\Logs\App'.
        /// </summary>
        private string GetClientLogFolder(string sConfigurationItemName)
        {
            string sLogFolder;

            // The $Env: marker decides the form: an expression is extended by string
            // concatenation, while a literal path is wrapped in single quotes as a whole.
            if (m_sPluginLogFolder.Contains("$Env:"))
            {
                sLogFolder = m_sPluginLogFolder + " + '\\" + sConfigurationItemName + "'";
            }
            else
            {
                sLogFolder = "'" + m_sPluginLogFolder + "\\" + sConfigurationItemName + "'";
            }

            return sLogFolder;
        }
    }
}
