/*
 * Wizard plugin for the Power Management policy, with one Peak Shift page. Its data sits in a
 * dictionary under the "PeakPower" key as JSON. PopulateUIFromPluginDictionary takes the feature's
 * dictionary from the information manager, passes it with the defaults to
 * PluginHelper.updateDictionaryData and loads the page. PopulatePluginDictionaryFromUI writes the
 * page back as JSON. The summary views read the page and build one row per selected day, plus one
 * row for the shift-to-AC value.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Power Management (Peak Shift) policy wizard: one page, saved as the "PeakPower" JSON that SDKCore's
    /// power-management plugin reads.
    /// </summary>
    public class PowerManagementUI2 : TabbedPluginUIBase2, ISummaryViewEditHandler
    {
        private const string PageTitle = "Peak Shift";
        private const FeatureType featureType = FeatureType.POWER_MGMT_POLICY;

        private Dictionary<string, object> pluginDictionary = new Dictionary<string, object>();
        /// <summary>
        /// Holds the JSON of an empty policy with every day null: FromJson(null) marks each day
        /// unselected, and ToJson then drops each unselected day.
        /// </summary>
        private readonly Dictionary<string, object> pluginDefaultDictionaryData = new Dictionary<string, object>
        {
            { PeakShiftSettings.PeakPowerKey, PeakShiftSettings.ToJson(PeakShiftSettings.FromJson(null)) }
        };

        public PowerManagementUI2()
        {
            isRevokeSupported = true;
            navController = new NavigationController2();
            navController.Nodes.Add(new NavigationNode2
            {
                Parent = null,
                Children = null,
                Title = PageTitle,
                Icon = IXVEVO.Server.MIK.UI.Properties.Resources.power_management_icon,
                PageControl = new PeakShiftPage()
            });
            // The manager gets the defaults and the local dictionary. The constructor then loads
            // the page, which works only because navController already holds the PeakShiftPage
            // that Page reads.
            pluginInfoManager = new CommonInformationManager(featureType, pluginDefaultDictionaryData);
            pluginInfoManager.SetDictionary(pluginDictionary, featureType);
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;
            PopulateUIFromPluginDictionary(pluginInfoManager);
        }

        /// <summary>
        /// Index 0 is the only page added; the as-cast gives null if it is not a PeakShiftPage.
        /// </summary>
        private PeakShiftPage Page => navController.PageControls[0] as PeakShiftPage;

        public override bool BiosPasswordRequired => false;

        public override Image PluginImage => IXVEVO.Server.MIK.UI.Properties.Resources.power_management_icon;

        public override string PluginTitle => "Power Management";

        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                // Refreshes pluginDictionary from the page first, then returns a new dictionary,
                // so adding or removing keys in the result leaves pluginDictionary unchanged.
                PopulatePluginDictionaryFromUI();
                return new Dictionary<string, object>(pluginDictionary);
            }
        }

        public override List<WPFUserControls.PluginSummaryData> SummaryPageData
        {
            get
            {
                PeakPower peakPower = Page.PeakPower;
                List<WPFUserControls.PluginSummaryData> rows = new List<WPFUserControls.PluginSummaryData>();
                foreach (string day in PeakShiftSettings.Days)
                {
                    Datetime span = PeakShiftSettings.GetDay(peakPower.PeakShiftTimeSpans, day);
                    // Relies on every day having an entry, as FromJson provides; a null day would
                    // throw here.
                    if (span.Selected)
                    {
                        // E.g. Monday with 08:00 and 17:00 gives a row titled "Monday" with the
                        // value "08:00 - 17:00".
                        rows.Add(new WPFUserControls.PluginSummaryData(day, PageTitle, day, span.StartTime + " - " + span.StopTime));
                    }
                }
                rows.Add(new WPFUserControls.PluginSummaryData("ShiftToACPower", PageTitle, "Shift to AC power", peakPower.ShiftToACPower));
                return rows;
            }
        }

        protected override void PopulatePluginDictionaryFromUI()
        {
            // Reading Page.PeakPower also copies the Shift to AC text into the object before it is
            // serialized.
            pluginDictionary[PeakShiftSettings.PeakPowerKey] = PeakShiftSettings.ToJson(Page.PeakPower);
        }

        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            // Switches to the dictionary the manager returns for this feature, which later writes
            // from the UI also use.
            pluginDictionary = pluginInformationManager[featureType];
            PluginHelper.updateDictionaryData(pluginDefaultDictionaryData, pluginDictionary);
            try
            {
                // A missing key throws KeyNotFoundException, and bad JSON throws from the
                // serializer. Both are logged, and the page keeps the policy it had.
                Page.PeakPower = PeakShiftSettings.FromJson(pluginDictionary[PeakShiftSettings.PeakPowerKey] as string);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Failed to read the MIK SDK Power Management plugin properties dictionary data.", ex);
            }
        }

        public string GetTabPageTitleFromSettingID(string settingID)
        {
            // Every setting belongs to the single page, so the ID is not looked at.
            return PageTitle;
        }
    }
}
