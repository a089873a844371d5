/*
 * Appends the summary rows for the Sure Run (HEP) feature and the security provisioning (P21)
 * feature, and formats a day-of-week bitmask as text. The HEP rows are parsed out of the manifest
 * XML string held in the HEP dictionary. The P21 rows are copied straight from values in the P21
 * dictionary. Each row carries a SettingID that GetTabPageTitleFromSettingID maps back to a tab.
 * Both summary helpers only append to the list they are given and never remove or reorder existing
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using WPFUserControls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2,
        ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        /// <summary>
        /// Adds HEP rows only while p21Deprovisioned is false. The activation row is added before
        /// the try block, so it is present even when the manifest cannot be parsed.
        /// </summary>
        private void SetHepSummary(List<PluginSummaryData> summaryData, Dictionary<string, dynamic> hepDict)
        {
            if (p21Deprovisioned == false)
            {
                summaryData.Add(
                    new PluginSummaryData()
                    {
                        SettingID = "HEPApplication",
                        SettingGroupName = "IXVEVO Sure Run",
                        SettingName = Properties.Resources.ActivateSureRun,
                        SettingValue = (hepDict["HEPEnabled"] == ENABLED) ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    }
                );

                // Any failure below, from malformed XML to a missing element or attribute, is
                // caught and only logged. Rows added before the failure stay in the list, so the
                // summary can be partial. For example, a manifest without an operationMode element
                // keeps the activation and auto-update rows and loses the rest.
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(hepDict["Manifest"]);
                    // Only the first update element is read. A frequency of exactly "24" shows as
                    // enabled, and any other value shows as disabled.
                    XmlNodeList list = xmlDoc.GetElementsByTagName("update");
                    XmlNode node = list.Item(0);
                    string autoUpdate = node.Attributes.GetNamedItem("updateFrequencyInHours").Value;

                    summaryData.Add(new PluginSummaryData()
                    {
                        SettingID = "HEPApplication",
                        SettingGroupName = "IXVEVO Sure Run",
                        SettingName = Properties.Resources.EnableAutoUpdates,
                        SettingValue = (autoUpdate == "24") ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    });

                 
                    // Network isolation shows as enabled only when the first operationMode element
                    // has selected="medium".
                    XmlNodeList networkProfileList = xmlDoc.GetElementsByTagName("operationMode");
                    XmlNode netProfile = networkProfileList.Item(0);

                    string NetworkProfile = netProfile.Attributes.GetNamedItem("selected").Value;

                    summaryData.Add(new PluginSummaryData()
                    {
                        SettingID = "HEPApplication",
                        SettingGroupName = "IXVEVO Sure Run",
                        SettingName = Properties.Resources.HEP_Enable_NW_Isolation_Label,
                        SettingValue = (NetworkProfile == "medium") ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    });

                    // Unlike the elements above, the info element and its enablePersistence
                    // attribute are optional. When either is missing, the persistence row is left
                    // out instead of raising an exception.
                    if (xmlDoc.GetElementsByTagName("info") != null && xmlDoc.GetElementsByTagName("info").Count > 0)
                    {
                        XmlNode infoNode = xmlDoc.GetElementsByTagName("info")[0];
                        if (infoNode.Attributes?.GetNamedItem("enablePersistence") != null)
                        {
                            summaryData.Add(new PluginSummaryData()
                            {
                                SettingID = "HEPApplication",
                                SettingGroupName = "IXVEVO Sure Run",
                                SettingName = Properties.Resources.Enable_Persistence,
                                SettingValue = (infoNode.Attributes.GetNamedItem("enablePersistence").Value == "true") ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                            });
                        }
                    }

                    // Lists every watchedItem in the whole manifest, at any depth, each as its own
                    // row named by its description attribute.
                    XmlNodeList nodelist = xmlDoc.GetElementsByTagName("watchedItem");
                    // A watch status of "1" or "3" shows as enabled; any other value shows as
                    // disabled. Each listed item must have description and watchStatus attributes.
                    // Otherwise the exception ends the loop, and the later items are not listed.
                    foreach (XmlNode node3 in nodelist)
                    {
                        // Items whose direct parent is mandatoryWatchedItems are not listed.
                        if(node3.ParentNode.Name == "mandatoryWatchedItems")
                        {
                            continue;
                        }
                        //To Display Summary description in applied tab as checkbox description.
                        summaryData.Add(new PluginSummaryData()
                        {
                            SettingID = "HEPApplication",
                            SettingGroupName = "IXVEVO Sure Run",
                            SettingName = node3.Attributes.GetNamedItem("description").Value,
                            SettingValue = (node3.Attributes.GetNamedItem("watchStatus").Value == "1" || node3.Attributes.GetNamedItem("watchStatus").Value == "3") ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                        });
                    }

                }
                catch (Exception)
                {
                    // The exception is not rethrown, so the summary page is still built with the
                    // other features' rows.
                    LogService.GetInstance().Error("Manifest file is not proper.");     
                }
            }
        }

        /// <summary>
        /// Adds provisioning rows according to P21CommandType. The artifacts command gives two
        /// rows, with IDs "17" and "18". The artifacts-only command gives only the signing key row.
        /// Any other command type, or a null dictionary, adds nothing.
        /// </summary>
        private void SetP21Summary(List<PluginSummaryData> summaryData, Dictionary<string, dynamic> p21Dict)
        {
            if (p21Dict != null)
            {
                // The dictionary holds dynamic values, so this comparison is resolved at run time.
                if (p21Dict["P21CommandType"] == P21Commands.P21ProvArtifactsCommand)
                {
                    summaryData.Add(
                        new PluginSummaryData()
                        {
                            SettingID = "17",
                            SettingGroupName = Properties.Resources.SecurityProvisioning_Title,
                            SettingName = Properties.Resources.SigningKey_Label,
                            SettingValue = p21Dict["SigningKeyPath"]
                        }
                    );
                    // The key endorsement row uses ID "18", so editing it also opens the security
                    // provisioning tab.
                    summaryData.Add(
                        new PluginSummaryData()
                        {
                            SettingID = "18",
                            SettingGroupName = Properties.Resources.SecurityProvisioning_Title,
                            SettingName = Properties.Resources.KeyEndorsement_Label,
                            SettingValue = p21Dict["KEKeyCertificatePath"]
                        }
                    );
                }
                else if (p21Dict["P21CommandType"] == P21Commands.P21ProvArtifactsOnlyCommand)
                {
                    summaryData.Add(
                        new PluginSummaryData()
                        {
                            SettingID = "17",
                            SettingGroupName = Properties.Resources.SecurityProvisioning_Title,
                            SettingName = Properties.Resources.SigningKey_Label,
                            SettingValue = p21Dict["SigningKeyPath"]
                        }
                    );
                }
            }
        }
        
        /// <summary>
        /// Turns a day bitmask into a comma-separated list of localized day names, with no spaces.
        /// Bit value 1 is Sunday, and 2 through 64 are Monday through Saturday. Sunday is appended
        /// last, so the text always runs Monday to Sunday. For example, 65 (64 + 1) gives Saturday
        /// then Sunday, 0 gives an empty string, and bits above 64 are ignored.
        /// </summary>
        string GetSelectedDay(ushort selectedDays)
        {
            string retVal = String.Empty;
            if ((selectedDays & 2) != 0)
            {
                // A comma is added only when a name is already present, so the text never starts
                // or ends with a separator.
                if (retVal.Length > 0) retVal += ",";
                retVal += Properties.Resources.Monday;
            }
            if ((selectedDays & 4) != 0)
            {
                if (retVal.Length > 0) retVal += ",";
                retVal += Properties.Resources.Tuesday;
            }
            if ((selectedDays & 8) != 0)
            {
                if (retVal.Length > 0) retVal += ",";
                retVal += Properties.Resources.Wednesday;
            }
            if ((selectedDays & 16) != 0)
            {
                if (retVal.Length > 0) retVal += ",";
                retVal += Properties.Resources.Thursday;
            }
            if ((selectedDays & 32) != 0)
            {
                if (retVal.Length > 0) retVal += ",";
                retVal += Properties.Resources.Friday;
            }
            if ((selectedDays & 64) != 0)
            {
                if (retVal.Length > 0) retVal += ",";
                retVal += Properties.Resources.Saturday;
            }
            if ((selectedDays & 1) != 0)
            {
                if (retVal.Length > 0) retVal += ",";
                retVal += Properties.Resources.Sunday;
            }
            return retVal;
        }
    }
}
