/*
 * Supplies a base for deciding which Windows logon credentials a product offers, with every hook
 * virtual and given a neutral default so a derived class overrides only what it needs. Two public
 * lists hold the primary and auxiliary credential names. The defaults fill no list, add or remove
 * nothing, accept every entry and decline every reset.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Xml.Serialization;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public abstract class CredentialVisibility
    {
        // Contains credential visibility possibilities, such as PC password, PIN, etc.
        // Note that this is a preferable selection - when the user selects these items, 
        // they will be added to the AssignedCredentials collection
        public List<String> winLoginPolicyAuxiliaryCredentialsList;

        // Contains credential visibility possibilities, such as PC password, PIN, etc.
        // Note that this is a preferable selection - when the user selects these items,
        // they will be added to the AssignedCredentials collection
        public List<String> winLoginPolicyPrimaryCredentialsList;

        // This method starts detecting of auxiliary credentials,
        // possible setup of default values and adding them to the
        // available credentials collections or other initializations
        // if needed
        public virtual void InitializeLogonCredentials()
        {
            // Neither list has an initializer, so both stay null unless a derived class or other
            // code assigns them.
            return;
        }


        // Handles the event when the user selects/deselects a credential type.
        // Returns a list of newly added credentials, that
        // SmartCenter should add automatically to the credentials visibility policy
        public virtual void GetDisabledCredentials(List<string> selectedCredntialLst, out List<string> newlyAddedCreds)
        {
            // The out list must be assigned on every path; an empty list means nothing is added
            // automatically, and callers still get a non-null list.
            newlyAddedCreds = new List<string>();
            return;
        }
        public virtual void GetRemovedCredentials(string selectedCredntial, out List<string> newlyAddedCreds)
        {
            // As with selection, removal by default reports an empty, non-null list.
            newlyAddedCreds = new List<string>();
            return;
        }

        public virtual bool validateEntryToAdd(string alreadySelectedEntry, string newEntry)
        {
            // By default every new entry is accepted next to any existing one.
            return true;
        }
        public virtual bool ResetAvailableCredentials(string selectedCred, out List<string> lstofCredentials)
        {
            lstofCredentials = new List<string>();
            // Returning false says no reset happened, yet the out list is still assigned empty so
            // callers never see null.
            return false;
        }
    }

}
