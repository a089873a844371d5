/*
 * Builds one indented JSON string that a caller reads to render a device report, from inventory
 * queries run for one device. GetDeviceData runs the recommendation, remediation and summary
 * lookups. It then links each remediation to its recommendation by id and puts the rows next to
 * localized headings, parallel key arrays and fixed label strings. Each lookup queries
 * _hardwareInventory with the escaped _deviceId and turns every returned property dictionary into
 * an entity object. Raw status codes are then rewritten as localized text. The name, id and
 * inventory given to the constructor are the only state, and they are shared by all queries and
 * log lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Manageability.ConfigurationManager;
using IXVEVO.Manageability.ConfigurationManager.Entities;
using Newtonsoft.Json;
using Plugin.MibeTia.Entities;
using Plugin.MibeTia.Properties;
using Serilog;
using Formatting = Newtonsoft.Json.Formatting;

namespace Plugin.MibeTia
{
    /// <summary>
    /// ComVisible exposes the public constructor and GetDeviceData through COM, so code outside
    /// .NET, such as a script host, can create the object and ask for the report JSON.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class DeviceDetailScriptCommunicator
    {
        /// <summary>
        /// Used only in log messages and as the "Name" entry of the report; it plays no part in any
        /// query.
        /// </summary>
        private string _deviceName;
        /// <summary>
        /// Source of every query result: three GetDeviceSummary calls (recommendations,
        /// remediations, summary) and one GetDeviceDetail call.
        /// </summary>
        private IXVEVO.Manageability.ConfigurationManager.Interfaces.IHardwareInventory _hardwareInventory;
        /// <summary>
        /// Resource id placed, after escaping, inside the quoted WHERE literal of every summary
        /// query this class runs.
        /// </summary>
        private string _deviceId;

        /// <summary>
        /// Stores the three values as given, with no checks. A null deviceId later becomes an empty
        /// quoted literal through EscapeWqlValue, and a null inventory would fail on the first
        /// query.
        /// </summary>
        public DeviceDetailScriptCommunicator(string deviceName, string deviceId, IXVEVO.Manageability.ConfigurationManager.Interfaces.IHardwareInventory hardwareInventory)
        {
            _deviceName = deviceName;
            _hardwareInventory = hardwareInventory;
            _deviceId = deviceId;
            // Written at Information level so each report run can be traced to the device it was
            // built for.
            Log.Information("Successfully set the device name to " + deviceName + " and device ID to " + deviceId);
        }

        /// <summary>
        /// Produces the whole report in one pass: fetch recommendations, remediations and platform
        /// summary, copy component data onto remediations, then wrap everything with localized
        /// labels and serialize with Newtonsoft indentation.
        /// </summary>
        public string GetDeviceData()
        {
            Log.Information("Initializing object of labels, keys, and device information to send to the frontend");
            // Localized column headings for the platform table. Position i here names the value
            // under key i in platformDetailKeys, so both arrays must keep the same length and
            // order when a row is added or moved.
            var platformDetailLabel = new string[] {
                        Resources.SystemID,
                        Resources.Manufacturer,
                        Resources.ComputerName,
                        Resources.Model,
                        Resources.HealthStatus,
                        Resources.OSDescription,
                        Resources.BIOSVersion,
                        Resources.BIOSSetupSecurity,
                        Resources.OSArchitecture,
                        Resources.SerialNumber
            };

            // Property names read from the summary object, paired by index with the labels above.
            // "Name" shows under the ComputerName heading, and "DeviceHealthLabel" is the
            // localized text filled in by ReplaceSummaryEnglishStringsWithLocalizedLabels.
            var platformDetailKeys = new string[] {
                        "SystemId",
                        "Manufacturer",
                        "Name",
                        "Model",
                        "DeviceHealthLabel",
                        "OsDescription",
                        "BiosVersion",
                        "BiosSetupSecurity",
                        "OsArchitecture",
                        "SerialNumber"
            };

            // Headings for the recommendations table, index-paired with recommendationKeys below.
            var recommendationLabels = new string[] {
                        Resources.ComponentName,
                        Resources.SoftPaqId,
                        Resources.RecommendationValue,
                        Resources.Severity,
                        Resources.Comments
            };

            // Property names of the recommendation entities that show up in the table.
            // RecommendationId and the URL fields are loaded but not listed, so they are not given
            // a column.
            var recommendationKeys = new string[] {
                        "ComponentName",
                        "SoftPaqId",
                        "RecommendationValue",
                        "Severity",
                        "Comments"
            };

            // Headings for the remediations table, paired by position with remediationKeys. The
            // RemediationDate heading lines up with the "Date" key.
            var remediationLabels = new string[] {
                        Resources.ComponentName,
                        Resources.SoftPaqId,
                        Resources.ReturnCode,
                        Resources.Result,
                        Resources.ReturnDescription,
                        Resources.RebootRequired,
                        Resources.RemediationDate,
                        Resources.Status
            };

            // ComponentName and SoftPaqId are not read from the remediation query; they are copied
            // from matching recommendations by MapRecommendationToRemediation, and stay empty when
            // no recommendation matches.
            var remediationKeys = new string[] {
                        "ComponentName",
                        "SoftPaqId",
                        "ReturnCode",
                        "Result",
                        "ReturnDescription",
                        "RebootRequired",
                        "Date",
                        "Status"
            };

            // Both lists are already localized when they return. Matching below uses only the id
            // fields, which localization leaves untouched, so fetching first and mapping
            // afterwards is safe.
            var recommendationList = GetDeviceRecommendations();
            var remediationList = GetDeviceRemediation();
            // May be null when the summary query returns no rows; it is then serialized as a JSON
            // null under "PlatformDetailObject".
            var hpImageAssistantDeviceSummary = GetDevicePlatformDetails();
            Log.Information("Mapping each remediation to designated recommendation for " + _deviceName + ".");
            // Must run after both lists exist. Each remediation's ComponentName and SoftPaqId are
            // reset and then filled from recommendations with the same id.
            MapRecommendationToRemediation(recommendationList, ref remediationList);
            Log.Information("Successfully mapped each remediation to designated recommendation for " + _deviceName + ".");

            // Dictionary.Add throws on a repeated key, so each entry added below needs a distinct
            // name. Values mix plain strings, string arrays, entity lists and one possibly-null
            // object.
            var deviceDetailData = new Dictionary<string, object>();
            deviceDetailData.Add("Name", _deviceName);
            deviceDetailData.Add("Report", Resources.Report);
            deviceDetailData.Add("NoData", Resources.NoData);
            // Composes a prefix from two resources, for example a Report value "Report" and a
            // Created value "created" give "Report created: ".
            deviceDetailData.Add("ReportCreated", Resources.Report + " " + Resources.Created + ": ");
            deviceDetailData.Add("MibeTia", Resources.MibeTia);
            deviceDetailData.Add("PlatformDetails", Resources.PlatformDetails);
            deviceDetailData.Add("Recommendation", Resources.Recommendations);
            deviceDetailData.Add("Remediation", Resources.Remediations);
            // Maps the raw result codes to their localized words so the receiver can translate
            // "SUCCESS" and "FAILURE" itself.
            deviceDetailData.Add("SUCCESS", Resources.Success);
            deviceDetailData.Add("FAILURE", Resources.Failure);
            deviceDetailData.Add("PlatformDetailLabels", platformDetailLabel);
            deviceDetailData.Add("PlatformDetailKeys", platformDetailKeys);
            deviceDetailData.Add("PlatformDetailObject", hpImageAssistantDeviceSummary);
            deviceDetailData.Add("RecommendationLabels", recommendationLabels);
            deviceDetailData.Add("RecommendationKeys", recommendationKeys);
            deviceDetailData.Add("RecommendationsList", recommendationList);
            deviceDetailData.Add("RemediationLabels", remediationLabels);
            deviceDetailData.Add("RemediationKeys", remediationKeys);
            deviceDetailData.Add("RemediationList", remediationList);

            Log.Information("Sending object of labels, keys, and device information to the frontend.");
            // Indented output keeps the payload readable in logs and debuggers; the dictionary
            // keys become the top-level JSON property names.
            return JsonConvert.SerializeObject(deviceDetailData, Formatting.Indented);
        }

        /// <summary>
        /// Steps run in a fixed order: query, build objects, split ReturnDescription, then
        /// localize. Localizing must follow splitting because the split writes the English codes
        /// (SUCCESS, FAILURE, REBOOT, NOREBOOT) that the localizer recognizes.
        /// </summary>
        private List<HPImageAssistantRemediation> GetDeviceRemediation()
        {
            Log.Information("Retrieving remediation for Device " + _deviceName + ".");
            // The id is escaped before being wrapped in single quotes so a quote inside it cannot
            // end the WQL string literal early.
            string resourceId = "'" + EscapeWqlValue(_deviceId) + "'";
            var remediationPropertiesList = _hardwareInventory.GetDeviceSummary("SELECT * FROM SMS_G_System_HP_IMAGEASSISTANTREMEDIATION WHERE ResourceID =  " + resourceId);
            Log.Information("Successfully retrieved remediation for Device " + _deviceName + ".");
            Log.Information("Creating list of remediation from retrieved results for Device " + _deviceName + ".");
            // One remediation object per returned row. An empty result gives an empty list, and
            // the later steps then do nothing.
            List<HPImageAssistantRemediation> remediationList = CreateHPImageAssistantRemediationList(remediationPropertiesList);
            Log.Information("Successfully created list of remediation from retrieved results for Device " + _deviceName + ".");
            Log.Information("Splitting return description from each remediation to return code, result, and reboot required properties for " + _deviceName + ".");
            SplitReturnDescription(remediationList);
            Log.Information("Successfully split the return description from each remediation to return code, result, and reboot required properties for " + _deviceName + ".");
            Log.Information("Replacing remediation list english strings with localized strings for " + _deviceName + ".");
            ReplaceRemediationEnglishStringsWithLocalizedLabels(ref remediationList);
            Log.Information("Successfully replaced remediation list english strings with localized strings for " + _deviceName + ".");
            Log.Information("Returning remediation list with properties filled with designated values for " + _deviceName + ".");
            return remediationList;
        }

        /// <summary>
        /// Same pattern as GetDeviceRemediation without the split step: query by escaped resource
        /// id, build objects, localize Comments and Severity.
        /// </summary>
        private List<HPImageAssistantRecommendation> GetDeviceRecommendations()
        {
            Log.Information("Retrieving recommendations for Device " + _deviceName + ".");
            string resourceId = "'" + EscapeWqlValue(_deviceId) + "'";
            var recommendationPropertiesList = _hardwareInventory.GetDeviceSummary("SELECT * FROM SMS_G_System_HP_IMAGEASSISTANTRECOMMENDATION WHERE ResourceID =  " + resourceId);
            Log.Information("Successfully retrieved recommendations for Device " + _deviceName + ".");
            Log.Information("Creating list of recommendations from retrieved results for Device " + _deviceName + ".");
            List<HPImageAssistantRecommendation> recommendationsList = CreateHPImageAssistantRecommendationList(recommendationPropertiesList);
            Log.Information("Successfully created list of recommendations from retrieved results for Device " + _deviceName + ".");
            Log.Information("Replacing recommendations list english strings with localized strings for " + _deviceName + ".");
            ReplaceRecommendationEnglishStringsWithLocalizedLabels(ref recommendationsList);
            Log.Information("Successfully replaced recommendations list english strings with localized strings for " + _deviceName + ".");
            Log.Information("Returning recommendations list with properties filled with designated values for " + _deviceName + ".");
            return recommendationsList;
        }

        /// <summary>
        /// Keeps row order from the query result. That order decides which recommendation wins in
        /// MapRecommendationToRemediation when ids repeat.
        /// </summary>
        private List<HPImageAssistantRecommendation> CreateHPImageAssistantRecommendationList(List<Dictionary<string, string>> recommendationsPropertiesList)
        {
            return recommendationsPropertiesList.Select(CreateHPImageAssistantRecommendationObject).ToList();
        }

        /// <summary>
        /// Each field takes the row value only when ScriptAndServerCommunicator.IsValidProperty
        /// accepts the key, and empty string otherwise, so no field is left null from a missing
        /// column. Column names differ from property names, for example "Name" feeds ComponentName
        /// and "ResourceID" feeds DeviceId.
        /// </summary>
        private HPImageAssistantRecommendation CreateHPImageAssistantRecommendationObject(Dictionary<string, string> recommendationProperty)
        {
            HPImageAssistantRecommendation deviceRecommendation = new HPImageAssistantRecommendation
            {
                ComponentName = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "Name") ? recommendationProperty["Name"] : string.Empty,
                RecommendationId = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "RecommendationId") ? recommendationProperty["RecommendationId"] : string.Empty,
                Comments = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "Comments") ? recommendationProperty["Comments"] : string.Empty,
                Severity = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "Severity") ? recommendationProperty["Severity"] : string.Empty,
                RecommendationValue = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "RecommendationValue") ? recommendationProperty["RecommendationValue"] : string.Empty,
                SoftPaqId = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "SoftPaqID") ? recommendationProperty["SoftPaqID"] : string.Empty,
                DeviceId = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "ResourceID") ? recommendationProperty["ResourceID"] : string.Empty,
                DpbCompliant = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "DPBCompliant") ? recommendationProperty["DPBCompliant"] : string.Empty,
                MetadataUrl = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "MetadataUrl") ? recommendationProperty["MetadataUrl"] : string.Empty,
                ReleaseNotesUrl = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "ReleaseNotesUrl") ? recommendationProperty["ReleaseNotesUrl"] : string.Empty,
                SsmCompliant = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "SSMCompliant") ? recommendationProperty["SSMCompliant"] : string.Empty,
                Url = ScriptAndServerCommunicator.IsValidProperty(recommendationProperty, "Url") ? recommendationProperty["Url"] : string.Empty
            };
            return deviceRecommendation;
        }

        /// <summary>
        /// Same one-row-to-one-object conversion as for recommendations, preserving query order.
        /// </summary>
        private List<HPImageAssistantRemediation> CreateHPImageAssistantRemediationList(List<Dictionary<string, string>> remediationPropertiesList)
        {
            return remediationPropertiesList.Select(CreateHPImageAssistantRemediationObject).ToList();
        }

        /// <summary>
        /// Only the six queried fields are set here. Result and RebootRequired come from
        /// SplitReturnDescription, and ComponentName and SoftPaqId come from
        /// MapRecommendationToRemediation.
        /// </summary>
        private HPImageAssistantRemediation CreateHPImageAssistantRemediationObject(Dictionary<string, string> remediationProperty)
        {
            HPImageAssistantRemediation deviceRemediation = new HPImageAssistantRemediation
            {
                Date = ScriptAndServerCommunicator.IsValidProperty(remediationProperty, "Date") ? remediationProperty["Date"] : string.Empty,
                ReturnCode = ScriptAndServerCommunicator.IsValidProperty(remediationProperty, "ReturnCode") ? remediationProperty["ReturnCode"] : string.Empty,
                Status = ScriptAndServerCommunicator.IsValidProperty(remediationProperty, "Status") ? remediationProperty["Status"] : string.Empty,
                RemediationId = ScriptAndServerCommunicator.IsValidProperty(remediationProperty, "RemediationId") ? remediationProperty["RemediationId"] : string.Empty,
                DeviceId = ScriptAndServerCommunicator.IsValidProperty(remediationProperty, "ResourceID") ? remediationProperty["ResourceID"] : string.Empty,
                ReturnDescription = ScriptAndServerCommunicator.IsValidProperty(remediationProperty, "ReturnDescription") ? remediationProperty["ReturnDescription"] : string.Empty
            };
            return deviceRemediation;
        }

        /// <summary>
        /// Only the first summary row is used, and any further rows are ignored. The order of the
        /// three calls matters. Device details fill Caption, BuildNumber and SystemType, which
        /// SetOsArchitectureAndDescription then reads. Localization runs last on the queried BIOS
        /// and status values.
        /// </summary>
        private HPImageAssistantSummary GetDevicePlatformDetails()
        {
            Log.Information("Retrieving platform details for Device " + _deviceName + ".");
            string resourceId = "'" + EscapeWqlValue(_deviceId) + "'";
            // Selects only the listed columns, unlike the other two queries; names, model and OS
            // fields come from GetDeviceDetail instead.
            var deviceSummaryPropertiesList = _hardwareInventory.GetDeviceSummary("SELECT BIOSSetupSecurity, ResourceID, DeviceHealthCode, LastAnalyzedDate, LastOperationStatus, PostRemediationDeviceHealthStatus " +
                                                                                        "FROM SMS_G_System_HP_IMAGEASSISTANTSUMMARY WHERE ResourceID = " + resourceId);
            Log.Information("Successfully Retrieved platform details for Device " + _deviceName + ".");
            HPImageAssistantSummary hpImageAssistantDeviceSummary = null;

            if (deviceSummaryPropertiesList.Count > 0)
            {
                Log.Information("Creating a summary object from retrieved results for " + _deviceName + ".");
                hpImageAssistantDeviceSummary = ScriptAndServerCommunicator.CreateHPImageAssistantSummaryObject(deviceSummaryPropertiesList[0]);
                Log.Information("Created a summary object from retrieved results for " + _deviceName + ".");
                Log.Information("Filling the device details, os description, and replacing the english strings with localized strings for summary object for " + _deviceName + ".");
                SetDeviceDetailsOfHPImageAssistantSummary(ref hpImageAssistantDeviceSummary);
                SetOsArchitectureAndDescription(ref hpImageAssistantDeviceSummary);
                ReplaceSummaryEnglishStringsWithLocalizedLabels(ref hpImageAssistantDeviceSummary);
                Log.Information("Successfully filled the device details, os description, and replacing the english strings with localized strings for summary object for " + _deviceName + ".");
            }
            Log.Information("Returning platform details for Device " + _deviceName);
            return hpImageAssistantDeviceSummary;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. Reversing the order would double the
        /// backslash just added before each quote. Example: a\b'c becomes a\\b\'c. Null gives an
        /// empty string, so the query still has a well-formed literal.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            return value == null ? string.Empty : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// For every remediation, both copied fields are first cleared, then overwritten by each
        /// recommendation whose non-empty RecommendationId equals its non-empty RemediationId
        /// (ordinal, case-sensitive Equals). With two matches the later one in list order wins, and
        /// with none both fields stay empty.
        /// </summary>
        private void MapRecommendationToRemediation(List<HPImageAssistantRecommendation> recommendationsList, ref List<HPImageAssistantRemediation> remediationsList)
        {
            foreach (HPImageAssistantRemediation remediation in remediationsList)
            {
                remediation.ComponentName = string.Empty;
                remediation.SoftPaqId = string.Empty;
                foreach (HPImageAssistantRecommendation recommendation in recommendationsList.Where(recommendation =>
                             !string.IsNullOrEmpty(recommendation.RecommendationId) && !string.IsNullOrEmpty(remediation.RemediationId) &&
                             recommendation.RecommendationId.Equals(remediation.RemediationId)))
                {
                    remediation.ComponentName = recommendation.ComponentName;
                    remediation.SoftPaqId = recommendation.SoftPaqId;
                }
            }
        }

        /// <summary>
        /// A non-empty ReturnDescription is parsed as "Result:Reboot=Text"; otherwise the outcome
        /// is derived from ReturnCode. Example: "SUCCESS:REBOOT=Installed" has the colon at 7 and
        /// "=" at 14, giving Result "SUCCESS", RebootRequired "REBOOT" (6 characters from index 8)
        /// and ReturnDescription "Installed".
        /// </summary>
        private void SplitReturnDescription(List<HPImageAssistantRemediation> remediationsList)
        {
            foreach (HPImageAssistantRemediation hpImageAssistantRemediation in remediationsList)
            {
                var returnDescription = hpImageAssistantRemediation.ReturnDescription;
                switch (String.IsNullOrEmpty(returnDescription))
                {
                    case false:
                        // Defaults applied when the text lacks the expected shape: the result
                        // counts as FAILURE, with no reboot, and the full description is kept.
                        hpImageAssistantRemediation.Result = "FAILURE";
                        hpImageAssistantRemediation.RebootRequired = "NOREBOOT";
                        hpImageAssistantRemediation.ReturnDescription = returnDescription;
                        var firstColonPos = returnDescription.IndexOf(":", StringComparison.Ordinal);
                        var getEqualsPos = returnDescription.IndexOf("=", StringComparison.Ordinal);
                        // Parsing needs a colon after position 0, an "=" after that colon and at
                        // least one character after the "=". "OK:=x" passes with an empty reboot
                        // part, while "A:B=" fails the length test and keeps the defaults.
                        if (firstColonPos > 0 && getEqualsPos > 0 && getEqualsPos > firstColonPos && returnDescription.Length > getEqualsPos + 1)
                        {
                            hpImageAssistantRemediation.Result = returnDescription.Substring(0, firstColonPos);
                            hpImageAssistantRemediation.RebootRequired = returnDescription.Substring(firstColonPos + 1, getEqualsPos - firstColonPos - 1);
                            hpImageAssistantRemediation.ReturnDescription = returnDescription.Substring(getEqualsPos + 1);
                        }
                        break;
                    default:
                        if (!string.IsNullOrEmpty(hpImageAssistantRemediation.ReturnCode))
                        {
                            // With no description, only "0" and "3010" count as success, and only
                            // "3010" also sets REBOOT. So "3010" gives SUCCESS, REBOOT and an
                            // empty description, while "5" gives FAILURE, NOREBOOT and "Error".
                            if (hpImageAssistantRemediation.ReturnCode == "0" || hpImageAssistantRemediation.ReturnCode == "3010")
                                hpImageAssistantRemediation.Result = "SUCCESS";
                            else
                                hpImageAssistantRemediation.Result = "FAILURE";

                            if (hpImageAssistantRemediation.ReturnCode == "3010")
                                hpImageAssistantRemediation.RebootRequired = "REBOOT";
                            else
                                hpImageAssistantRemediation.RebootRequired = "NOREBOOT";

                            if (hpImageAssistantRemediation.ReturnCode == "0" || hpImageAssistantRemediation.ReturnCode == "3010")
                                hpImageAssistantRemediation.ReturnDescription = string.Empty;
                            else
                                hpImageAssistantRemediation.ReturnDescription = "Error";
                        }
                        else
                        {
                            // With neither a description nor a code there is nothing to report, so
                            // all three derived fields become empty strings and pass through
                            // localization as empty.
                            hpImageAssistantRemediation.RebootRequired = string.Empty;
                            hpImageAssistantRemediation.ReturnDescription = string.Empty;
                            hpImageAssistantRemediation.Result = string.Empty;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Overwrites summary fields in place. DeviceHealthLabel is computed from
        /// PostRemediationDeviceHealthCode, and the status and BIOS values are replaced by their
        /// localized forms via ScriptAndServerCommunicator helpers and
        /// GetLocalizedBiosSetupSecurity.
        /// </summary>
        private void ReplaceSummaryEnglishStringsWithLocalizedLabels(ref HPImageAssistantSummary hpImageAssistantDeviceSummary)
        {
            hpImageAssistantDeviceSummary.DeviceHealthLabel = ScriptAndServerCommunicator.GetLocalizedDeviceHealthLabel(hpImageAssistantDeviceSummary.PostRemediationDeviceHealthCode);
            hpImageAssistantDeviceSummary.LastOperationStatus = ScriptAndServerCommunicator.GetLocalizedLastOperationStatus(hpImageAssistantDeviceSummary.LastOperationStatus);
            hpImageAssistantDeviceSummary.BiosSetupSecurity = GetLocalizedBiosSetupSecurity(hpImageAssistantDeviceSummary.BiosSetupSecurity);
        }

        /// <summary>
        /// Only Comments and Severity are translated; other recommendation fields keep their query
        /// values.
        /// </summary>
        private void ReplaceRecommendationEnglishStringsWithLocalizedLabels(ref List<HPImageAssistantRecommendation> recommendationsList)
        {
            foreach (HPImageAssistantRecommendation deviceRecommendation in recommendationsList)
            {
                deviceRecommendation.Comments = GetLocalizedRecommendationComments(deviceRecommendation.Comments);
                deviceRecommendation.Severity = GetLocalizedRecommendationSeverity(deviceRecommendation.Severity);
            }
        }

        /// <summary>
        /// Result and RebootRequired here hold the English codes written by SplitReturnDescription,
        /// so this must run after it.
        /// </summary>
        private void ReplaceRemediationEnglishStringsWithLocalizedLabels(ref List<HPImageAssistantRemediation> remediationList)
        {
            foreach (HPImageAssistantRemediation deviceRemediation in remediationList)
            {
                deviceRemediation.Result = GetLocalizedRemediationResult(deviceRemediation.Result);
                deviceRemediation.RebootRequired = GetLocalizedRemediationReboot(deviceRemediation.RebootRequired);
                deviceRemediation.Status = GetLocalizedRemediationStatus(deviceRemediation.Status);
            }
        }

        /// <summary>
        /// Three outcomes only: the two recognized codes map to their own resources, and every
        /// other value, including an empty string, maps to the not-protected label.
        /// </summary>
        private string GetLocalizedBiosSetupSecurity(string biosProtection)
        {
            if (biosProtection.Equals("PROTECTED_BY_BEAM")) return Resources.PROTECTED_BY_BEAM;
            return biosProtection.Equals("PROTECTED_BY_PASSWORD") ?  Resources.PROTECTED_BY_PASSWORD : Resources.BIOS_NOT_PROTECTED;
        }

        /// <summary>
        /// Known severity codes become resource strings. Any other non-empty value passes through
        /// unchanged, and null or empty yields an empty string.
        /// </summary>
        private string GetLocalizedRecommendationSeverity(string severity)
        {
            switch (severity)
            {
                case "CRITICAL":
                    return Resources.CriticalSeverity;
                case "RECOMMENDED":
                    return Resources.RecommendedSeverity;
                case "RELEASE_TYPE_ROUTINE":
                    return Resources.Routine;
                default:
                    return !string.IsNullOrEmpty(severity) ? severity : string.Empty;
            }
        }

        /// <summary>
        /// Same fallback as the other translators: unrecognized comments are shown as received, and
        /// null becomes empty.
        /// </summary>
        private string GetLocalizedRecommendationComments(string comments)
        {
            switch (comments)
            {
                case "HP_INSTALL_CRITICAL":
                    return Resources.HPInstallCritical;
                case "HP_UPDATE_CRITICAL":
                    return Resources.HPUpdateCritical;
                case "HP_INSTALL_RECOMMENDED":
                    return Resources.HPInstallRecommended;
                case "HP_UPDATE_RECOMMENDED":
                    return Resources.HPUpdateRecommended;
                case "INSTALLED":
                    return Resources.Installed;
                case "AVAILABLE":
                    return Resources.Available;
                case "REMOVAL_CRITICAL":
                    return Resources.RemovalCritical;
                case "REMOVAL_RECOMMENDED":
                    return Resources.RemovalRecommended;
                default:
                    return !string.IsNullOrEmpty(comments) ? comments : string.Empty;
            }
        }

        /// <summary>
        /// Recognized install status codes map to localized text. Other values are kept as is so
        /// new codes still display, and null becomes empty.
        /// </summary>
        private string GetLocalizedRemediationStatus(string status)
        {
            switch (status)
            {
                case "INSTALL_UNKNOWN":
                    return Resources.InstallUnknown;
                case "INSTALL_TIMED_OUT":
                    return Resources.InstallTimedOut;
                case "INSTALL_SILENT_INSTALL_NOT_SUPPORTED":
                    return Resources.InstallSilentInstallNotSupported;
                case "INSTALL_SKIPPED_NO_INSTALL_CMD":
                    return Resources.InstallSkippedNoInstallCmd;
                case "INSTALL_PREREQ_NOT_MET":
                    return Resources.InstallPrereqNotMet;
                case "INSTALL_COMPLETED":
                    return Resources.InstallCompleted;
                case "INSTALL_SKIPPED_BEAM_ENABLED":
                    return Resources.InstallSkippedBeamEnabled;
                case "INSTALL_SKIPPED_FAILED_TO_DOWNLOAD":
                    return Resources.InstallSkippedFailedToDownload;
                default:
                    return !string.IsNullOrEmpty(status) ? status : string.Empty;
            }
        }

        /// <summary>
        /// Also handles "CANCEL", which only arrives through the Result part of a parsed
        /// ReturnDescription, since the ReturnCode path sets SUCCESS, FAILURE or empty.
        /// </summary>
        private string GetLocalizedRemediationResult(string result)
        {
            switch (result)
            {
                case "SUCCESS":
                    return Resources.Success;
                case "FAILURE":
                    return Resources.Failure;
                case "CANCEL":
                    return Resources.Cancel;
                default:
                    return !string.IsNullOrEmpty(result) ? result : string.Empty;
            }
        }

        /// <summary>
        /// REBOOT and NOREBOOT become the localized yes and no words. Other text, such as a custom
        /// reboot part parsed from the description, is kept.
        /// </summary>
        private string GetLocalizedRemediationReboot(string reboot)
        {
            switch (reboot)
            {
                case "REBOOT":
                    return Resources.Yes;
                case "NOREBOOT":
                    return Resources.No;
                default:
                    return !string.IsNullOrEmpty(reboot) ? reboot : string.Empty;
            }
        }

        /// <summary>
        /// OsDescription joins Caption and BuildNumber, so caption C with build B gives "C, Version
        /// B". OsArchitecture keeps the first three characters of SystemType, so "x64-based PC"
        /// gives "x64". Values of three characters or fewer, or null, are copied unchanged.
        /// </summary>
        private void SetOsArchitectureAndDescription(ref HPImageAssistantSummary device)
        {
            device.OsDescription = device.Caption + ", Version " + device.BuildNumber;
            var systemType = device.SystemType;
            device.OsArchitecture = systemType != null && systemType.Length > 3 ? systemType.Substring(0, 3) : systemType;
        }

        /// <summary>
        /// Looks up device details by the summary's DeviceId from the ResourceID column rather than
        /// _deviceId. Only the first returned device is used. Each empty field becomes the NoData
        /// label, and if nothing comes back the summary fields are left as they were.
        /// </summary>
        private void SetDeviceDetailsOfHPImageAssistantSummary(ref HPImageAssistantSummary deviceSummary)
        {
            if (deviceSummary != null)
            {
                Log.Information("Running the query to retrieve device details for " + deviceSummary.DeviceId + ".");
                var devicesRetrieved = _hardwareInventory.GetDeviceDetail(deviceSummary.DeviceId);
                Log.Information("Successfully ran the query to retrieve device details for " + deviceSummary.DeviceId + ".");
                if (devicesRetrieved != null && devicesRetrieved.Count > 0)
                {
                    Log.Information("Creating device object from retrieved results for " + deviceSummary.DeviceId + ".");
                    Device device = devicesRetrieved[0];
                    // The null-conditional guards a null first element, so each field then falls
                    // back to Resources.NoData instead of throwing.
                    deviceSummary.Name = !string.IsNullOrEmpty(device?.Name) ? device.Name : Resources.NoData;
                    deviceSummary.Model = !string.IsNullOrEmpty(device?.Model) ? device.Model : Resources.NoData;
                    deviceSummary.BuildNumber = !string.IsNullOrEmpty(device?.BuildNumber) ? device.BuildNumber : Resources.NoData;
                    deviceSummary.SerialNumber = !string.IsNullOrEmpty(device?.SerialNumber) ? device.SerialNumber : Resources.NoData;
                    deviceSummary.BiosVersion = !string.IsNullOrEmpty(device?.BiosVersion) ? device.BiosVersion : Resources.NoData;
                    deviceSummary.Caption = !string.IsNullOrEmpty(device?.Caption) ? device.Caption : Resources.NoData;
                    deviceSummary.SystemType = !string.IsNullOrEmpty(device?.SystemType) ? device.SystemType : Resources.NoData;
                    deviceSummary.Manufacturer = !string.IsNullOrEmpty(device?.Manufacturer) ? device.Manufacturer : Resources.NoData;
                    deviceSummary.SystemId = !string.IsNullOrEmpty(device?.SystemId) ? device.SystemId : Resources.NoData;
                    Log.Information("Successfully created device object from retrieved results for " + deviceSummary.DeviceId + ".");
                }
                else
                {
                    // Leaves Caption, BuildNumber and SystemType unset by this method, so the OS
                    // description and architecture are built from whatever the summary object
                    // already holds.
                    Log.Information("No results retrieved for " + deviceSummary.DeviceId + ".");
                }
            }
            else
            {
                Log.Information("Cannot retrieve device details as device is null.");
            }
        }
    }
}
