/*
 * Builds the overview page for one admin console scope node and turns its Create and Edit links
 * into policy wizards. When initialization ends, EndInit creates the view control, hooks its two
 * link events to this controller, picks a description resource by the scope node's display name
 * and sets the control as the page content. Both click handlers switch on that same display name
 * to build a page key of the form "page name,mode", then open a wizard with that key and the
 * console's connection manager. Each of the three switches keeps its own list of names, so a name
 * works only where it is listed.
 */
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.AdminConsole.Views.Common;
using System;
using System.Windows;

namespace IXVEVO.Server.MIK.UI.ConsoleView
{
    /// <summary>
    ///   The class defining controller for includes Console view type
    /// </summary>
    public class ConsoleController : OverviewControllerBase
    {

        /// <summary>
        /// Called when initialization of the view is about to begin.
        /// </summary>
        public override void BeginInit()
        {
            // Only hands off to the base class; nothing here reads the scope node yet, so
            // name-based lookups wait for EndInit.
            base.BeginInit();
        }

        /// <summary>
        ///   Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///   Gets or sets the display description.
        /// </summary>
        public string DisplayDescription { get; set; }

        /// <summary>
        ///   This gets called to create the instance of view control.
        /// </summary>
        public override void EndInit()
        {
            // Runs the base end-of-init first, so ScopeNode and ConnectionManager are in place
            // before the name switches below use them.
            base.EndInit();

            // A new control is made on each EndInit, and its handlers are bound to this controller
            // instance.
            MIKConsoleViewControl control = new MIKConsoleViewControl();

            //adding the events
            control.CreatePolicyButtonClicked += ConsoleViewCtrl_CreatePolicyButtonClicked;
            // Both events must be hooked before the control is shown; the control raises them
            // without a null check, so a click with no subscriber would throw.
            control.EditPolicyButtonClicked += ConsoleViewCtrl_EditPolicyButtonClicked;

            // Must run before PluginDescription is set below, since it fills DisplayDescription
            // from the scope node name.
            GetDispalyNameAndDisplayDescription();

            // The heading comes straight from the scope node, not from the DisplayName property.
            control.PluginName = ScopeNode.DisplayName;
            // If the name matched no case, DisplayDescription keeps whatever it held before, which
            // is null on a fresh controller.
            control.PluginDescription = DisplayDescription;

            // Setting Content is what shows the built control in the overview page.
            this.Content = control;

        }

        /// <summary>
        /// Matches the scope node's display name exactly and case-sensitively against fixed labels
        /// and stores the matching resource string; a name with no case leaves DisplayDescription
        /// unchanged.
        /// </summary>
        private void GetDispalyNameAndDisplayDescription()
        {
            switch(ScopeNode.DisplayName)
            {
                case "BIOS Configuration":
                    DisplayDescription = Properties.Resources.BCUPluginDesc;
                    break;
                case "Microsoft Device Guard":
                    DisplayDescription = Properties.Resources.DeviceGuardPluginDesc;
                    break;
                case "Sure Start":
                    DisplayDescription = Properties.Resources.SureStartInfo_Label;
                    break;
                case "Sure View":
                    DisplayDescription = Properties.Resources.HPSureVIew_Desc;
                    break;
                case "Sure Click":
                    DisplayDescription = Properties.Resources.SureClickPluginDesc;
                    break;
                case "Client Security":
                    DisplayDescription = Properties.Resources.CSM_Info;
                    break;
                case "TPM Firmware Update":
                    DisplayDescription = Properties.Resources.HPTPM_Info;
                    break;
                case "BIOS Authentication":
                    DisplayDescription = Properties.Resources.BiosPasswordPluginDesc;
                    break;
                case "Velocity":
                    DisplayDescription = Properties.Resources.VelocityDescription;
                    break;
                case "Power Management":
                    DisplayDescription = Properties.Resources.PowerMgmtPluginDesc;
                    break;
                case "Collaboration Keyboard":
                    DisplayDescription = Properties.Resources.CKInfo;
                    break;
                case "Audio":
                    DisplayDescription = Properties.Resources.HPAudio_Desc;
                    break;
                case "Image Assistant":
                    DisplayDescription = Properties.Resources.SureClickPluginDesc;
                    break;
                case "Sure Sense":
                    DisplayDescription = Properties.Resources.SureShield_Desc;
                    break;
                case "Programmable Key":
                    DisplayDescription = Properties.Resources.ProgrammableKeyDesc;
                    break;
                case "Presence Aware":
                    DisplayDescription = Properties.Resources.PresenceAwareDesc;
                    break;
                case "Z Light Studio":
                    DisplayDescription=Properties.Resources.ZLightStudioDescription;
                    break;
            }
        }

