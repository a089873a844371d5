/*
 * Lets the user pick the configuration baseline a policy goes into. SelectBaseline shows
 * SelectBaselineDialog modally, filtered for the feature: in create mode it lists the baselines
 * that do not hold the feature's policy yet and offers to create an empty one; otherwise it lists
 * the baselines that hold it. The result is the baseline the dialog ends with (picked, just created,
 * or remembered), or null when none.
 */
using IXVEVO.Server.MIK.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.MIK.UI
{
    public static class BaselineUIHelper
    {
        /// <summary>
        /// The dialog gets its own MIKCore from the connection (objMIKCore is the caller's, for the
        /// same site); createMode is the dialog's policyPresent flag.
        /// </summary>
        public static BaselineConfigurationItem SelectBaseline(ConnectionManagerBase connectionManager, MIKCore objMIKCore, FeatureType featureType, bool createMode)
        {
            using (SelectBaselineDialog dialog = new SelectBaselineDialog(connectionManager, featureType, createMode))
            {
                dialog.ShowDialog();
                return dialog.SelectdBaseline;
            }
        }
    }
}
