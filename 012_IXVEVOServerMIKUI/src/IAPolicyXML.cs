/*
 * Builds an identity-authentication policy as XML, one element at a time, in a single shared
 * XmlDocument, and also holds plain data types for firmware protection, device security, TPM
 * update and power settings, plus name constants for factors and actions. CreateXmlDocument must
 * run first and CreatePolicySpecification second, because every other Create method builds from
 * doc and hangs its element under a parent element that the caller passes in. Each method returns
 * the element it made, and the caller passes that element to the next call to nest deeper:
 * Definitions holds ActionDefinitions and FactorDefinitions, Declarations holds FactorDeclarations
 * and PolicyInstances, and each PolicyInstance holds FactorSets of FactorInstances. GetXMLString
 * and PrintXml read the finished tree.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace IXVEVO.Server.MIK.UI
{
    /// <summary>
    /// Every element is created from the one doc field, so the tree is assembled by chaining the
    /// returned elements as parents of later calls.
    /// </summary>
    class IAPolicyXML
    {
        /// <summary>
        /// Null until CreateXmlDocument runs; a later call to CreateXmlDocument swaps in a new
        /// empty document, and elements built before then stay with the old one.
        /// </summary>
        private XmlDocument doc;

        public IAPolicyXML()
        {
            this.doc = null;
        }

        /// <summary>
        /// Returns the whole document as one unindented string, declaration included, so doc must
        /// already exist.
        /// </summary>
        public string GetXMLString()
        {
            return doc.OuterXml;
        }

        public void PrintXml()
        {
            // Reparsing into an XDocument reformats the text with indentation for the console;
            // XDocument.ToString leaves out the XML declaration.
            Console.WriteLine(XDocument.Parse(this.doc.OuterXml).ToString());
        }

        public void CreateXmlDocument()
        {
            doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            // DocumentElement is still null at this point, so InsertBefore with a null reference
            // node appends the declaration as the first node, and the root added later by
            // CreatePolicySpecification follows it.
            XmlElement root = doc.DocumentElement;
            doc.InsertBefore(xmldecl, root);
        }

        /// <summary>
        /// Creates the root element with the version attributes and an update stamp; everything
        /// else is nested under the element it returns.
        /// </summary>
        public XmlElement CreatePolicySpecification(string policyIdentifier, string policyVersion, string specVersion, string formatVersion, string minimalFormatVersion)
        {
            XmlElement policySpecificationNode = doc.CreateElement("PolicySpecification");

            policySpecificationNode.SetAttribute("PolicyIdentifier", policyIdentifier);
            policySpecificationNode.SetAttribute("PolicyVersion", policyVersion);
            policySpecificationNode.SetAttribute("SpecVersion", specVersion);
            // The round-trip format gives ISO 8601 local time with fractional seconds and a UTC
            // offset, taken each time this method runs.
            string dateTime = DateTime.Now.ToString("o");
            policySpecificationNode.SetAttribute("PolicyUpdateDate", dateTime);
            policySpecificationNode.SetAttribute("FormatVersion", formatVersion);
            policySpecificationNode.SetAttribute("MinimalFormatVersion", minimalFormatVersion);

            // Becomes the document root; a document takes only one root element, so calling this a
            // second time on the same document throws InvalidOperationException.
            doc.AppendChild(policySpecificationNode);

            // Runs after the append so that DocumentElement is the new root; these attributes
            // declare the xsi and xsd prefixes on it.
            doc.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            doc.DocumentElement.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");

            return policySpecificationNode;
        }

        /// <summary>
        /// The element returned here is the parent for CreateActionDefinitions and
        /// CreateFactorDefinitions.
        /// </summary>
        public XmlElement CreateDefinitions(XmlElement policySpecification)
        {
            XmlElement definitionsNode;

            definitionsNode = doc.CreateElement("Definitions");
            policySpecification.AppendChild(definitionsNode);

            return definitionsNode;
        }

        public XmlElement CreateActionDefinitions(XmlElement definitions)
        {
            XmlElement actionDefinitionsNode;

            actionDefinitionsNode = doc.CreateElement("ActionDefinitions");
            definitions.AppendChild(actionDefinitionsNode);

            return actionDefinitionsNode;
        }

        /// <summary>
        /// Leaf element with no children, so nothing is returned; each call adds one more
        /// ActionDefinition after those already present.
        /// </summary>
        public void CreateActionDefinition(XmlElement actionDefinitions, string name,string id)
        {
            XmlElement actionDefinitionNode;

            actionDefinitionNode = doc.CreateElement("ActionDefinition");
            actionDefinitions.AppendChild(actionDefinitionNode);

            actionDefinitionNode.SetAttribute("Name", name);
            actionDefinitionNode.SetAttribute("Id", id);
        }


        public XmlElement CreateFactorDefinitions(XmlElement definitions)
        {
            XmlElement factorDefinitionsNode;

            factorDefinitionsNode = doc.CreateElement("FactorDefinitions");
            definitions.AppendChild(factorDefinitionsNode);
            return factorDefinitionsNode;
        }

        /// <summary>
        /// Returns the new FactorDefinition so CreateParameterDefinitions can hang its parameters
        /// under it.
        /// </summary>
        public XmlElement CreateFactorDefinition(XmlElement factorDefinitions,string name,string ui,bool isContinuous,bool isHardened,string factorType)
        {
            XmlElement factorDefinitionNode;

            factorDefinitionNode = doc.CreateElement("FactorDefinition");
            factorDefinitions.AppendChild(factorDefinitionNode);

            factorDefinitionNode.SetAttribute("Name",name);
            factorDefinitionNode.SetAttribute("Ui", ui);
            // bool.ToString gives True or False; lowercasing turns these into the true and false
            // spelling that XML Schema booleans use.
            factorDefinitionNode.SetAttribute("IsContinuous", isContinuous.ToString().ToLower());
            factorDefinitionNode.SetAttribute("IsHardened", isHardened.ToString().ToLower());
            factorDefinitionNode.SetAttribute("FactorType", factorType);

            return factorDefinitionNode;
        }

        public XmlElement CreateParameterDefinitions(XmlElement factorDefinition)
        {
            XmlElement parameterDefinitionsNode;

            parameterDefinitionsNode = doc.CreateElement("ParameterDefinitions");

            factorDefinition.AppendChild(parameterDefinitionsNode);

            return parameterDefinitionsNode;
        }

        /// <summary>
        /// Leaf element; Default, Min and Max are written exactly as the strings given, with no
        /// range check between them here.
        /// </summary>
        public void CreateParameterDefinition(XmlElement parameterDefinitions, string name, bool isEnrollment, string type, string defaultValue, string min, string max)
        {
            XmlElement parameterDefinitionNode;

            parameterDefinitionNode = doc.CreateElement("ParameterDefinition");
            parameterDefinitions.AppendChild(parameterDefinitionNode);

            parameterDefinitionNode.SetAttribute("Name", name);
            parameterDefinitionNode.SetAttribute("IsEnrollment", isEnrollment.ToString().ToLower());
            parameterDefinitionNode.SetAttribute("Type",type);
            parameterDefinitionNode.SetAttribute("Default", defaultValue);
            parameterDefinitionNode.SetAttribute("Min", min);
            parameterDefinitionNode.SetAttribute("Max", max);

        }

        /// <summary>
        /// The element returned here is the parent for CreateFactorDeclarations and
        /// CreatePolicyInstances.
        /// </summary>
        public XmlElement CreateDeclarations(XmlElement policySpecification)
        {
            XmlElement declarationsNode;

            declarationsNode = doc.CreateElement("Declarations");
            policySpecification.AppendChild(declarationsNode);

            return declarationsNode;
        }

        public XmlElement CreateFactorDeclarations(XmlElement declarations)
        {
            XmlElement factorDeclarationsNode;

            factorDeclarationsNode = doc.CreateElement("FactorDeclarations");

            declarations.AppendChild(factorDeclarationsNode);

            return factorDeclarationsNode;
        }

        /// <summary>
        /// DefinitionName points a declaration at a FactorDefinition by its Name; the name constant
        /// classes below give both names the same value for each factor.
        /// </summary>
        public XmlElement CreateFactorDeclaration(XmlElement factorDeclarations,string name,string definitionName)
        {
            XmlElement factorDeclarationNode;

            factorDeclarationNode = doc.CreateElement("FactorDeclaration");
            factorDeclarations.AppendChild(factorDeclarationNode);

            factorDeclarationNode.SetAttribute("Name",name);
            factorDeclarationNode.SetAttribute("DefinitionName", definitionName);

            return factorDeclarationNode;
        }


        /// <summary>
        /// Takes any parent; CreateFactorInstance uses it to give each FactorInstance its
        /// ParameterInstances child.
        /// </summary>
        public XmlElement CreateParameterInstances(XmlElement xmlElement)
        {
            XmlElement parameterInstancesNode = doc.CreateElement("ParameterInstances");
            xmlElement.AppendChild(parameterInstancesNode);
            return parameterInstancesNode;
        }

        /// <summary>
        /// Leaf element pairing one parameter definition name with its value.
        /// </summary>
        public void CreateParameterInstance(XmlElement xmlElement, string definitionName, string value)
        {
            XmlElement parameterInstanceNode = doc.CreateElement("ParameterInstance");
            xmlElement.AppendChild(parameterInstanceNode);

            parameterInstanceNode.SetAttribute("DefinitionName", definitionName);
            parameterInstanceNode.SetAttribute("Value", value);
        }
        #region Policy
        public XmlElement CreatePolicyInstances(XmlElement declarations)
        {
            XmlElement policyInstancesNode;

            policyInstancesNode = doc.CreateElement("PolicyInstances");

            declarations.AppendChild(policyInstancesNode);

            return policyInstancesNode;
        }
        /// <summary>
        /// Each call adds one PolicyInstance under PolicyInstances, identified only by its PolicyId
        /// attribute.
        /// </summary>
        public XmlElement CreatePolicyInstance(XmlElement policyInstances,string policyId)
        {
            XmlElement policyInstanceNode;

            policyInstanceNode = doc.CreateElement("PolicyInstance");

            policyInstances.AppendChild(policyInstanceNode);

            policyInstanceNode.SetAttribute("PolicyId",policyId);

            return policyInstanceNode;
        }
        public XmlElement CreateFactorSets(XmlElement policyInstance)
        {
            XmlElement factorSetsNode;

            factorSetsNode = doc.CreateElement("FactorSets");

            policyInstance.AppendChild(factorSetsNode);

            return factorSetsNode;
        }
        /// <summary>
        /// Empty FactorSet container; a call with just one argument binds to this overload rather
        /// than the one with optional parameters, because an exact match is preferred.
        /// </summary>
        public XmlElement CreateFactorSet(XmlElement factorSets)
        {
            XmlElement factorSetNode;

            factorSetNode = doc.CreateElement("FactorSet");

            factorSets.AppendChild(factorSetNode);

            return factorSetNode;
        }

        /// <summary>
        /// Convenience form that builds FactorSet, then FactorInstances, then a single
        /// FactorInstance in one call, and returns the set so more instances or a Continuous
        /// element can be added.
        /// </summary>
        public XmlElement CreateFactorSet(XmlElement factorSets,string declarationName,bool condition=true,Dictionary<string,string> parameters=null)
        {
            XmlElement factorSetNode = CreateFactorSet(factorSets);
            XmlElement factorInstancesNode = CreateFactorInstances(factorSetNode);
            CreateFactorInstance(factorInstancesNode, declarationName,condition,parameters);
            return factorSetNode;
        }
        public XmlElement CreateFactorInstances(XmlElement factorSet)
        {
            XmlElement factorInstancesNode;

            factorInstancesNode = doc.CreateElement("FactorInstances");

            factorSet.AppendChild(factorInstancesNode);

            return factorInstancesNode;
        }

        /// <summary>
        /// With the defaults it writes ForceContinuous="false", DisconnectCheck="0" and
        /// ReconnectCheck="0"; on the int values ToLower changes nothing.
        /// </summary>
        public void CreateContinuous(XmlElement factorSet,bool forceContinuous=false,int disconnectCheck=0,int reconnectCheck=0)
        {
            XmlElement continuousNode = doc.CreateElement("Continuous");
            continuousNode.SetAttribute("ForceContinuous",forceContinuous.ToString().ToLower());
            continuousNode.SetAttribute("DisconnectCheck",disconnectCheck.ToString().ToLower());
            continuousNode.SetAttribute("ReconnectCheck",reconnectCheck.ToString().ToLower());
            factorSet.AppendChild(continuousNode);
        }

        /// <summary>
        /// The FactorInstance gets its attributes and a ParameterInstances child before it is
        /// attached; that child is always present and stays empty when parameters is null.
        /// </summary>
        public XmlElement CreateFactorInstance(XmlElement factorInstances,string declarationName,bool condition=true, Dictionary<string,string> parameters = null)
        {
            XmlElement factorInstanceNode;

            factorInstanceNode = doc.CreateElement("FactorInstance");
            factorInstanceNode.SetAttribute("DeclarationName", declarationName);
            factorInstanceNode.SetAttribute("Condition", condition.ToString().ToLower());

            //creating nested parameter instances
            XmlElement parameterInstancesNode = CreateParameterInstances(factorInstanceNode);
            // Each dictionary entry becomes one ParameterInstance, in the dictionary's enumeration
            // order, so {"Level":"2"} writes DefinitionName="Level" Value="2".
            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    string definitionName = item.Key;
                    string value = item.Value;
                    CreateParameterInstance(parameterInstancesNode, definitionName, value);
                }
            }

            // Appended last, so each call adds the new instance after any existing siblings.
            factorInstances.AppendChild(factorInstanceNode);

            return factorInstanceNode;
        }
        #endregion

        #region Example 1 - CP only

        /// <summary>
        /// Adds one more FactorInstance to an existing FactorInstances element, so every factor
        /// placed there belongs to the same FactorSet; the parameters go into the ParameterInstances
        /// element CreateFactorInstance gives that instance.
        /// </summary>
        public void AND(XmlElement factorInstances, string declarationName, bool condition, Dictionary<string, string> parameters =null)
        {
            XmlElement factorInstanceNode = CreateFactorInstance(factorInstances, declarationName, condition);

            // parameter instances of the new instance
            XmlElement parameterInstancesNode = factorInstanceNode["ParameterInstances"];
            if(parameters != null)
            {
                foreach(var item in parameters)
                {
                    string definitionName = item.Key;
                    string value = item.Value;
                    CreateParameterInstance(parameterInstancesNode, definitionName, value);
                }
            }   
        }


        /// <summary>
        /// Starts a new FactorSet beside any existing ones under FactorSets and puts a single
        /// FactorInstance in it, so repeated calls on the same FactorSets give one set for each
        /// alternative factor.
        /// </summary>
        public XmlElement OR(XmlElement factorSets, string declarationName, bool condition, Dictionary<string, string> parameters=null)
        {

            XmlElement factorSetNode = CreateFactorSet(factorSets);
            XmlElement factorInstancesNode = CreateFactorInstances(factorSetNode);
            XmlElement factorInstanceNode = CreateFactorInstance(factorInstancesNode, declarationName, condition);
            XmlElement parameterInstancesNode = factorInstanceNode["ParameterInstances"];
            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    string definitionName = item.Key;
                    string value = item.Value;
                    CreateParameterInstance(parameterInstancesNode, definitionName, value);
                }
            }

            // Added after FactorInstances, so Continuous is always the last child of this set,
            // with the default false, 0 and 0 values.
            CreateContinuous(factorSetNode);
            return factorSetNode;
        }



        #endregion
    }
    /// <summary>
    /// Holds firmware protection settings as strings; Equals compares the ten setting fields by
    /// ordinal string value and leaves out base64Password, so two values that differ only in
    /// password compare equal.
    /// </summary>
    public struct SureStartData
    {
        public string base64Password;
        public string bootImgIntegrityVerification;
        public string bootImgIntegrityVerifcationAtRuntime;
        public string lockBiosVersionUpdating;
        public string biosSettingProtection;
        public string firmwareRuntimeIntrusionPreventionDectection;
        public string securityEventPolicy;
        public string recoveryPolicy;
        public string promptOnNCC;
        public string savePartitionTalbleonHD;
        public string logFlag;

        public bool Equals(SureStartData other)
        {
     
            // Every compared field of this instance must be non-null, or the call throws
            // NullReferenceException; a null field in other only makes the result false.
            if (this.bootImgIntegrityVerification.Equals(other.bootImgIntegrityVerification) &&
                this.bootImgIntegrityVerifcationAtRuntime.Equals(other.bootImgIntegrityVerifcationAtRuntime) &&
                this.lockBiosVersionUpdating.Equals(other.lockBiosVersionUpdating) &&
                this.biosSettingProtection.Equals(other.biosSettingProtection) &&
                this.firmwareRuntimeIntrusionPreventionDectection.Equals(other.firmwareRuntimeIntrusionPreventionDectection) &&
                this.securityEventPolicy.Equals(other.securityEventPolicy) &&
                this.recoveryPolicy.Equals(other.recoveryPolicy) &&
                this.promptOnNCC.Equals(other.promptOnNCC) &&
                this.savePartitionTalbleonHD.Equals(other.savePartitionTalbleonHD) &&
                this.logFlag.Equals(other.logFlag))
                return true;


            return false;


            }
    }


    /// <summary>
    /// Equals looks only at activateDeviceGuard, so a difference in base64Password alone still
    /// compares equal.
    /// </summary>
    public struct DeviceGuardData
    {
        public string base64Password;
        public string activateDeviceGuard;

        public bool Equals(DeviceGuardData other)
        {
            if (this.activateDeviceGuard.Equals(other.activateDeviceGuard))
                return true;
            return false;
        }
    }

    /// <summary>
    /// Equals looks only at TPMFirmwareVersion; rebootFlag and base64Password play no part in it.
    /// </summary>
    public struct TPMFirmwareUpdateData
    {
        public string TPMFirmwareVersion;
        public string base64Password;
        public string rebootFlag;

        public bool Equals(TPMFirmwareUpdateData other)
        {
            if (this.TPMFirmwareVersion.Equals(other.TPMFirmwareVersion))
                return true;
            return false;
        }
    }

    /// <summary>
    /// One schedule entry: a day with start and end times, all kept as strings with no format check
    /// here.
    /// </summary>
    public class PowerControlDaySettings
    {
        public string day;
        public string startTime;
        public string endTime;
    }
    /// <summary>
    /// Power settings held as strings; the constructor sets every string field to empty and fills
    /// both schedule arrays, so a new instance has no null fields.
    /// </summary>
    public class PowerManagementData
    {
        public string applicationSensorPolicy;
        public string autoBrightness;
        public string brightnessSettingsSystemIdle;
        public string brightnessSettingsSystemWorking;
        public string cpuPowerSavingMode;
        public string dimMonitorBrightness;
        public string energySavingScheme;
        public string hibernateAfter;
        public string lockScreen;
        public string logFlag;
        public string logOffAfter;
        public string notStandByIfAnyActivity;
        public string notStandByIfConPrinterOn;
        public string notStandByIfCPUUtilizationAbove;
        public string passwordProtectOnResume;
        public string peakPowerManagerPowerControlACPC;
        /// <summary>
        /// Seven entries, each filled in by the constructor, so ppmSettingsACPC[i].startTime can be
        /// set directly for i from 0 to 6; index 7 throws IndexOutOfRangeException.
        /// </summary>
        public PowerControlDaySettings[] ppmSettingsACPC = new PowerControlDaySettings[7];

        public string peakPowerManagerPowerControlBCC;
        public PowerControlDaySettings[] ppmSettingsBCC = new PowerControlDaySettings[7];
        public string screenSaver;
        public string switchACPowerAt;
        public string systemStandByAfter;
        public string turnOffHardDiskAfter;
        public string turnOffMonitor;

        /// <summary>
        /// Field initializers run before this body, so both arrays already exist when the loops
        /// fill them.
        /// </summary>
        public PowerManagementData()
        {
            for (int i = 0; i < 7; i++)
            {
                ppmSettingsACPC[i] = new PowerControlDaySettings();
            }
            for (int i = 0; i < 7; i++)
            {
                ppmSettingsBCC[i] = new PowerControlDaySettings();
            }
            energySavingScheme = string.Empty;
            brightnessSettingsSystemWorking = string.Empty;
            brightnessSettingsSystemIdle = string.Empty;
            autoBrightness = string.Empty;
            dimMonitorBrightness = string.Empty;
            turnOffMonitor = string.Empty;
            lockScreen = string.Empty;
            screenSaver = string.Empty;
            turnOffHardDiskAfter = string.Empty;
            logOffAfter = string.Empty;
            systemStandByAfter = string.Empty;
            hibernateAfter = string.Empty;
            passwordProtectOnResume = string.Empty;
            notStandByIfCPUUtilizationAbove = string.Empty;
            notStandByIfAnyActivity = string.Empty;
            notStandByIfConPrinterOn = string.Empty;
            peakPowerManagerPowerControlACPC = string.Empty;
            peakPowerManagerPowerControlBCC = string.Empty;
            switchACPowerAt = string.Empty;
            cpuPowerSavingMode = string.Empty;
            applicationSensorPolicy = string.Empty;
            logFlag = string.Empty;
        }
    }

    /// <summary>
    /// Display text for each authentication factor; NoCredential has no counterpart in the
    /// definition and declaration name classes.
    /// </summary>
    public class UIFactorName
    {
        public static string Password = "Password";
        public static string FingerPrint = "Fingerprint";
        public static string SmartCard = "Smart Card";
        public static string SpareKey = "Spare Key";
        public static string ContactlessCard = "Contactless Card";
        public static string PIN = "PIN";
        public static string ProximityCard = "Proximity Card";
        public static string Bluetooth = "Bluetooth";
        public static string VirtualSmartCard = "Virtual Smart Card";
        public static string RSASecureID = "RSA SecureID";
        public static string NoCredential = "No credential at all";
    }

    /// <summary>
    /// These values match FactorDeclarationName one for one, so a declaration and its definition
    /// share a name; for example, PIN is DP_PIN in both.
    /// </summary>
    public class FactorDefinitionName
    {
        public static string Password = "DP_Password";
        public static string FingerPrint = "DP_Fingerprint";
        public static string SmartCard = "DP_SmartCard";
        public static string SpareKey = "DP_SpareKey";
        public static string ContactlessCard = "DP_ContactlessCard";
        public static string PIN = "DP_PIN";
        public static string ProximityCard = "DP_ProximityCard";
        public static string Bluetooth = "DP_Bluetooth";
        public static string VirtualSmartCard = "DP_VirtualCard";
        public static string RSASecureID = "DP_RSA";
    }

    public class FactorDeclarationName
    {
        public static string Password = "DP_Password";
        public static string FingerPrint = "DP_Fingerprint";
        public static string SmartCard = "DP_SmartCard";
        public static string SpareKey = "DP_SpareKey";
        public static string ContactlessCard = "DP_ContactlessCard";
        public static string PIN = "DP_PIN";
        public static string ProximityCard = "DP_ProximityCard";
        public static string Bluetooth = "DP_Bluetooth";
        public static string VirtualSmartCard = "DP_VirtualCard";
        public static string RSASecureID = "DP_RSA";
    }

    /// <summary>
    /// String names for the logon and session actions.
    /// </summary>
    public class ActionDefinitionName
    {
        public static string LogonPolicy = "OSLogin";
        public static string SessionPolicy = "SessLogin";
    }


    /// <summary>
    /// In-memory form of one factor definition, with fields that follow CreateFactorDefinition's
    /// arguments.
    /// </summary>
    public class IAFactorDefinition
    {
        public string name;
        public IAUISettingType ui;  
        public bool isContinuous;
        public bool isHardened;
        public IAFactorSecurityType factorType;
        /// <summary>
        /// Keyed by string and left null when the constructor argument is omitted, so readers must
        /// check for null before enumerating.
        /// </summary>
        public Dictionary<string, IAParameterDefinition> iaParameterDefinitions;

        public IAFactorDefinition(string name,IAUISettingType ui, bool isContinuous, bool isHardened, IAFactorSecurityType factorType,Dictionary<string, IAParameterDefinition> iaParameterDefinitions=null)
        {
            this.name = name;
            this.ui = ui;
            this.isContinuous = isContinuous;
            this.isHardened = isHardened;
            this.factorType = factorType;
            this.iaParameterDefinitions = iaParameterDefinitions;
        }
    }

    /// <summary>
    /// In-memory form of one parameter definition; default, min and max are strings, matching
    /// CreateParameterDefinition's string arguments.
    /// </summary>
    public class IAParameterDefinition
    {
        public string name;
        public bool isEnrollment;
        public IAParameterType type;
        public string defaultValue;
        public string min;
        public string max;

        public IAParameterDefinition(string name,bool isEnrollment,IAParameterType type,string defaultValue,string min,string max)
        {
            this.name = name;
            this.isEnrollment = isEnrollment;
            this.type = type;
            this.defaultValue = defaultValue;
            this.min = min;
            this.max = max;
        }
    }
}
