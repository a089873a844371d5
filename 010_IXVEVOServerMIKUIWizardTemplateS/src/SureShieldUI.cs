/*
 * Builds and drives the single settings page of the Sure Sense wizard plugin, using a dictionary
 * of string flags and exclusion lists as the data model. The constructor fills a defaults table,
 * creates one navigation node whose page control is read back everywhere as PageControls[0], loads
 * the defaults through the information manager and copies them onto the page.
 * PopulateUIFromPluginDictionary moves data from the dictionary to the page, and
 * PopulatePluginDictionaryFromUI moves it back. SummaryPageData refreshes the dictionary first and
 * then turns the page's values into On/Off rows and exclusion summaries.
 */
using System;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using WPFUserControls;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureShield
{
  public class SureShieldUI : TabbedPluginUIBase2, ISummaryViewEditHandler
  {
    #region NodeNameString
    private static class NodeName
    {
      public const string HPSureSense = "IXVEVO Sure Sense";
      public const string HPSureSensePreferences = "Preferences";
      public const string HPSureSenseAdditionalOptions = "Additional Options";
    }
    #endregion

    /// <summary>
    /// The values are dynamic, so assigning them to typed page properties is bound at run time. A
    /// value of the wrong type throws when it is read, not when it is stored.
    /// </summary>
    private Dictionary<string, dynamic> pluginDictionary;
    /// <summary>
    /// Reference table of every expected key and its default. It is used to seed the manager and to
    /// check or complete any dictionary that gets loaded later. Toggles hold the strings "enable"
    /// or "disable", and the four exclusion keys hold lists of strings.
    /// </summary>
    private Dictionary<string, object> pluginDefaultDictionary;
    public SureShieldUI()
    {
      pluginDictionary = new Dictionary<string, object>();
      pluginDefaultDictionary = new Dictionary<string, object>
      {
        {"protection", "enable"},
        {"ransom_service", "enable"},
        {"add_path_exclusion_invoker", "enable"},
        {"delete_static_path_exclusion_invoker", "enable"},
        {"add_process_exclusion_invoker", "enable"},
        {"delete_static_process_exclusion_invoker", "enable"},
        {"add_path_exclusion", new List<string>()},
        {"delete_static_path_exclusion", new List<string>()},
        {"add_process_exclusion", new List<string>()},
        {"delete_static_process_exclusion", new List<string>()},
        {"cloud", "enable"},
        {"auto_updates", "enable"},
        {"debug_logs", "disable"},
        {"notifications", "enable"},
        {"opt_in", "disable"},
        {"cloud_invoker", "enable"},
        {"auto_updates_invoker", "enable"},
        {"debug_logs_invoker", "disable"},
        {"notifications_invoker", "enable"},
        {"opt_in_invoker", "disable"}

      };
      // The page must be registered here, before PopulateUIFromPluginDictionary runs below,
      // because that method finds the page at PageControls[0].
      navController = new NavigationController2();
      NavigationNode2 SSNode = new NavigationNode2()
      { Parent = null, Children = null, Title = NodeName.HPSureSense, Icon = Properties.Resources.SureShield, PageControl = new SureShield() };
      navController.Nodes.Add(SSNode);
      pluginInfoManager = new SureShieldInformationManager(FeatureType.SurreShield, new Dictionary<string, object>());
      // The manager starts with an empty dictionary and is then given the defaults. This means the
      // first population of the page reads the default values.
      pluginInfoManager.SetDictionary(pluginDefaultDictionary, FeatureType.SurreShield);
      PopulateUIFromPluginDictionary(pluginInfoManager);
      // The handler is subscribed only after the first population, so setting up the initial
      // defaults does not trigger it.
      pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;


    }
    public override PluginStartupPageInfo StartPageInfo
    {
      get
      {
        return new PluginStartupPageInfo
        {
          NavigationNodeName = NodeName.HPSureSense,
          Title = Properties.Resources.SureShield_Title,
          Info = Properties.Resources.SureShield_Info

        };
      }
    }

    #region Abstract Base Method Implementation
    /// <summary>
    /// Copies the page's current values into the dictionary under their keys. The *_invoker keys
    /// are never written here and keep whatever value they already had. If the cast returns null,
    /// or any getter throws, the error is logged and swallowed. Keys assigned before the failure
    /// stay updated.
    /// </summary>
    protected override void PopulatePluginDictionaryFromUI()
    {
      try
      {
        SureShield sureshield = navController.PageControls[0] as SureShield;
        pluginDictionary["protection"] = sureshield.Protection;
        pluginDictionary["ransom_service"] = sureshield.EnhancedThreatProtection;
        pluginDictionary["add_path_exclusion"] = sureshield.AddPathExclusion;
        pluginDictionary["delete_static_path_exclusion"] = sureshield.RemovePathExclusion;
        pluginDictionary["add_process_exclusion"] = sureshield.AddProcessExclusion;
        pluginDictionary["delete_static_process_exclusion"] = sureshield.RemoveProcessExclusion;
        pluginDictionary["cloud"] = sureshield.FileReputatioCloud;
        pluginDictionary["debug_logs"] = sureshield.DebugLogs;
        pluginDictionary["auto_updates"] = sureshield.AutomaticUpdates;
        pluginDictionary["notifications"] = sureshield.Notification;
        pluginDictionary["opt_in"] = sureshield.CustomerExperienceImprovement;
      }
      catch (Exception ex)
      {
        //log exception msg here.
        LogService.GetInstance().Error($"Failed to update the MIK SDK Sure Shield plugin properties dictionary data. Error Details: {(ex.Message.ToString())}");
      }

    }
    protected override void PopulateUIFromPluginDictionary(IPluginInformationManager plginInformationManager)
    {
      // Replaces the working dictionary with the manager's dictionary for this feature. Later
      // writes from the UI therefore land in that same dictionary.
      pluginDictionary = plginInformationManager[FeatureType.SurreShield];
      SureShield sureshield = navController.PageControls[0] as SureShield;
      // When keys are missing, the defaults and the loaded dictionary are both passed to
      // updateDictionaryData before any key is read. This runs ahead of the indexer reads below,
      // which would otherwise throw on a missing key.
      if (!PluginHelper.ValidateDictionaryData(pluginDefaultDictionary, pluginDictionary))
      {
        //log exception info here.
        LogService.GetInstance().Error($"MIK SDK Sure Shield plugin properties dictionary validation failed due to missing key-value pair.");
        PluginHelper.updateDictionaryData(pluginDefaultDictionary, pluginDictionary);
      }
      //populate on UI
      try
      {
        sureshield.Protection = pluginDictionary["protection"];
        sureshield.EnhancedThreatProtection = pluginDictionary["ransom_service"];
        // The path and process exclusions are merged into one list for display. After the merge,
        // the page cannot tell which source list an entry came from.
        sureshield.WhiteListFiles = GetAddRemoveWhiteListFiles(pluginDictionary["add_path_exclusion"],pluginDictionary["add_process_exclusion"]);
        sureshield.RemoveWhiteListFiles = GetAddRemoveWhiteListFiles(pluginDictionary["delete_static_path_exclusion"],pluginDictionary["delete_static_process_exclusion"]);
        // Each list box is bound to the list that was just built, so it shows exactly the entries
        // assigned to the page.
        sureshield.lbWhiteFiles.ItemsSource = sureshield.WhiteListFiles;
        sureshield.lbRemoveWhiteFiles.ItemsSource = sureshield.RemoveWhiteListFiles;
        sureshield.FileReputatioCloud = pluginDictionary["cloud"];
        sureshield.DebugLogs = pluginDictionary["debug_logs"];
        sureshield.AutomaticUpdates = pluginDictionary["auto_updates"];
        sureshield.Notification = pluginDictionary["notifications"];
        sureshield.CustomerExperienceImprovement = pluginDictionary["opt_in"];
      }
      catch (Exception ex)
      {
        //log exception msg here.
        LogService.GetInstance().Error($"Failed to fetch the MIK SDK Sure Shield plugin properties dictionary data. Error Details: {(ex.Message.ToString())}");
      }
    }
    /// <summary>
    /// Returns a new list holding the paths followed by the processes. For example, ["C:\\data"]
    /// and ["tool.exe"] give ["C:\\data", "tool.exe"]. The inputs are not changed. If either
    /// argument is null, Concat throws; the error is logged and an empty list is returned.
    /// </summary>
    private List<string> GetAddRemoveWhiteListFiles(List<string> pathList, List<string> processList)
    {
      List<string> WhiteListFiles = new List<string>();
      try
      {
        WhiteListFiles = pathList.Concat(processList).ToList<string>();
      }
      catch (Exception ex)
      {
        LogService.GetInstance().Error(string.Format("Failed to concat the lists."+ "{0}",ex.Message.ToString()));
      }
      return WhiteListFiles;
    }
    #endregion

    public override bool BiosPasswordRequired { get { return false; } }

    public override System.Drawing.Image PluginImage { get { return Properties.Resources.SureShield; } }
    public override string PluginTitle { get { return NodeName.HPSureSense; } }

    /// <summary>The current settings, refreshed from the page (the host reads SummaryPageData).</summary>
    public override Dictionary<string, object> SummaryDataDictionary
    {
      get
      {
        PopulatePluginDictionaryFromUI();
        return pluginDictionary;
      }
    }

    public override List<PluginSummaryData> SummaryPageData
    {
      get
      {
        // The dictionary is refreshed first so that it matches the values the summary reads from
        // the page.
        PopulatePluginDictionaryFromUI();
        SureShield SureShieldPage = navController.PageControls[0] as SureShield;
        return new List<PluginSummaryData>()
        {
          new PluginSummaryData()
          {
            // Each toggle row shows On only when the page value is exactly "enable". Any other
            // value, including "disable" or null, shows Off.
            SettingID = "opt_in",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.Customer_Exp_Impr_Text,
            SettingValue =SureShieldPage.CustomerExperienceImprovement== "enable" ? Properties.Resources.Content_On: Properties.Resources.Content_Off
          },
          new PluginSummaryData()
          {
            SettingID = "protection",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.ActivateSS_Text,
            SettingValue =SureShieldPage.Protection== "enable" ? Properties.Resources.Content_On: Properties.Resources.Content_Off
          },
          new PluginSummaryData()
          {
            SettingID = "notifications",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.Notifications_Text,
            SettingValue =SureShieldPage.Notification=="enable"? Properties.Resources.Content_On: Properties.Resources.Content_Off
          },
          new PluginSummaryData()
          {
            SettingID = "ransom_service",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.Enhanced_Threat_Protection_Text,
            SettingValue =SureShieldPage.EnhancedThreatProtection== "enable" ? Properties.Resources.Content_On: Properties.Resources.Content_Off
          },
          new PluginSummaryData()
          {
            SettingID = "cloud",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.File_Reputation_Cloud_Text,
            SettingValue = SureShieldPage.FileReputatioCloud =="enable"? Properties.Resources.Content_On: Properties.Resources.Content_Off
          },
          new PluginSummaryData()
          {
            SettingID = "auto_updates",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.Automatic_Updates_Text,
            SettingValue =SureShieldPage.AutomaticUpdates=="enable"? Properties.Resources.Content_On: Properties.Resources.Content_Off
          },
          new PluginSummaryData()
          {
            SettingID = "debug_logs",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.Debug_Logs_Text,
            SettingValue = SureShieldPage.DebugLogs=="enable"? Properties.Resources.Content_On: Properties.Resources.Content_Off
          },
          new PluginSummaryData()
          {
            SettingID = "add_path_exclusion",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.Add_Excluded_Files_Folders,
            SettingValue = SureShieldPage.AddedWhiteListFilesSummary
          },
          new PluginSummaryData()
          {
            SettingID = "add_path_exclusion",
            SettingGroupName = NodeName.HPSureSense,
            SettingName = Properties.Resources.Remove_Excluded_Files_Folders,
            SettingValue = SureShieldPage.RemoveWhiteListFilesSummary
          }

        };
      }

    }



    /// <summary>
    /// Every setting ID, whether listed or not, falls through to default and maps to the single
    /// Sure Sense node. This holds for the two exclusion rows, which share the ID
    /// "add_path_exclusion".
    /// </summary>
    public string GetTabPageTitleFromSettingID(string settingID)
    {
      switch (settingID)
            {
                case "cloud":
                case "debug_logs":
                case "auto_updates":
                case "protection":
                case "notifications":
                case "ransom_service":
                case "opt_in":
                case "add_path_exclusion":
                default:
                    return NodeName.HPSureSense;
            }
    }
  }
}