        /// <summary>
        /// Raised by the control's Edit link; maps the scope node name to a wizard page key ending
        /// in ",Edit" and opens that wizard.
        /// </summary>
        private void ConsoleViewCtrl_EditPolicyButtonClicked(object sender, EventArgs e)
        {
            string PageToLoad;

            // For example, "Sure Start" gives the key "Sure Start,Edit"; the page part before the
            // comma does not always repeat the node label.
            switch(ScopeNode.DisplayName)
            {
                case "BIOS Configuration":
                    PageToLoad = "BIOS Configuration,"+"Edit";
                    break;
                case "Microsoft Device Guard":
                    // Here the label "Microsoft Device Guard" maps to the shorter page name
                    // "Device Guard".
                    PageToLoad = "Device Guard,"+"Edit";
                    break;
                case"Sure Start":
                    PageToLoad = "Sure Start,"+"Edit";
                    break;
                case"Sure View":
                    PageToLoad = "Sure View,"+"Edit";
                    break;
                case "Sure Click":
                    PageToLoad = "Sure Click,"+"Edit";
                    break;
                case "Client Security":
                    PageToLoad = "Client Security,"+"Edit";
                    break;
                case "Device Access Manager":
                    PageToLoad = "Device Access Manager,"+"Edit";
                    break;
                case"TPM Firmware Update":
                    PageToLoad = "Trusted Platform Module,"+"Edit";
                    break;
                case "BIOS Authentication":
                    PageToLoad = "BIOS Password,"+"Edit";
                    break;
                case "Velocity":
                    PageToLoad = "Velocity,"+"Edit";
                    break;
                case "Power Management":
                    PageToLoad = "Power Management,"+"Edit";
                    break;
                case "Collaboration Keyboard":
                    PageToLoad = "Collaboration Keyboard,"+"Edit";
                    break;
                case"Audio":
                    PageToLoad = "Audio,"+"Edit";
                    break;
                case"Image Assistant":
                    PageToLoad = "Image Assistant,"+"Edit";
                    break;
                case "Sure Sense":
                    PageToLoad = "Sure Sense,"+"Edit";
                    break;
                case "Programmable Key":
                    PageToLoad = "Programmable Key,"+"Edit";
                    break;
                case"Presence Aware":
                    PageToLoad = "Time Of Flight,"+"Edit";
                    break;
                case "Z Light Studio":
                    PageToLoad = "Z Light Studio,"+"Edit";
                    break;
                default:
                    // Any other name opens no wizard; returning here also keeps PageToLoad from
                    // being read while unassigned.
                    return;
            }

            //open the wizard
            System.Windows.Forms.Control editPolicyWizard = new IXVEVO.Server.MIK.UI.Templates.WizardTemplate.WizardTemplate2(this.ConnectionManager, PageToLoad);
            // A new wizard is created and shown on every click, so repeated clicks open separate
            // windows.
            editPolicyWizard.Show();
            // Brings the new wizard to the front of the z-order so it is not left behind the
            // console.
            editPolicyWizard.BringToFront();
        }

        /// <summary>
        /// Raised by the control's Create link; builds a key ending in ",Create" in the same way as
        /// the Edit handler and opens the wizard.
        /// </summary>
        private void ConsoleViewCtrl_CreatePolicyButtonClicked(object sender, EventArgs e)
        {
            string PageToLoad;

            switch(ScopeNode.DisplayName)
            {
                case "BIOS Configuration":
                    PageToLoad = "BIOS Configuration,"+"Create";
                    break;
                case "Microsoft Device Guard":
                    PageToLoad = "Device Guard,"+"Create";
                    break;
                case"Sure Start":
                    PageToLoad = "Sure Start,"+"Create";
                    break;
                case"Sure View":
                    PageToLoad = "Sure View,"+"Create";
                    break;
                case "Sure Click":
                    PageToLoad = "Sure Click,"+"Create";
                    break;
                case "Client Security":
                    PageToLoad = "Client Security,"+"Create";
                    break;
                case "Device Access Manager":
                    PageToLoad = "Device Access Manager,"+"Create";
                    break;
                case"TPM Firmware Update":
                    PageToLoad = "Trusted Platform Module,"+"Create";
                    break;
                // "WorkWise" is listed only in this switch, so for that node only Create opens a
                // wizard, using the page name "Work Wise".
                case "WorkWise":
                    PageToLoad = "Work Wise,"+"Create";
                    break;
                case "BIOS Authentication":
                    PageToLoad = "BIOS Password,"+"Create";
                    break;
                case"Velocity":
                    PageToLoad = "Velocity,"+"Create";
                    break;
                case "Power Management":
                    PageToLoad = "Power Management,"+"Create";
                    break;
                case "Collaboration Keyboard":
                    PageToLoad = "Collaboration Keyboard,"+"Create";
                    break;
                case "Audio":
                    PageToLoad = "Audio,"+"Create";
                    break;
                case "Image Assistant":
                    PageToLoad = "Image Assistant,"+"Create";
                    break;
                case"Sure Sense":
                    PageToLoad = "Sure Sense,"+"Create";
                    break;
                case "Programmable Key":
                    PageToLoad = "Programmable Key,"+"Create";
                    break;
                case "Presence Aware":
                    PageToLoad = "Time Of Flight,"+"Create";
                    break;
                case "Z Light Studio":
                    PageToLoad = "Z Light Studio,"+"Create";
                    break;
                default:
                    // Names not listed open nothing, the same as in the Edit handler.
                    return;
            }

            //open the wizard
            System.Windows.Forms.Control createPolicyWizard = new IXVEVO.Server.MIK.UI.Templates.WizardTemplate.WizardTemplate2(this.ConnectionManager, PageToLoad);
            // The wizard gets the same connection manager as this controller, plus the "page
            // name,Create" key, for example "BIOS Password,Create" for "BIOS Authentication".
            createPolicyWizard.Show();
            createPolicyWizard.BringToFront();
        }

    }
}
