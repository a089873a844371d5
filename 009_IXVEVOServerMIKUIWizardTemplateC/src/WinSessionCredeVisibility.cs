/*
 * Supplies the Windows session page's factor picker with the credential names it may offer and the
 * ones to filter out. Each query method refills both inherited lists with the same nine names, so
 * every call starts from a fresh list. GetDisabledCredentials then drops the factor already picked
 * first, using validateEntryToAdd to decide when two names match.
 */
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public class WinSessionCredeVisibility : CredentialVisibility
    {
        // List of Credential options allowed to enable for Windows

        public override void InitializeLogonCredentials()
        {
            // A new list is built on each call rather than appended to, so repeated calls never
            // produce duplicate names.
            winLoginPolicyAuxiliaryCredentialsList = new List<string>();
            winLoginPolicyAuxiliaryCredentialsList.Add("Password");
            winLoginPolicyAuxiliaryCredentialsList.Add("Fingerprint");
            winLoginPolicyAuxiliaryCredentialsList.Add("Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Contactless Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Proximity Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Face");
            winLoginPolicyAuxiliaryCredentialsList.Add("Bluetooth");
            winLoginPolicyAuxiliaryCredentialsList.Add("PIN");

        }
        /// <summary>
        /// Not an override. Both query methods call it so the primary list is rebuilt alongside the
        /// auxiliary one.
        /// </summary>
        public void InitializePrimaryCredentials()
        {
            winLoginPolicyPrimaryCredentialsList = new List<string>();
            winLoginPolicyPrimaryCredentialsList.Add("Password");
            winLoginPolicyPrimaryCredentialsList.Add("Fingerprint");
            winLoginPolicyPrimaryCredentialsList.Add("Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Contactless Card");
            winLoginPolicyPrimaryCredentialsList.Add("Proximity Card");
            winLoginPolicyPrimaryCredentialsList.Add("Face");
            winLoginPolicyPrimaryCredentialsList.Add("Bluetooth");
            winLoginPolicyPrimaryCredentialsList.Add("PIN");

        }
        /// <summary>
        /// Returns the primary names that may still be chosen once a first factor is picked. For
        /// example, a selection of ["Face"] returns every name but "Face", eight in all. Only the
        /// first selected entry is compared.
        /// </summary>
        public override void GetDisabledCredentials(List<string> selectedCredntialLst, out List<string> newlyAddedCreds)
        {
            InitializeLogonCredentials();
            InitializePrimaryCredentials();

            newlyAddedCreds = new List<string>();
            List< string> selectedLst = new List<string>();
            // newlyAddedCreds is assigned before this early return because an out parameter must
            // be set on every path. An empty selection therefore yields an empty list.
            if (selectedCredntialLst.Count == 0)
            {
                return;
            }
            string alreadySelected = selectedCredntialLst[0];
            foreach (string item in winLoginPolicyPrimaryCredentialsList)
            {
                if (validateEntryToAdd(item, alreadySelected) == true)
                {
                    selectedLst.Add(item);
                }
            }
            newlyAddedCreds = selectedLst;
        }
        /// <summary>
        /// Returns the auxiliary names that are missing from the primary list. Both lists are
        /// filled with the same nine names here, so the result is empty. The string argument is not
        /// read.
        /// </summary>
        public override void GetRemovedCredentials(string selectedCredntial, out List<string> newlyAddedCreds)
        {
            InitializeLogonCredentials();
            InitializePrimaryCredentials();
            newlyAddedCreds = new List<string>();
            List<string> selectedLst = new List<string>();
            
            foreach (string item in winLoginPolicyAuxiliaryCredentialsList)
            {
                if (!winLoginPolicyPrimaryCredentialsList.Contains(item))
                {
                    newlyAddedCreds.Add(item);
                }
            }
        }
        /// <summary>
        /// String.Equals is ordinal and case sensitive, so "pin" and "PIN" count as different.
        /// Swapping the two arguments gives the same result.
        /// </summary>
        public override bool validateEntryToAdd(string alreadySelectedEntry, string newEntry)
        {
            //if same credential selected for both Primary & Secondary, return false
            if (alreadySelectedEntry.Equals(newEntry))
            {
                return false;
            }
            return true;
        }
    }
}
