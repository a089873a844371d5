/*
 * Maps a feature type to a plugin wizard UI object, mostly by loading a named assembly from the
 * application base directory at run time and constructing a named class inside it through
 * reflection. The static method picks an assembly file name and a full type name for each case,
 * plus the constructor argument types and values, then loads, constructs and casts the result. One
 * case builds its object directly instead of loading it. Unknown features and any load or
 * construction failure yield null rather than an exception.
 */
using System;
using System.Reflection;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin;
using System.IO;

namespace IXVEVO.Server.MIK.UI.Templates.PluginFactory
{
    public class PluginUIFactory
    {
        /// <summary>
        /// Built by plain concatenation with the base directory, the same way the assembly paths
        /// below are built, so no separator is inserted between the two parts.
        /// </summary>
        public static string HEPManifestPath = AppDomain.CurrentDomain.BaseDirectory + "HEPManifest.xml";

        /// <summary>
        /// Returns null for unmapped features, failed loads, missing types or constructors, and
        /// constructed objects that do not implement IPluginWizardUI. It throws only when the
        /// client security manifest check fails, because that throw sits outside the try block.
        /// </summary>
        public static IPluginWizardUI CreatePluginUI2(FeatureType featureType, MIKCore mikCore, bool isEditPolicy)

        {
            LogService.GetInstance().Info(string.Format("{0}:FeatureType = {1} Edit Policy = {2}", MethodBase.GetCurrentMethod().Name, featureType, isEditPolicy));
            string assemblyNameStr = "";
            string classNameStr = "";
            // These defaults select a public parameterless constructor called with no arguments;
            // only the client security case replaces them.
            Type[] types = Type.EmptyTypes;
            object[] parameter = new object[] { };

            switch (featureType)
            {
                case FeatureType.BIOS_CONFIG:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.BCU.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.BCU.BIOSConfigurationUI";
                    break;
                case FeatureType.CLIENT_SECURITY:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.ClientSecurityUI3";

                    // The manifest is required only when editing a policy, so creating a new
                    // client security policy proceeds even when the file is absent.
                    if (isEditPolicy && !File.Exists(HEPManifestPath))
                    {
                        throw new Exception("Unable to initialze plugin. HP Sure Run Missing Manifest File.");
                    }

                    // The type array and the argument array must match in length and order, since
                    // GetConstructor selects by the types and Invoke passes the arguments
                    // positionally.
                    types = new Type[] { typeof(MIKCore) };
                    parameter = new object[] { mikCore };
                    break;
                case FeatureType.Sureview:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureView.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureView.SureView2";
                    break;
                case FeatureType.SURECLICK:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureClick.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureClick.SureClick";
                    break;
                case FeatureType.Velocity:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.Velocity.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.Velocity.VelocityUI2";
                    break;
                case FeatureType.SURESTART:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureStart.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureStart.SureStartUI3";
                    break;
                case FeatureType.TPMFirmwareUpgrade:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.TPMFirmwareUpgrade.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.TPMFirmwareUpgrade.TPMUI2";
                    break;
                case FeatureType.DeviceGuard:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.DeviceGuard.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.DeviceGuard.DeviceGuard2";
                    break;
                case FeatureType.ConferencingKeyboardTemplate:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.ConferencingKeyboard.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.ConferencingKeyboard.ConferencingKeyboard";
                    break;
                case FeatureType.BiosPasswordConfig:
                    // Constructed directly from a referenced assembly, so no file load or
                    // reflection happens here, and isEditPolicy is passed through to the plugin.
                    return new BiosPasswordPluginUIClass(mikCore, isEditPolicy);
                case FeatureType.POWER_MANAGEMENT:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement.PowerManagementUI2";
                    break;
                case FeatureType.Audio:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.Audio.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.Audio.AudioUI2";
                    break;
                case FeatureType.HPImageAssistant:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.HPIA.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.HPIA.HPImageAssistant";
                    break;

                case FeatureType.ZZSureShield:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureShield.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.SureShield.SureShieldUI";
                    break;
                case FeatureType.ProgrammableKey:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ProgrammableKey";
                    break;
                case FeatureType.TimeOfFlight:
                    assemblyNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight.dll";
                    classNameStr = "IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight.TimeOfFlight";
                    break;
                case FeatureType.ZLightStudio:
                    assemblyNameStr = "Plugin.ZLightStudio.dll";
                    classNameStr = "Plugin.ZLightStudio.ZLightStudio";
                    break;
                // Any other feature value gets no UI, so callers must handle a null result.
                default:
                    return null;
            }

            object feature = null;
            LogService.GetInstance().Info(string.Format("{0}: Assembly Name = {1} Type Name = {2}", MethodBase.GetCurrentMethod().Name, assemblyNameStr, classNameStr));
            try
            {
                // GetType returns null for a missing type and GetConstructor returns null when no
                // constructor matches the types, so either case surfaces as a
                // NullReferenceException that the handler below catches, as does a missing file.
                feature = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + assemblyNameStr).GetType(classNameStr).GetConstructor(types).Invoke(parameter);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Info(string.Format("FeatureType = {0} Exception encountered.", featureType.ToString()));
                // Assignment happens only after Invoke returns without throwing, so feature is
                // still null on every path into this handler and the error message is always
                // logged.
                if (feature == null)
                {
                    LogService.GetInstance().Error(ex.Message);
                }
                return null;
            }
            // An object that lacks the interface becomes null through the as cast rather than
            // causing an exception.
            return feature as IPluginWizardUI;
        }
    }
}
