/*
 * Works out which credentials a Windows logon policy offers after earlier picks. It keeps two name
 * lists: an auxiliary list that starts with the "No credential at all" placeholder and includes
 * PIN and Proximity Card, and a primary list without those. The Initialize methods rebuild both
 * lists from scratch, and GetDisabledCredentials and GetRemovedCredentials call them first.
 * ResetAvailableCredentials reads the primary list without rebuilding it, so it relies on one of
 * those calls having run earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public class WinLogonCredentialVisibility : CredentialVisibility
    {
        public override void InitializeLogonCredentials()
        {
            // A fresh list is created on every call, so repeated calls never duplicate names.
            winLoginPolicyAuxiliaryCredentialsList = new List<string>();
            winLoginPolicyAuxiliaryCredentialsList.Add("No credential at all");
            winLoginPolicyAuxiliaryCredentialsList.Add("Password");
            winLoginPolicyAuxiliaryCredentialsList.Add("Fingerprint");
            winLoginPolicyAuxiliaryCredentialsList.Add("Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Contactless Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Proximity Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Face");
            winLoginPolicyAuxiliaryCredentialsList.Add("Bluetooth");
            winLoginPolicyAuxiliaryCredentialsList.Add("PIN");  
        }

        public void InitializePrimaryCredentials()
        {
            winLoginPolicyPrimaryCredentialsList = new List<string>();
            winLoginPolicyPrimaryCredentialsList.Add("Password");
            winLoginPolicyPrimaryCredentialsList.Add("Fingerprint");
            winLoginPolicyPrimaryCredentialsList.Add("Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Contactless Card");
            winLoginPolicyPrimaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Face");
            winLoginPolicyPrimaryCredentialsList.Add("Bluetooth");
        }
        /// <summary>
        /// Gathers the choices for every selected credential into one list. Bluetooth adds only
        /// PIN, "Spare Key" adds only the placeholder, and any other name adds every primary
        /// credential except itself, followed by PIN and Proximity Card. Selecting Password alone
        /// gives Fingerprint, Smart Card, Contactless Card, Virtual Smart Card, Face, Bluetooth,
        /// PIN, Proximity Card. An empty selection gives an empty list.
        /// </summary>
        public override void GetDisabledCredentials(List<string> selectedCredntialLst, out List<string> newlyAddedCreds)
        {
            //Initilalize Logon authentic strings
            InitializeLogonCredentials();
            InitializePrimaryCredentials();

            List<string> tmpList = new List<string>();
           
            foreach (string current in selectedCredntialLst)
            {
                newlyAddedCreds = new List<string>();
                
                //If user selcted blue tooth for open gate 
                if ("Bluetooth" == current)
                {
                    foreach (string currentLogin in winLoginPolicyAuxiliaryCredentialsList)
                    {
                        if (validateEntryToAdd(currentLogin, current))
                        {
                            //Pin is the only other auth type for Windows Logon when BlueTooth == auth type
                            if (currentLogin == "PIN")
                            {
                                tmpList.Add(currentLogin);
                            }
                        }
                    }

                    // Stops only when Bluetooth is the first pick. A later Bluetooth keeps the
                    // loop going, and PIN and Proximity Card are still appended for it.
                    if (selectedCredntialLst[0] == "Bluetooth")
                    {
                        //Bluetooth consumes the whole list so return immediately
                        break;
                    }
                }

                else if ("Spare Key" == current)
                {
                    foreach (string currentLogin in winLoginPolicyAuxiliaryCredentialsList)
                    {
                        if (currentLogin == "No credential at all")
                        {
                            tmpList.Add(currentLogin); 
                        }
                    }

                    if (selectedCredntialLst[0] == "Spare Key")
                    {
                        //Spare Key consumes the whole list so return immediately
                        break;
                    }
                }
                else
                {
                    foreach (string currentLogin in winLoginPolicyPrimaryCredentialsList)
                    {                       
                        if ("Spare Key" != currentLogin)
                        {
                            // validateEntryToAdd excludes only the credential being processed, so
                            // a name never offers itself.
                            if (validateEntryToAdd(currentLogin, current))
                            {                              
                                tmpList.Add(currentLogin);
                            }
                        }
                    }
                }

                //Spare Key credential always becomes the only option
                if ("Spare Key" == current)
                {
                    // Any Spare Key pick ends the loop before PIN or Proximity Card is added for
                    // it, so a selection starting with Spare Key yields only the placeholder.
                    break;
                }
                else
                {
                    //Always add Support Credential - PIN
                    if(!tmpList.Contains("PIN"))
                        tmpList.Add("PIN");

                    //Add Proximity Card as a credential
                  if (!tmpList.Contains("Proximity Card"))
                      tmpList.Add("Proximity Card");

                }

                newlyAddedCreds = tmpList;

  
            }
            // Distinct is needed because each selected name appends its own full set; for example,
            // Password and Fingerprint both add Smart Card.
            newlyAddedCreds = tmpList.Distinct().ToList();
        }

        /// <summary>
        /// Returns the auxiliary-only names, leaving out those in the primary list and the
        /// placeholder. With the lists as built, that is Proximity Card, then PIN.
        /// </summary>
        public override void GetRemovedCredentials(String selectedCredntial, out List<string> newlyAddedCreds)
        {
            //Initilalize Logon authentic strings
            InitializeLogonCredentials();
            InitializePrimaryCredentials();

            newlyAddedCreds = new List<string>();

            //Add only authentic from Auxcredential but not in primary credential list as we are removing only selected credential
            foreach (string currentLogin in winLoginPolicyAuxiliaryCredentialsList)
            {
                if (!winLoginPolicyPrimaryCredentialsList.Contains(currentLogin) && currentLogin != "No credential at all")
                {
                    newlyAddedCreds.Add(currentLogin);                   
                }                        
            }

        }

        

        /// <summary>
        /// For PIN or Proximity Card, copies the current primary list and returns true. Any other
        /// name gets an empty list and false.
        /// </summary>
        public override bool ResetAvailableCredentials(String selectedCred, out List<string> lstofCredentials)
        {
            lstofCredentials = new List<string>();

            if ((selectedCred == "PIN" || selectedCred == "Proximity Card"))
            {
                foreach (string currentLogin in winLoginPolicyPrimaryCredentialsList)
                {
                    lstofCredentials.Add(currentLogin);
                }

                return true;
            }

            return false;

        }

        /// <summary>
        /// String.Equals is ordinal and case-sensitive, so names that differ only in case count as
        /// different and are allowed.
        /// </summary>
        public override bool validateEntryToAdd(String alreadySelectedEntry, string newEntry)
        {
            if (alreadySelectedEntry.Equals(newEntry))
            {
                return false;
            }

            return true;
        }


    }
}
