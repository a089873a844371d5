/*
 * Holds the settings this plug-in edits and the state passed to it at startup.
 * ClientSecuritySuiteData stores sign-in, fingerprint, PIN and certificate settings as strings,
 * plus two CredentialBox policies. It turns bitmask strings, separated by spaces or commas, into
 * credential pairs through one shared parser. Its factor tables must be built in order:
 * InitializeIAData fills the name maps, and InitializeIAFactorDeclarationAndDefinition then walks
 * them to build per-factor definitions. DAMData holds an admin value and a user value for each
 * device class. Both settings classes compare themselves field by field in their own Equals
 * overloads.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.AdminConsole.AdminUI.WinFormsPlugins;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionProcessor;
using IXVEVO.Server.MIK.SDKCore;


namespace IXVEVO.Server.MIK.UI
{
    /// <summary>
    /// Every numeric or flag setting is kept as a string, and nothing in this class parses or
    /// range-checks the values, so validation belongs to the callers.
    /// </summary>
    public class ClientSecuritySuiteData
    {
        /// <summary>
        /// The auth* strings hold one sign-in setting per method as text. The constructor empties
        /// them and Equals compares them.
        /// </summary>
        public String authWindowsLogin;
        public String authPowerOnAuthentication;
        public String authOneStepLogon;
        public string authPasswordManager;
        public String authSpareKey;
        public String forceFingerPrintBeEnrolled;
        /// <summary>
        /// The minimum and maximum fingerprint counts are independent strings, and this class
        /// stores them without comparing one to the other.
        /// </summary>
        public String minimumNumberOfFingerPrints;
        public String maximumNumberOfFingerPrints;
        public String fingerPrintsRecognitionAccuracy;
        public String lockPCWhenSmartCardRemoved;
        // owner PIN policy
        public String minAllowedPINLength;
        /// <summary>
        /// Paired with minAllowedPINLength; both start as empty strings and both take part in
        /// Equals.
        /// </summary>
        public String maxAllowedPINLength;
        // IA provision
        public String iaCertificateLocation;
        public String iaCertificatePasswordFlag;
        public String iaCertificatePassword;
        /// <summary>
        /// Maps each UI factor name to its factor definition name and is filled only by
        /// InitializeIAData. NoCredential maps to an empty string, which the definition builder
        /// skips.
        /// </summary>
        private Dictionary<string, string> uiFactorMapping;
        /// <summary>
        /// Maps the logon and session action names to fixed dotted identifier strings; set in
        /// InitializeIAData.
        /// </summary>
        private Dictionary<string, string> actionDefinitionMapping;
        /// <summary>
        /// Links each factor definition name to its declaration name. NoCredential has no entry
        /// because its definition name is empty.
        /// </summary>
        private Dictionary<string, string> factorDefinitionAndDeclarationMapping;
        /// <summary>
        /// Built by InitializeIAFactorDeclarationAndDefinition and keyed by the definition names
        /// taken from uiFactorMapping's values.
        /// </summary>
        private Dictionary<string, IAFactorDefinition> factorNameDefinitionMapping;
        /// <summary>
        /// Not set by the constructor, so it starts null; Equals calls Equals on it, so it must be
        /// assigned first.
        /// </summary>
        public String useLogonPolicyFlag;
        // IA provision
        public CredentialBox logonPolicy;
        public CredentialBox sessionPolicy;

        /// <summary>
        /// Compares two lists of string pairs in order: the lengths must match and, at each index,
        /// both items must be equal by ordinal, case-sensitive comparison. Lists holding the same
        /// pairs in a different order compare unequal.
        /// </summary>
        private bool CompareTupleList(List<Tuple<String, String>> x, List<Tuple<String, String>> y)
        {
            // Returning early on a length mismatch keeps the index loop from reading past the end
            // of the shorter list.
            if (x.Count != y.Count)
                return false;
            int count = x.Count;
            for (int i = 0; i < count; ++i)
            {
                Tuple<String, String> tupleX = x[i];
                Tuple<String, String> tupleY = y[i];
                // Stops at the first differing pair. The items of x are dereferenced, so a null
                // there throws NullReferenceException, while a null item only in y just gives
                // false.
                if (!tupleX.Item1.Equals(tupleY.Item1) ||
                    !tupleX.Item2.Equals(tupleY.Item2))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// An overload, not an override of object.Equals, so == and the collection classes do not
        /// use it. It compares the strings with ordinal Equals and the two policies through
        /// CredentialBox's Equals, and the first mismatch short-circuits to false. The
        /// iaCertificate fields and the mapping dictionaries are not compared. A null other, or a
        /// null field on this object, throws NullReferenceException.
        /// </summary>
        public bool Equals(ClientSecuritySuiteData other)
        {
            if (this.authWindowsLogin.Equals(other.authWindowsLogin) &&
                this.authPowerOnAuthentication.Equals(other.authPowerOnAuthentication) &&
                this.authOneStepLogon.Equals(other.authOneStepLogon) &&
                this.authPasswordManager.Equals(other.authPasswordManager) &&
                this.authSpareKey.Equals(other.authSpareKey) &&
                this.forceFingerPrintBeEnrolled.Equals(other.forceFingerPrintBeEnrolled) &&
                this.minimumNumberOfFingerPrints.Equals(other.minimumNumberOfFingerPrints) &&
                this.maximumNumberOfFingerPrints.Equals(other.maximumNumberOfFingerPrints) &&
                this.fingerPrintsRecognitionAccuracy.Equals(other.fingerPrintsRecognitionAccuracy) &&
                this.lockPCWhenSmartCardRemoved.Equals(other.lockPCWhenSmartCardRemoved) &&
                this.minAllowedPINLength.Equals(other.minAllowedPINLength) &&
                this.maxAllowedPINLength.Equals(other.maxAllowedPINLength) &&
                this.logonPolicy.Equals(other.logonPolicy) &&
                this.sessionPolicy.Equals(other.sessionPolicy) &&
                this.useLogonPolicyFlag.Equals(other.useLogonPolicyFlag))
            {
                return true;
            }

            return false;
        }

        // Constructor
        public ClientSecuritySuiteData()
        {
            // Every compared string except useLogonPolicyFlag starts empty rather than null, so
            // those fields can be dereferenced in Equals without a null check.
            authWindowsLogin = string.Empty;
            authPowerOnAuthentication = string.Empty;
            authOneStepLogon = string.Empty;
            authPasswordManager = string.Empty;
            authSpareKey = string.Empty;
            forceFingerPrintBeEnrolled = string.Empty;
            minimumNumberOfFingerPrints = string.Empty;
            maximumNumberOfFingerPrints = string.Empty;
            fingerPrintsRecognitionAccuracy = string.Empty;
            lockPCWhenSmartCardRemoved = string.Empty;
            minAllowedPINLength = string.Empty;
            maxAllowedPINLength = string.Empty;
            // Both policies start as empty CredentialBox objects, so Equals can dereference them.
            logonPolicy = new CredentialBox();
            sessionPolicy = new CredentialBox();
            InitializeIAData();
        }

        //Initialize IA provision Data
        private void InitializeIAData()
        {

            // Must run before InitializeIAFactorDeclarationAndDefinition, which reads
            // uiFactorMapping.Values and throws NullReferenceException while the map is null. Each
            // call replaces all three maps with new instances.
            uiFactorMapping = new Dictionary<string, string>
            {
                {UIFactorName.Password, FactorDefinitionName.Password},
                {UIFactorName.FingerPrint, FactorDefinitionName.FingerPrint},
                {UIFactorName.SmartCard, FactorDefinitionName.SmartCard},
                {UIFactorName.SpareKey, FactorDefinitionName.SpareKey},
                {UIFactorName.ContactlessCard, FactorDefinitionName.ContactlessCard},
                {UIFactorName.PIN, FactorDefinitionName.PIN},
                {UIFactorName.ProximityCard, FactorDefinitionName.ProximityCard},
                {UIFactorName.Bluetooth, FactorDefinitionName.Bluetooth},
                {UIFactorName.VirtualSmartCard, FactorDefinitionName.VirtualSmartCard},
                {UIFactorName.NoCredential, ""}
            };



            // Holds only the logon and session policy actions, each tied to a fixed identifier
            // string that is kept verbatim.
            actionDefinitionMapping = new Dictionary<string, string>
            {
                {ActionDefinitionName.LogonPolicy, "2.57.1.37.58.67.99"},
                {ActionDefinitionName.SessionPolicy, "2.57.1.37.56.65.88"}
            };
            // Covers the same nine factors as uiFactorMapping minus NoCredential, whose empty
            // definition name has no declaration.
            factorDefinitionAndDeclarationMapping = new Dictionary<string, string>
            {
                {FactorDefinitionName.Password, FactorDeclarationName.Password},
                {FactorDefinitionName.FingerPrint, FactorDeclarationName.FingerPrint},
                {FactorDefinitionName.SmartCard, FactorDeclarationName.SmartCard},
                {FactorDefinitionName.SpareKey, FactorDeclarationName.SpareKey},
                {FactorDefinitionName.ContactlessCard, FactorDeclarationName.ContactlessCard},
                {FactorDefinitionName.PIN, FactorDeclarationName.PIN},
                {FactorDefinitionName.ProximityCard, FactorDeclarationName.ProximityCard},
                {FactorDefinitionName.Bluetooth, FactorDeclarationName.Bluetooth},
                {FactorDefinitionName.VirtualSmartCard, FactorDeclarationName.VirtualSmartCard}

            };
        }

        /// <summary>
        /// Rebuilds factorNameDefinitionMapping with one definition for each non-empty value of
        /// uiFactorMapping. The DP_ literals build open definitions, and SecureFP gets an internal
        /// one. PtdFactor and SecureBT get secure definitions with their own parameter sets. Any
        /// other non-empty value falls to the open default, and the empty NoCredential value is
        /// skipped. If two UI names map to the same value, Dictionary.Add throws ArgumentException.
        /// </summary>
        public void InitializeIAFactorDeclarationAndDefinition()
        {
            // A new dictionary on each call, so a repeated call does not collide with keys added
            // by an earlier run.
            factorNameDefinitionMapping = new Dictionary<string, IAFactorDefinition>();
            // Iterates the values rather than the keys, so the resulting dictionary is keyed by
            // factor definition names, not UI names.
            foreach (var value in uiFactorMapping.Values)
            {
                // Matching is ordinal and case-sensitive. These open branches build exactly the
                // same definition as the final default branch, so a value that misses them, even
                // only by case, still ends up with identical arguments.
                if (value.Equals("DP_Password"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_Fingerprint"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_SmartCard"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_SpareKey"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_ContactlessCard"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_PIN"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_ProximityCard"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_Bluetooth"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_VirtualCard"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("DP_RSA"))
                {
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                 IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("SecureFP"))
                {
                    // Unlike the open factors, SecureFP passes true as the fourth argument and
                    // uses the INTERNAL security type, with no parameters.
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, true,
                                                 IAFactorSecurityType.INTERNAL, null);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("PtdFactor"))
                {
                    // PtdFactor carries its own parameter dictionary, keyed by the same name
                    // passed to each IAParameterDefinition; Add throws if a name repeats.
                    var parameterDefinitions = new Dictionary<String, IAParameterDefinition>();
                    // Each numeric parameter gets three string values after its type, kept as
                    // text; IAParameterDefinition decides what they mean.
                    parameterDefinitions.Add("pinMinLength",
                                             new IAParameterDefinition("pinMinLength", true,
                                                                       IAParameterType.NUMERIC, "5", "4", "10"));
                    parameterDefinitions.Add("pinMinUnique",
                                             new IAParameterDefinition("pinMinUnique", true,
                                                                       IAParameterType.NUMERIC, "3", "1", "10"));
                    parameterDefinitions.Add("pinCacheTimeout",
                                             new IAParameterDefinition("pinCacheTimeout", true,
                                                                       IAParameterType.NUMERIC, "0", "0", "35791394"));
                    // The text parameter's value is a fixed 32-character string, and both
                    // following arguments are 32.
                    parameterDefinitions.Add("appletId",
                                             new IAParameterDefinition("appletId", true,
                                                                       IAParameterType.TEXT,
                                                                       "6b68cce256ec4b18984ed8d39b78758f",
                                                                       "32", "32"));
                    // Uses the SECURE type and hands the parameter dictionary to the definition,
                    // unlike the open factors, which pass null.
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, true,
                                                 IAFactorSecurityType.SECURE, parameterDefinitions);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (value.Equals("SecureBT"))
                {
                    // SecureBT builds a separate dictionary of seven numeric entries and one text
                    // entry. Its names differ in casing from PtdFactor's, for example AppletId
                    // against appletId, so lookups must match each factor's own spelling.
                    var parameterDefinitions = new Dictionary<String, IAParameterDefinition>();
                    parameterDefinitions.Add("EnrollmentValidity",
                                             new IAParameterDefinition("EnrollmentValidity", true,
                                                                       IAParameterType.NUMERIC, "90", "0", "100"));
                    parameterDefinitions.Add("TryCount",
                                             new IAParameterDefinition("TryCount", true,
                                                                       IAParameterType.NUMERIC, "3", "0", "100"));
                    parameterDefinitions.Add("TryPeriod",
                                             new IAParameterDefinition("TryPeriod", true,
                                                                       IAParameterType.NUMERIC, "80", "0", "100"));
                    parameterDefinitions.Add("RetryWait",
                                             new IAParameterDefinition("RetryWait", true,
                                                                       IAParameterType.NUMERIC, "75", "0", "100"));
                    parameterDefinitions.Add("ReEnrollPeriod",
                                             new IAParameterDefinition("ReEnrollPeriod", true,
                                                                       IAParameterType.NUMERIC, "50", "0", "100"));
                    parameterDefinitions.Add("ValidForPeriod",
                                             new IAParameterDefinition("ValidForPeriod", true,
                                                                       IAParameterType.NUMERIC, "50", "0", "100"));
                    parameterDefinitions.Add("ReEnrollCount",
                                             new IAParameterDefinition("ReEnrollCount", true,
                                                                       IAParameterType.NUMERIC, "1", "0", "100"));
                    // Another fixed 32-character text value, also given 32 and 32 as its last two
                    // arguments.
                    parameterDefinitions.Add("AppletId",
                                             new IAParameterDefinition("AppletId", true,
                                                                       IAParameterType.TEXT,
                                                                       "12C8B88B83464B07B4556D601E0E040B",
                                                                       "32", "32"));
                    IAFactorDefinition factordefinition
                        = new IAFactorDefinition(value, IAUISettingType.Yes, true, true,
                                                 IAFactorSecurityType.SECURE, parameterDefinitions);
                    factorNameDefinitionMapping.Add(value, factordefinition);
                }
                else if (!value.Equals(""))
                {
                    // Fallback for any non-empty value not named above: the same open definition
                    // as the plain factors, so every unlisted factor still gets an entry.
                    IAFactorDefinition fd = new IAFactorDefinition(value, IAUISettingType.Yes, true, false,
                                                                   IAFactorSecurityType.OPEN, null);
                    factorNameDefinitionMapping.Add(value, fd);
                }
            }
        }

        /// <summary>
        /// Parses a policy string into a CredentialBox of credential pairs. The string holds
        /// unsigned integers separated by spaces or commas, and each integer is a bitmask whose
        /// known bits name up to two factors. Example: "3,128 6" gives Password+FingerPrint, then
        /// PIN+NoCredential, then FingerPrint+SmartCard.
        /// </summary>
        private CredentialBox updateAuthPolicyList(String policyStr)
        {
            //IA 2BOX
            var authBitmaps = new List<KeyValuePair<UInt32, String>>();
            var credList = new CredentialBox();

            // Bit values mapped to UI factor names. Bits 16, 64, 1024 and everything above 4096
            // have no entry, so those bits are silently ignored.
            authBitmaps.Add(new KeyValuePair<UInt32, String>(1, UIFactorName.Password));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(2, UIFactorName.FingerPrint));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(4, UIFactorName.SmartCard));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(8, UIFactorName.SpareKey));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(32, UIFactorName.ContactlessCard));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(128, UIFactorName.PIN));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(256, UIFactorName.ProximityCard));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(512, UIFactorName.Bluetooth));
            authBitmaps.Add(new KeyValuePair<UInt32, String>(4096, UIFactorName.VirtualSmartCard));
            // UI unsupported factor
            authBitmaps.Add(new KeyValuePair<UInt32, String>(2048, UIFactorName.RSASecureID));


            // IA 2BOX
            var credStrs = policyStr.Split(' ', ',');

            // Split keeps empty entries, so a trailing separator or "3, 4" yields an empty string,
            // which UInt32.Parse rejects with FormatException. A null policyStr throws before the
            // loop is reached.
            foreach (var credStr in credStrs)
            {
                // Throws FormatException on non-digit text and OverflowException on negative
                // numbers or values above UInt32.MaxValue.
                var credBit = UInt32.Parse(credStr);
                String factor1 = null;
                String factor2 = null;
                // Walks the 32 bits from lowest to highest. Shifting the top bit left overflows to
                // 0 and ends the loop, so the lower known bit always becomes factor1. With three
                // or more known bits each later one overwrites factor2: 7 gives Password then
                // SmartCard, and FingerPrint is lost.
                for (UInt32 bit = 1; bit != 0; bit <<= 1)
                {
                    if ((bit & credBit) == 0)
                        continue;
                    // Linear search of the table; break stops at the first entry whose key equals
                    // the current bit.
                    foreach (var authBitmap in authBitmaps)
                    {
                        if (authBitmap.Key == bit)
                        {
                            if (factor1 == null)
                                factor1 = authBitmap.Value;
                            else
                                factor2 = authBitmap.Value;
                            break;
                        }
                    }
                }
                // A mask with no known bits, such as 0 or 16, yields NoCredential+NoCredential. A
                // single bit such as 128 gives PIN followed by NoCredential.
                if (factor1 == null)
                    factor1 = UIFactorName.NoCredential;
                if (factor2 == null)
                    factor2 = UIFactorName.NoCredential;
                // Each parsed number makes exactly one addCredentialCombination call, in the order
                // the numbers appear in the string.
                credList.addCredentialCombination(factor1, factor2);
                var credPair = new CredentialPair();
            }

            return credList;
        }

        /// <summary>
        /// All four public getters call the same parser with identical handling; the admin, user,
        /// logon and session distinction exists only at the call site.
        /// </summary>
        public CredentialBox getAdminLogonAuthPolicyListFromString(String policyString)
        {
            var credList = updateAuthPolicyList(policyString);
            return credList;
        }

        public CredentialBox getUserLogonAuthPolicyListFromString(String policyString)
        {
            var credList = updateAuthPolicyList(policyString);
            return credList;
        }

        public CredentialBox getAdminSessionAuthPolicyListFromString(String policyString)
        {
            var credList = updateAuthPolicyList(policyString);
            return credList;
        }

        public CredentialBox getUserSessionAuthPolicyListFromString(String policyString)
        {
            var credList = updateAuthPolicyList(policyString);
            return credList;
        }
    }

    /// <summary>
    /// Access settings per device class, each class having an admin string and a user string; as in
    /// ClientSecuritySuiteData, the values are stored as text without checks.
    /// </summary>
    public class DAMData
    {
        // Biometrics driver
        public String biometricDevicesAllowForAdmin;
        public String biometricDevicesAllowForUser;
        // Bluetooth Driver
        public String bluetoothAllowForAdmin;
        public String bluetoothAllowForUser;
        // Imaging driver
        public String imagingDevicesAllowForAdmin;
        public String imagingDevicesAllowForUser;
        // Network Driver - Wireless
        public String networkAdaptersAllowForAdmin;
        public String networkAdaptersAllowForUser;
        // Port COMLPT Driver
        public String portCOMLPTAllowForAdmin;
        public String portCOMLPTAllowForUser;
        // Removable Media Drivers - USB Flash disks
        public String removableStorageAllowForAdmin;
        public String removableStorageAllowForUser;
        // Removable Media Drivers - CD/DVD
        public String cdDvdRomDriveAllowForAdmin;
        public String cdDvdRomDriveAllowForUser;
        // JIT Duration Media Drivers
        public String CdDvdJitaDurationAdmin;
        public String CdDvdJitaDurationUser;
        public String RemovableStorageJitaDurationAdmin;
        public String RemovableStorageJitaDurationUser;
        /// <summary>
        /// The fields from audio through usb are not set by the constructor, so they start null.
        /// Equals calls Equals on each of them, so they must be assigned before it is used.
        /// </summary>
        public String audioAllowForAdmin;
        public String audioAllowForUser;
        public String firmwareAllowForAdmin;
        public String firmwareAllowForUser;
        public String intelPowerAllowForAdmin;
        public String intelPowerAllowForUser;
        public String portableDeviceAllowForAdmin;
        public String portableDeviceAllowForUser;
        public String proximityDeviceAllowForAdmin;
        public String proximityDeviceAllowForUser;
        public String sensorsAllowForAdmin;
        public String sensorsAllowForUser;
        public String smartCardAllowForAdmin;
        public String smartCardAllowForUser;
        public String softwareDeviceAllowForAdmin;
        public String softwareDeviceAllowForUser;
        public String videoAllowForAdmin;
        public String videoAllowForUser;
        public String usbAllowForAdmin;
        public String usbAllowForUser;



        // Constructor
        public DAMData()
        {
            // Only the fields from biometric through the JIT durations are emptied here.
            biometricDevicesAllowForAdmin = string.Empty;
            biometricDevicesAllowForUser = string.Empty;
            // Bluetooth Driver
            bluetoothAllowForAdmin = string.Empty;
            bluetoothAllowForUser = string.Empty;
            // Imaging driver
            imagingDevicesAllowForAdmin = string.Empty;
            imagingDevicesAllowForUser = string.Empty;
            // Network Driver - Wireless
            networkAdaptersAllowForAdmin = string.Empty;
            networkAdaptersAllowForUser = string.Empty;
            // Port COMLPT Driver
            portCOMLPTAllowForAdmin = string.Empty;
            portCOMLPTAllowForUser = string.Empty;
            // Removable Media Drivers - USB Flash disks
            removableStorageAllowForAdmin = string.Empty;
            removableStorageAllowForUser = string.Empty;
            // Removable Media Drivers - CD/DVD
            cdDvdRomDriveAllowForAdmin = string.Empty;
            cdDvdRomDriveAllowForUser = string.Empty;
            // JIT Duration during which a particular Removable Media Drivers is active
            CdDvdJitaDurationAdmin = string.Empty;
            CdDvdJitaDurationUser = string.Empty;
            RemovableStorageJitaDurationAdmin = string.Empty;
            RemovableStorageJitaDurationUser = string.Empty;
        }

        /// <summary>
        /// An overload, not an override of object.Equals. It compares every field, including those
        /// the constructor leaves null, with ordinal string Equals and stops at the first mismatch.
        /// A null field on this object, or a null other, throws NullReferenceException, while a
        /// null field only on other gives false.
        /// </summary>
        public bool Equals(DAMData other)
        {
            if (this.biometricDevicesAllowForAdmin.Equals(other.biometricDevicesAllowForAdmin) &&
                 this.biometricDevicesAllowForUser.Equals(other.biometricDevicesAllowForUser) &&
                 this.bluetoothAllowForAdmin.Equals(other.bluetoothAllowForAdmin) &&
                 this.bluetoothAllowForUser.Equals(other.bluetoothAllowForUser) &&
                 this.imagingDevicesAllowForAdmin.Equals(other.imagingDevicesAllowForAdmin) &&
                 this.imagingDevicesAllowForUser.Equals(other.imagingDevicesAllowForUser) &&
                 this.networkAdaptersAllowForAdmin.Equals(other.networkAdaptersAllowForAdmin) &&
                 this.networkAdaptersAllowForUser.Equals(other.networkAdaptersAllowForUser) &&
                 this.portCOMLPTAllowForAdmin.Equals(other.portCOMLPTAllowForAdmin) &&
                 this.portCOMLPTAllowForUser.Equals(other.portCOMLPTAllowForUser) &&
                 this.removableStorageAllowForAdmin.Equals(other.removableStorageAllowForAdmin) &&
                 this.removableStorageAllowForUser.Equals(other.removableStorageAllowForUser) &&
                 this.cdDvdRomDriveAllowForAdmin.Equals(other.cdDvdRomDriveAllowForAdmin) &&
                 this.cdDvdRomDriveAllowForUser.Equals(other.cdDvdRomDriveAllowForUser) &&
                 this.CdDvdJitaDurationAdmin.Equals(other.CdDvdJitaDurationAdmin) &&
                 this.CdDvdJitaDurationUser.Equals(other.CdDvdJitaDurationUser) &&
                 this.RemovableStorageJitaDurationAdmin.Equals(other.RemovableStorageJitaDurationAdmin) &&
                 this.RemovableStorageJitaDurationUser.Equals(other.RemovableStorageJitaDurationUser) &&
                 this.audioAllowForAdmin.Equals(other.audioAllowForAdmin) &&
                 this.audioAllowForUser.Equals(other.audioAllowForUser) &&
                 this.firmwareAllowForAdmin.Equals(other.firmwareAllowForAdmin) &&
                 this.firmwareAllowForUser.Equals(other.firmwareAllowForUser) &&
                 this.intelPowerAllowForAdmin.Equals(other.intelPowerAllowForAdmin) &&
                 this.intelPowerAllowForUser.Equals(other.intelPowerAllowForUser) &&
                 this.portableDeviceAllowForAdmin.Equals(other.portableDeviceAllowForAdmin) &&
                 this.portableDeviceAllowForUser.Equals(other.portableDeviceAllowForUser) &&
                 this.proximityDeviceAllowForAdmin.Equals(other.proximityDeviceAllowForAdmin) &&
                 this.proximityDeviceAllowForUser.Equals(other.proximityDeviceAllowForUser) &&
                 this.sensorsAllowForAdmin.Equals(other.sensorsAllowForAdmin) &&
                 this.sensorsAllowForUser.Equals(other.sensorsAllowForUser) &&
                 this.smartCardAllowForAdmin.Equals(other.smartCardAllowForAdmin) &&
                 this.smartCardAllowForUser.Equals(other.smartCardAllowForUser) &&
                 this.softwareDeviceAllowForAdmin.Equals(other.softwareDeviceAllowForAdmin) &&
                 this.softwareDeviceAllowForUser.Equals(other.softwareDeviceAllowForUser) &&
                 this.videoAllowForAdmin.Equals(other.videoAllowForAdmin) &&
                 this.videoAllowForUser.Equals(other.videoAllowForUser) &&
                 this.usbAllowForAdmin.Equals(other.usbAllowForAdmin) &&
                 this.usbAllowForUser.Equals(other.usbAllowForUser))
            {
                return true;
            }

            return false;
        }
    }
    /// <summary>
    /// Bundle of values handed to the plug-in at startup: the connection, the baseline, the policy
    /// and baseline names, and edit-mode details. The fields are public and are not validated here.
    /// </summary>
    public class PluginStartupData
    {
        public ConnectionManagerBase cmBase;
        public Object configurationBaselineInfo;
        public BaselineConfigurationItem configurationBaselineItem;
        public string policyName;
        public string baselineName;
        // If this is Edit policy
        public bool editPolicyFlag;
        /// <summary>
        /// Not reset by the constructor, so it holds the enum's zero value until it is set.
        /// </summary>
        public FeatureType editFeatureType;
        public Object pluginData;
        public ConfigurationItemInfo configurationItemInfoForEdit;
        public bool isNewBaseline;

        /// <summary>
        /// Starts every reference as null and both flags as false; callers fill in only the fields
        /// they need.
        /// </summary>
        public PluginStartupData()
        {
            cmBase = null;
            configurationBaselineInfo = null;
            configurationBaselineItem = null;
            policyName = null;
            baselineName = null;
            editPolicyFlag = false;
            pluginData = null;
            configurationItemInfoForEdit = null;
            isNewBaseline = false;
        }


    }
}
