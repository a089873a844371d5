using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UIControls = IXVEVO.Server.MIK.UI.Controls;
using UIProp = IXVEVO.Server.MIK.UI.Properties;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// The user interface for the client security plugin. This derives from TabbedPluginUIBase2
    /// because all plugins have at least one tab.
    /// </summary>
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        //form pages
        private AdvancedOptionsPage2 advPage;
        private AuthenticationPage2 authPage;
        private WindowsLogonPage2 wlPage;
        private WindowsSessionPage2 wsPage;
        private SecurityProvisioningPage spPage;
        private PlatformRecovery recoveryPage;
        private HEPPage hepPage;

        /// <summary>
        /// Is the P21 Deprovisioned value set to true.
        /// </summary>
        private bool p21Deprovisioned = false;

        private MIKCore mikCoreObj;
        private const string ENABLED = "Enabled";
        private const string DISABLED = "Disabled";
        private const string DefaultScheduleHourAndMinuteFormat = "00.##";
        private const string Am = "AM";
        private const string Pm = "PM";

        /// <summary>
        /// Gets or sets the WindowsLogonData data.
        /// </summary>
        /// <value>
        /// The windows logon feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData WindowsLogonData { get; set; }

        /// <summary>
        /// Gets or sets the POWER ON auth feature data.
        /// </summary>
        /// <value>
        /// The POWER ON auth feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData PowerOnAuth { get; set; }

        /// <summary>
        /// Gets or sets the One Step Logon feature data.
        /// </summary>
        /// <value>
        /// The one step logon feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData OneStepLogon { get; set; }

        /// <summary>
        /// Gets or sets the Password Manager feature data.
        /// </summary>
        /// <value>
        /// The password manager feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData PasswordManager { get; set; }

        /// <summary>
        /// Gets or sets the Spare Key feature data.
        /// </summary>
        /// <value>
        /// The spare key feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData SpareKey { get; set; }

        /// <summary>
        /// Gets or sets the PIN Option feature data.
        /// </summary>
        /// <value>
        /// The PIN option feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData pinOptionFG { get; set; }

        /// <summary>
        /// Gets or sets the Finger Print 1 feature data.
        /// </summary>
        /// <value>
        /// The first finger print feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData fingerPrintFG1 { get; set; }


        /// <summary>
        /// Gets or sets the Finger Print 2 feature data.
        /// </summary>
        /// <value>
        /// The second finger print feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData fingerPrintFG2 { get; set; }

        /// <summary>
        /// Gets or sets the Smart Card feature data.
        /// </summary>
        /// <value>
        /// The smart card feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData smartCardFG { get; set; }

        /// <summary>
        /// Gets or sets the Bypass attempts data.
        /// </summary>
        /// <value>
        /// The bypass attempts feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData ByPassAttempts { get; set; }

        /// <summary>
        /// Gets or sets the Bypass groups data.
        /// </summary>
        /// <value>
        /// The bypass groups feature data.
        /// </value>
        public WPFUserControls.Helper.FeatureGroupData ByPassGroups { get; set; }

        /// <inheritdoc/>
        public override bool BiosPasswordRequired
        {
            get { return true; }
        }

        /// <inheritdoc/>
        public override string BaselineBiosPassword
        {
            set
            {
                FeatureType foundFeature = FeatureType.unknown;
                try
                {
                    foreach (FeatureType feature in this.SupportedFeatureList)
                    {
                        if (feature == FeatureType.PasswordManager ||
                            feature == FeatureType.SingleSignOn ||
                            feature == FeatureType.SpareKey)
                        {
                            foundFeature = feature;
                            Dictionary<string, Object> temp = pluginInfoManager[foundFeature];
                            if (temp != null)
                            {
                                pluginInfoManager[foundFeature]["withPassword"] = value;
                                pluginInfoManager[foundFeature]["withPasswordPlainText"] = value;
                            }
                        }
                    }
                }
                catch
                {
                    return;
                }
            }
        }

        /// <inheritdoc/>
        public override System.Drawing.Image PluginImage
        {
            get
            {
                return UIProp.Resources.csm_icon3;
            }
        }

        /// <inheritdoc/>
        public override string PluginTitle
        {
            get
            {
                return @"IXVEVO Client Security Suite";
            }
        }
    }
}
