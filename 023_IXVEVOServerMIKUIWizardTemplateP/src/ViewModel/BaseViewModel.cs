/*
 * Holds view models for the plain, ALT, CTRL and SHIFT programmable keys, fills them from a
 * Payload, and checks them before saving. PopulateViewModel asks GetURI for each key name. When a
 * "Website" action with a non-empty Uri is found, it replaces that key's view model with a new one
 * carrying the Uri and Guid. Otherwise the existing view model stays. PreSavePolicyErrorCheck
 * returns false with the first problem's resource message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Entities;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ViewModel
{
    public class BaseViewModel : ObservableViewModelBase
    {
        /// <summary>
        /// Each starts as an empty view model, so reading URL before PopulateViewModel never meets
        /// null.
        /// </summary>
        public ProgrammableKeyViewModel ProgrammableKeyViewModel { get; private set; } = new ProgrammableKeyViewModel();
        public ProgrammableKeyViewModel ALTProgrammableKeyViewModel { get; private set; } = new ProgrammableKeyViewModel();
        public ProgrammableKeyViewModel CTRLProgrammableKeyViewModel { get; private set; } = new ProgrammableKeyViewModel();
        public ProgrammableKeyViewModel SHIFTProgrammableKeyViewModel { get; private set; } = new ProgrammableKeyViewModel();
        public bool PreSavePolicyErrorCheck(out string message)
        {
            message = "";

            // Fails only when every key's URL is empty; one filled key passes this step.
            if (string.IsNullOrEmpty(this.ProgrammableKeyViewModel.URL) && string.IsNullOrEmpty(ALTProgrammableKeyViewModel.URL) && string.IsNullOrEmpty(CTRLProgrammableKeyViewModel.URL) && string.IsNullOrEmpty(SHIFTProgrammableKeyViewModel.URL))
            {
                message = Properties.Resources.EmptyProgrammableKeys;
                return false;
            }

            // A non-empty URLValidation, set by the URL setter from Common.ValidateURL, marks a
            // rejected URL; checks go plain, ALT, CTRL, SHIFT and only the first failure is
            // reported.
            if (!string.IsNullOrEmpty(this.ProgrammableKeyViewModel.URLValidation))
            {
                message = Properties.Resources.InvalidPKURL;
                return false;
            }

            if (!string.IsNullOrEmpty(ALTProgrammableKeyViewModel.URLValidation))
            {
                message = Properties.Resources.InvalidALTPKURL;
                return false;
            }

            if (!string.IsNullOrEmpty(CTRLProgrammableKeyViewModel.URLValidation))
            {
                message = Properties.Resources.InvalidCTRLPKURL;
                return false;
            }

            if (!string.IsNullOrEmpty(SHIFTProgrammableKeyViewModel.URLValidation))
            {
                message = Properties.Resources.InvalidSHIFTPKRUL;
                return false;
            }
            return true;
        }

        public void PopulateViewModel(Payload payload)
        {
            string guid;
            string uri = GetURI("Website", "PK", payload, out guid);
            if (!string.IsNullOrEmpty(uri))
            {
                // Setting URL in the initializer runs validation on the new view model; GUID keeps
                // the action's id.
                ProgrammableKeyViewModel = new ProgrammableKeyViewModel()
                {

                    URL = uri,
                    GUID = guid
                };
            }

            uri = GetURI("Website", "AltPK", payload, out guid);
            if (!string.IsNullOrEmpty(uri))
            {
                ALTProgrammableKeyViewModel = new ProgrammableKeyViewModel()
                {
                    URL = uri,
                    GUID = guid
                };
            }

            uri = GetURI("Website", "CtlPK", payload, out guid);
            if (!string.IsNullOrEmpty(uri))
            {
                CTRLProgrammableKeyViewModel = new ProgrammableKeyViewModel()
                {
                    URL = uri,
                    GUID = guid
                };
            }

            uri = GetURI("Website", "ShiftPK", payload, out guid);
            if (!string.IsNullOrEmpty(uri))
            {
                SHIFTProgrammableKeyViewModel = new ProgrammableKeyViewModel()
                {
                    URL = uri,
                    GUID = guid
                };
            }
        }

        /// <summary>
        /// Returns the Uri of the first action of the given type under the matching key, and its
        /// Guid through the out parameter. If the key, its list or the action is missing, both are
        /// empty strings. Example: "AltPK" with actions typed "App" then "Website" yields the
        /// Website action's Uri.
        /// </summary>
        private string GetURI(string actionType, string key, Payload payload, out string guid)
        {
            string uri = string.Empty;
            guid = string.Empty;

            // Only the first entry with this key is used; a later duplicate is ignored even if it
            // holds the action.
            List<ProgrammableKeyAction> action = payload.KeyList
                .Where(p => p.Key == key)
                .Select(p => p.ActionList).FirstOrDefault();

            if (action != null && action.Any())
            {
                ProgrammableKeyAction websiteAction = action.Where(a => a.Type == actionType).FirstOrDefault();
                if (websiteAction != null)
                {
                    guid = websiteAction.Guid;
                    return websiteAction.Uri;
                }
            }
            return uri;
        }
    }
}
