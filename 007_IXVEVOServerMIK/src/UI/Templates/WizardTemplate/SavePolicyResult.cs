/*
 * Plain data holder pairing a success flag with a list of strings.
 */
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UI.Templates.WizardTemplate
{
    public class SavePolicyResult

    {
        public bool Success;
        /// <summary>
        /// Not initialized here, so it stays null unless assigned.
        /// </summary>
        public List<string> FailedPolicies;
    }
}
