/*
 * String constants that name feature settings and their enable/disable values, gathered in one
 * place so callers do not retype the literals. The four exclusion keys here are the same strings
 * the information manager decodes from Base64 XML into path lists after retrieval.
 */
using System.Resources;
using IXVEVO.Server.MIK.Logger;
using System.Windows;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Controls;
using IXVEVO.Server.MIK.UIWizardTemplate;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Runtime.Remoting.Lifetime;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureShield
{
    #region Common
    internal class SettingName
    {
        public const string Protection = "protection";
        public const string RansomService = "ransom_service";

        /// <summary>
        /// The delete keys carry a "static" part that the add keys lack, so a delete key cannot be
        /// built by swapping the "add" prefix of its add counterpart.
        /// </summary>
        public const string AddPathExclusionInvoker = "add_path_exclusion_invoker";
        public const string DeletePathExclusionInvoker = "delete_static_path_exclusion_invoker";

        public const string AddProcessExclusionInvoker = "add_process_exclusion_invoker";
        public const string DeleteProcessExclusionInvoker = "delete_static_process_exclusion_invoker";

        /// <summary>
        /// After SureShieldInformationManager.RetrievePolicy runs, these four keys hold a
        /// List&lt;string&gt; in the stored dictionary, not the encoded string they arrive as.
        /// </summary>
        public const string AddPathExclusion = "add_path_exclusion";
        public const string DeletePathExclusion = "delete_static_path_exclusion";

        public const string AddProcessExclusion = "add_process_exclusion";
        public const string DeleteProcessExclusion = "delete_static_process_exclusion";

        /// <summary>
        /// Each of the five toggle settings in this group has a matching key ending in "_invoker"
        /// below it.
        /// </summary>
        public const string FileReputationCloud = "cloud";
        public const string AutomaticUpdates = "auto_updates";
        public const string DebugLogs = "debug_logs";
        public const string Notifications = "notifications";
        public const string CustomerExperienceImprovement = "opt_in";
        public const string FileReputationCloudInvoker = "cloud_invoker";
        public const string AutomaticUpdatesInvoker = "auto_updates_invoker";
        public const string DebugLogsInvoker = "debug_logs_invoker";
        public const string NotificationsInvoker = "notifications_invoker";
        public const string CustomerExperienceImprovementInvoker = "opt_in_invoker";
    }
    #endregion Common
    
    #region CommonIntfImplHelper
    /// <summary>
    /// Only two values are defined, both lowercase: "enable" and "disable".
    /// </summary>
    internal class SettingValue
    {
        public const string Enable = "enable";
        public const string Disable = "disable";
    }
    #endregion CommonIntfImplHelper
}
