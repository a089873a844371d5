/*
 * Hosts a single wizard page that edits four programmable-key URLs: the plain, Alt, Ctrl and Shift
 * keys. The constructor builds the navigation node for that page, fills the settings dictionary
 * from it, and hands the defaults and the live dictionary to a CommonInformationManager. Saving
 * works through PopulatePluginDictionaryFromUI, which turns the page's BaseViewModel into a JSON
 * payload stored under one dictionary key. Loading works through PopulateUIFromPluginDictionary,
 * which takes the manager's dictionary and decodes that entry as base64 UTF-16 JSON into a new
 * view model. Both summary properties refresh the dictionary before they read the model.
 * PostValidate hands navigation checks to the view model.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.SDKCore.Helper;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Entities;
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Controls;
using WPFUserControls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey
{
    /// <summary>
    /// MIK SDK ProgrammableKey Component Plugin
    /// </summary>
    public sealed class ProgrammableKey : TabbedPluginUIBase2, ISummaryViewEditHandler, ITabPageNavigationNotifier
    {
        #region MIK
        /// <summary>
        /// Live settings. It has one entry, the payload under "ProgrammableKeysPayload", and is
        /// replaced by the manager's dictionary when the page is loaded from stored data.
        /// </summary>
        private Dictionary<string, object> _pluginDictionary;
        /// <summary>
        /// Holds the single expected key with an empty-string default. It seeds the manager and is
        /// used to detect and fill missing keys on load.
        /// </summary>
        private Dictionary<string, object> _pluginDefaultDictionaryData;

        #region ISummaryViewEditHandler
        /// <summary>
        /// Method gets the Embedded TabPage Title from Setting ID
        /// </summary>
        /// <param name="settingID"> </param>
        /// <returns></returns>
        string ISummaryViewEditHandler.GetTabPageTitleFromSettingID(string settingID)
        {
            // Every setting ID maps to the same title because the plugin has only one page.
            return Properties.Resources.ProgrammableKey;
        }
        #endregion

        //Plugin Constructor
        public ProgrammableKey()
        {
            _pluginDictionary = new Dictionary<string, object>();
            _pluginDefaultDictionaryData = new Dictionary<string, object>();
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver.CurrentDomain_AssemblyResolve;
            //Initialize Dictionary to save and retrieve data.
            _pluginDefaultDictionaryData.Add(Constants.PAYLOAD_PROGRAMMABLE_KEY, string.Empty);

            isRevokeSupported = true;

            //Create instance of Navigation Controller for the plugin
            navController = new NavigationController2();

            //Navigation Node Creation
            //Outer node
            var ProgrammableKeyNode = new NavigationNode2 { Parent = null, Children = null };
            ProgrammableKeyNode.Title = Properties.Resources.ProgrammableKey;
            ProgrammableKeyNode.Icon = Properties.Resources.PK_White ;
            // All other members read this page back as navController.PageControls[0] and cast it
            // to ProgrammableKeyUI. If that cast fails, they return empty results or refuse
            // navigation.
            ProgrammableKeyNode.PageControl = new ProgrammableKeyUI();
            //Add the navigation node to Navigation controller node
            navController.Nodes.Add(ProgrammableKeyNode);

            // Runs before the manager exists, so the dictionary already holds the payload key. If
            // the page has no BaseViewModel yet, that entry is an empty string.
            PopulatePluginDictionaryFromUI();
            // The manager gets the defaults first, then the live dictionary. From here on, changes
            // reported by the manager reach the FeatureDictionaryChanged handler.
            pluginInfoManager = new CommonInformationManager(FeatureType.ProgrammableKeys, _pluginDefaultDictionaryData);
            pluginInfoManager.SetDictionary( _pluginDictionary, FeatureType.ProgrammableKeys);
            // Register for feature dictionary changed event
            pluginInfoManager.FeatureDictionaryChanged += this.FeatureDictionaryChanged;
        }

        /// <summary>
        /// Getter to Fetch the current Plugin Image
        /// </summary>
        public override System.Drawing.Image PluginImage
        {
            get
            {
                //Return the plugin image object
                return Properties.Resources.PK_White;
            }
        }


        /// <summary>
        /// Getter to Fetch the current Plugin's Title
        /// </summary>
        public override string PluginTitle
        {
            get
            {
                //Return the plugin title 
                return Properties.Resources.ProgrammableKey;
            }
        }

        /// <summary>
        /// Getter Property to fetch the settings from Plugin to save them on the BIOS via MIK SDK Project DLL
        /// </summary>
        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                // Refreshes the payload first. As a side effect, this gives a GUID to each key
                // that has a URL but no GUID yet.
                PopulatePluginDictionaryFromUI();
                Dictionary<string, object> pkPluginData = new Dictionary<string, object>();

                // If the page or its DataContext has an unexpected type, the summary is an empty
                // dictionary rather than an exception.
                if (!(navController.PageControls[0] is ProgrammableKeyUI view) || !(view.DataContext is BaseViewModel model))
                {
                    return pkPluginData;
                }
                // Keys are the localized display names. A missing sub-view-model gives an empty
                // string, while an empty URL is added as it stands.
                pkPluginData.Add(Properties.Resources.ProgrammableKey, model.ProgrammableKeyViewModel != null ? model.ProgrammableKeyViewModel.URL : string.Empty);
                pkPluginData.Add(Properties.Resources.ALTProgrammableKey, model.ALTProgrammableKeyViewModel != null ? model.ALTProgrammableKeyViewModel.URL : string.Empty);
                pkPluginData.Add(Properties.Resources.CTRLProgrammableKey, model.CTRLProgrammableKeyViewModel != null ? model.CTRLProgrammableKeyViewModel.URL : string.Empty);
                pkPluginData.Add(Properties.Resources.SHIFTProgrammableKey, model.SHIFTProgrammableKeyViewModel != null ? model.SHIFTProgrammableKeyViewModel.URL : string.Empty);
                return pkPluginData;
            }
        }

        /// <summary>
        /// Getter to Fetch the Flag whether Plugin requires BIOS Password
        /// </summary>
        /// <returns></returns>
        public override bool BiosPasswordRequired
        {
            get
            {
                //No need to provide Bios password for this plugin
                return false;
            }
        }

        /// <summary>
        /// Populate the values from UI to the dictionary
        /// </summary>
        protected override void PopulatePluginDictionaryFromUI()
        {
            try
            {
                ProgrammableKeyUI view = navController.PageControls[0] as ProgrammableKeyUI;
                BaseViewModel model = view?.DataContext as BaseViewModel;

                // Without a model, the payload is cleared to an empty string, so no earlier JSON
                // stays in the dictionary.
                if (model == null)
                {
                    _pluginDictionary[Constants.PAYLOAD_PROGRAMMABLE_KEY] = string.Empty;
                    return;
                }
                // Only keys with a non-empty URL add an entry, each with order 0 and type
                // "Website". The entries follow the order PK, Alt, Ctrl, Shift. For example, with
                // only Alt and Shift set, KeyList holds two entries: "AltPK" and then "ShiftPK".
                Payload payload = new Payload();
                List<KeyList> keyList = new List<KeyList>();
                payload.Ver = Constants.PayloadVer;
                payload.KeyList = keyList;
                if (model.ProgrammableKeyViewModel != null && !string.IsNullOrEmpty(model.ProgrammableKeyViewModel.URL))
                {
                    // The GUID is passed by ref, so a newly made one is written back to the view
                    // model. The next call then reuses it, and the action's GUID stays the same
                    // across saves and summaries.
                    string guid = model.ProgrammableKeyViewModel.GUID;
                    keyList.Add(CreateProgrammableKeyEntry(0, Constants.WEBSITE, model.ProgrammableKeyViewModel.URL, ref guid, Constants.PROGRAMMABLE_KEY));
                    model.ProgrammableKeyViewModel.GUID = guid;
                }

                if (model.ALTProgrammableKeyViewModel != null && !string.IsNullOrEmpty(model.ALTProgrammableKeyViewModel.URL))
                {
                    string guid = model.ALTProgrammableKeyViewModel.GUID;
                    keyList.Add(CreateProgrammableKeyEntry(0, Constants.WEBSITE, model.ALTProgrammableKeyViewModel.URL, ref guid, Constants.ALT_PROGRAMMABLE_KEY));
                    model.ALTProgrammableKeyViewModel.GUID = guid;
                }

                if (model.CTRLProgrammableKeyViewModel != null && !string.IsNullOrEmpty(model.CTRLProgrammableKeyViewModel.URL))
                {
                    string guid = model.CTRLProgrammableKeyViewModel.GUID;
                    keyList.Add(CreateProgrammableKeyEntry(0, Constants.WEBSITE, model.CTRLProgrammableKeyViewModel.URL, ref guid, Constants.CTRL_PROGRAMMABLE_KEY));
                    model.CTRLProgrammableKeyViewModel.GUID = guid;
                }

                if (model.SHIFTProgrammableKeyViewModel != null && !string.IsNullOrEmpty(model.SHIFTProgrammableKeyViewModel.URL))
                {
                    string guid = model.SHIFTProgrammableKeyViewModel.GUID;
                    keyList.Add(CreateProgrammableKeyEntry(0, Constants.WEBSITE, model.SHIFTProgrammableKeyViewModel.URL, ref guid, Constants.SHIFT_PROGRAMMABLE_KEY));
                    model.SHIFTProgrammableKeyViewModel.GUID = guid;
                }
                // Null properties are left out and no indentation is added, which keeps the stored
                // string compact.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    Formatting = Formatting.None
                };
                // When no key has a URL, the stored value is an empty string rather than JSON with
                // an empty list.
                _pluginDictionary[Constants.PAYLOAD_PROGRAMMABLE_KEY] = payload.KeyList.Count>0 ? JsonConvert.SerializeObject(payload, settings): string.Empty;
                view.DataContext = model;
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. If it happens before the assignment
                // above, the dictionary keeps its previous payload.
                LogService.GetInstance().Error("Failed to populate the MIK SDK Programmable key plugin properties dictionary data.", ex);
            }
        }

        /// <summary>
        /// Builds one key entry that holds exactly one action. It reuses the incoming GUID when it
        /// is non-empty, otherwise it makes a new one, and it always returns the GUID it used
        /// through the ref parameter.
        /// </summary>
        private KeyList CreateProgrammableKeyEntry(int order, string type, string value,ref string guid, string key)
        {
            KeyList pKeyScreen = new KeyList();
            pKeyScreen.Key = key;
            List<ProgrammableKeyAction> actionsList = new List<ProgrammableKeyAction>();
            ProgrammableKeyAction pKeyAction = new ProgrammableKeyAction();
            pKeyAction.Guid = string.IsNullOrEmpty(guid) ? System.Guid.NewGuid().ToString() : guid;
            pKeyAction.Order = order;
            pKeyAction.Type = type;
            pKeyAction.Uri = value;
            actionsList.Add(pKeyAction);
            pKeyScreen.ActionList = actionsList;
            guid = pKeyAction.Guid;
            return pKeyScreen;
        }

        /// <summary>
        /// Populate the values from Speciifc dictionary key value to current plugin UI
        /// </summary>
        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            // From here on, this class reads and writes the manager's dictionary object for this
            // feature.
            _pluginDictionary = pluginInformationManager[FeatureType.ProgrammableKeys];

            if (navController.PageControls[0] is ProgrammableKeyUI view)
            {
                // If an expected key is missing, a log entry is written and the missing key is
                // filled from the defaults before the dictionary is read.
                bool valid = PluginHelper.ValidateDictionaryData(_pluginDefaultDictionaryData, _pluginDictionary);
                if (!valid)
                {
                    LogService.GetInstance().Error("MIK SDK Programmable key plugin properties dictionary validation failed due to missing key-value pair.");
                    PluginHelper.updateDictionaryData(_pluginDefaultDictionaryData, _pluginDictionary);
                }
                try
                {
                    // A blank view model is bound first. If decoding below throws, the page then
                    // shows empty settings instead of an older model.
                    BaseViewModel settingsViewModel = new BaseViewModel();
                    view.DataContext = settingsViewModel;
                    if (_pluginDictionary.ContainsKey(Constants.PAYLOAD_PROGRAMMABLE_KEY) && !string.IsNullOrEmpty((_pluginDictionary[Constants.PAYLOAD_PROGRAMMABLE_KEY]?.ToString())))
                    {
                        settingsViewModel = new BaseViewModel();
                        // The stored value is read as base64 text whose bytes are UTF-16
                        // (Encoding.Unicode) JSON. Bad base64 or bad JSON throws and is logged
                        // below.
                        Payload payload = JsonConvert.DeserializeObject<Payload>(Encoding.Unicode.GetString(Convert.FromBase64String(_pluginDictionary[Constants.PAYLOAD_PROGRAMMABLE_KEY].ToString())));
                        settingsViewModel.PopulateViewModel(payload);
                        view.DataContext = settingsViewModel;
                    }     

                }
                catch (Exception ex)
                {
                    // Only the exception message is logged here; the exception object itself is
                    // not passed to the logger.
                    LogService.GetInstance().Error("Failed to fetch the MIK SDK Programmable key plugin properties dictionary data. " + ex.Message);
                }
            }
        }

        public override List<PluginSummaryData> SummaryPageData
        {
            get
            {
                var list = new List<PluginSummaryData>();

                if (navController.PageControls[0] is ProgrammableKeyUI view)
                {
                    // Refreshes the payload and GUIDs before the four URLs are read. SettingIDs
                    // "1" to "4" fix the row order as plain, Alt, Ctrl, Shift.
                    PopulatePluginDictionaryFromUI();
                    BaseViewModel model = (BaseViewModel)view.DataContext;
                    list.Add(new PluginSummaryData { SettingID = "1", SettingGroupName = Properties.Resources.ProgrammableKey, SettingName = Properties.Resources.ProgrammableKey, SettingValue = model.ProgrammableKeyViewModel.URL });
                    list.Add(new PluginSummaryData { SettingID = "2", SettingGroupName = Properties.Resources.ProgrammableKey, SettingName = Properties.Resources.ALTProgrammableKey, SettingValue = model.ALTProgrammableKeyViewModel.URL });
                    list.Add(new PluginSummaryData { SettingID = "3", SettingGroupName = Properties.Resources.ProgrammableKey, SettingName = Properties.Resources.CTRLProgrammableKey, SettingValue = model.CTRLProgrammableKeyViewModel.URL });
                    list.Add(new PluginSummaryData { SettingID = "4", SettingGroupName = Properties.Resources.ProgrammableKey, SettingName = Properties.Resources.SHIFTProgrammableKey, SettingValue = model.SHIFTProgrammableKeyViewModel.URL });
                }
                return list;
            }
        }

        #endregion

        /// <summary>
        /// Method triggered before current tab is opened to manage inter plugin dependencies
        /// </summary>
        /// <param name="currentTabPageName"></param>
        /// <returns></returns>
        public bool PreInitialise(string currentTabPageName)
        {
            // This plugin has no dependencies on other tabs, so opening its tab is always allowed.
            return true;
        }

        /// <summary>
        /// This method will be called by Ops before a tab navigation is started.
        /// Ops will wait for this method to finish before navigation is allowed.
        /// If this method returns false, Ops will stop the navigation.
        /// </summary>
        /// <param name="tabPageName">
        /// Name of the tab which users are trying to navigate away from.
        /// </param>
        /// <param name="message">
        /// Popup message to be displayed to user when return value is false.
        /// </param>
        public bool PostValidate(string tabPageName, out string message)
        {
            message = "";
            // If the page is missing or has the wrong type, navigation is stopped and the message
            // stays empty.
            if (!(navController.PageControls[0] is ProgrammableKeyUI view))
            {
                return false;
            }
            BaseViewModel model = (BaseViewModel)view.DataContext;
            // Both the result and the popup message come from the view model's own check.
            return model.PreSavePolicyErrorCheck(out message);
        }
        public bool PreSavePolicyCheck(out string errorMessage)
        {
            errorMessage = "";
            // No checks run before saving, so this always passes with an empty message.
            return true;
        }
    }

}
