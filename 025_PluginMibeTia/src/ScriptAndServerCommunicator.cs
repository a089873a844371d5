/*
 * Backs a dashboard and a device table for a script frontend. Public methods either return JSON
 * strings or pass them to a dynamic callback once their work has finished on a thread-pool task.
 * Device summaries come from WQL queries run through IHardwareInventory and become
 * HPImageAssistantSummary objects, which flow through three lists. GetAllDeviceCount fills the
 * dashboard list and tallies it into chart counts. CreateDeviceList or
 * CreateDeviceListBasedOnCollectionId then fills the full table list and the shown table list, and
 * search and paging work on the shown list. Name, model, BIOS and serial details are fetched one
 * page of IDs at a time and written onto the summary objects, while the two form holders are
 * static, so the filter form's selection carries across instances and changes what
 * GetAllDeviceCount queries.
 */
using IXVEVO.Manageability.ConfigurationManager;
using IXVEVO.Manageability.ConfigurationManager.Interfaces;
using Newtonsoft.Json;
using Plugin.MibeTia.CollectionDashboard;
using Plugin.MibeTia.Entities;
using Plugin.MibeTia.FilterDashboard;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using static Plugin.MibeTia.Constants;
using Device = IXVEVO.Manageability.ConfigurationManager.Entities.Device;
using Resources = Plugin.MibeTia.Properties.Resources;

namespace Plugin.MibeTia
{
    /// <summary>
    /// COM visibility lets a host call the public members. Instance state is the three device lists
    /// plus the collection name, selected filter label and error message; the form holders are
    /// static and shared by every instance. _hardwareInventory is set only by the constructors
    /// taking an IConfigurationManager, and every method that queries inventory reads it, so those
    /// methods need an instance made by one of those two constructors.
    /// </summary>
    [ComVisible(true)]
    public class ScriptAndServerCommunicator
    {
        #region Variable Declarations

        /// <summary>
        /// Member variable for hardware inventory
        /// </summary>
        private IHardwareInventory _hardwareInventory;

        /// <summary>
        /// Member variable to store the full device list fetched for the table
        /// </summary>
        private List<HPImageAssistantSummary> _deviceList = new List<HPImageAssistantSummary>();

        /// <summary>
        /// Member variable to store the device list that are shown on the table
        /// </summary>
        private List<HPImageAssistantSummary> _currentDeviceList = new List<HPImageAssistantSummary>();
        
        /// <summary>
        /// Member variable to store the device list that are shown on the dashboard
        /// </summary>
        private List<HPImageAssistantSummary> _dashboardDeviceList = new List<HPImageAssistantSummary>();

        /// <summary>
        /// Member variable for configure collection wpf holder form.
        /// </summary>
        private static ConfigureCollectionWpfHolder _configureCollectionWpfHolder = null;

        /// <summary>
        /// Member variable for filter dashboard wpf holder form.
        /// </summary>
        private static FilterDashboardWpfHolder _filterDashboardWpfHolder = null;

        /// <summary>
        /// Member variable to store the name of the collection we are currently viewing reports for.
        /// </summary>
        private string _collectionName;

        /// <summary>
        /// Member variable to store the selected filter based on the filter selected on the dashboard page.
        /// </summary>
        private string _selectedFilter;
        
        /// <summary>
        /// Member variable to store the error message that is to be shown on the error dashboard.
        /// </summary>
        private string _errorMessage = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptAndServerCommunicator"/> class.
        /// </summary>
        /// <param name="collectionName">Name of the collection.</param>
        public ScriptAndServerCommunicator(string collectionName)
        {
            // Used when the chosen collection is not configured: only the name is kept, so
            // GetNoConfiguredDashboardLabels can name it in its message, and no inventory
            // connection is made.
            Log.Information($"Viewing HP Patch Assistant Report from Device Collections for {collectionName} that is not currently configured.");
            this._collectionName = collectionName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptAndServerCommunicator"/> class.
        /// </summary>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="configurationManager">The configuration manager.</param>
        public ScriptAndServerCommunicator(string collectionName, IConfigurationManager configurationManager)
        {
            Log.Information($"Viewing HP Patch Assistant Report from Device Collections for {collectionName} that is currently configured.");
            this._collectionName = collectionName;
            // The name is stored before the connection is made; if InitializeConnectionObject
            // throws, the exception leaves the constructor and the success message below is not
            // logged.
            InitializeConnectionObject(configurationManager);
            Log.Information($"Device list is created successfully for {collectionName}.");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptAndServerCommunicator"/> class.
        /// </summary>
        public ScriptAndServerCommunicator()
        {
            // Leaves both _collectionName and _hardwareInventory null, so
            // GetNoConfiguredDashboardLabels falls back to the message for no configured
            // collection.
            Log.Information($"Viewing HP Patch Assistant Report Dashboard but no device collection is configured for HP Patch Assistant.");
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptAndServerCommunicator"/> class.
        /// </summary>
        /// <param name="configurationManager">The configuration manager.</param>
        public ScriptAndServerCommunicator(IConfigurationManager configurationManager)
        {
            Log.Information("Viewing HP Patch Assistant Report Dashboard with at least one device collection configured for HP Patch Assistant.");
            // No collection name is set here, so table labels built by this instance carry a null
            // CollectionName.
            InitializeConnectionObject(configurationManager);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the connection object.
        /// </summary>
        /// <param name="configurationManager">The configuration manager.</param>
        private void InitializeConnectionObject(IConfigurationManager configurationManager)
        {
            Log.Information("Initializing connection to hardware inventory.");
            // Every later inventory query in this class goes through this one object, created once
            // per instance from the constructor.
            _hardwareInventory = new HardwareInventory(configurationManager);
            Log.Information("Successfully initialized connection to hardware inventory.");
        }

        #endregion

        #region Dashboard Implementation

        /// <summary>
        /// This method retrieves the necessary localized strings and creates a JSON object.
        /// </summary>
        public string GetNoConfiguredDashboardLabels()
        {
            // The fourth entry switches its text: with no collection name it is the generic
            // not-configured message, otherwise the CollectionNotConfigured text, a space and the
            // name, so name Lab gives that text followed by " Lab".
            var resourcesObject = new Dictionary<string, object>
            {
                {"PluginName", Resources.MibeTia},
                {"ConfigureMibeTia", Resources.ConfigureMibeTia},
                {"HPSystemAndSoftwareStatus", Resources.HPSystemAndSoftwareStatus},
                {"MELDANORNotConfiguredForAnyCollection", string.IsNullOrEmpty(this._collectionName) ? Resources.MELDANORNotConfiguredForAnyCollection : Resources.CollectionNotConfigured + " " + this._collectionName},
                {"MibeTiaDescription", Resources.MibeTiaDescription},
            };

            Log.Information("Serializing localized labels for no configured dashboard screen and sending it to the frontend.");
            // Indented formatting only changes whitespace; the frontend receives one flat JSON
            // object keyed by the names above.
            return JsonConvert.SerializeObject(resourcesObject, Formatting.Indented);
        }

        /// <summary>
        /// Gets the resources object.
        /// </summary>
        public async Task GetConfiguredPluginDashboardLabels(dynamic callback)
        {
            Dictionary<string, object> localizedLabels = null;
            // The dictionary is built on a pool thread and read only after the await, so the
            // callback always receives the finished object; if building it throws, the await
            // rethrows and the callback is not called.
            await Task.Run(() =>
            {
                // HealthStatus joins two resources with a space, so if Devices is "Devices" and
                // HealthStatus is "Health Status" the label reads "Devices Health Status".
                localizedLabels = new Dictionary<string, object>
                {
                    { "PluginName", Resources.MibeTia },
                    { "ConfigureMibeTia", Resources.ConfigureMibeTia },
                    { "MibeTiaDescription", Resources.MibeTiaDescription },
                    { "HealthStatus", $"{Resources.Devices} {Resources.HealthStatus}" },
                    { "SomeUpdatesMayRequireReboot", Resources.SomeUpdatesMayRequireReboot },
                    { "Devices", Resources.Devices },
                    { "InstallationSuccessful", Resources.InstallationSuccessful },
                    { "InstallationFailed", Resources.InstallationFailed },
                    { "ActionRequired", Resources.ActionRequired },
                    { "FilterDashboard", Resources.FilterDashboard },
                };

                Log.Information("Serializing localized labels configured dashboard screen and sending it to the frontend.");
            });
            callback(JsonConvert.SerializeObject(localizedLabels, Formatting.Indented));
        }

        /// <summary>
        /// This method retrieves the necessary localized strings and creates a JSON object for the error dashboard.
        /// </summary>
        public string GetErrorDashboardLabels()
        {
            // Error carries whatever _errorMessage holds: the localized text set by the catch
            // blocks of GetAllDeviceCount or CreateDeviceListBasedOnCollectionId, or an empty
            // string if neither has failed since it was last reset.
            var resourcesObject = new Dictionary<string, object>
            {
                {"PluginName", Resources.MibeTia},
                {"ConfigureMibeTia", Resources.ConfigureMibeTia},
                {"HPSystemAndSoftwareStatus", Resources.HPSystemAndSoftwareStatus },
                {"MibeTiaDescription", Resources.MibeTiaDescription },
                {"Error", this._errorMessage }
            };

            Log.Information("Serializing localized labels for error dashboard screen and sending it to the frontend.");
            return JsonConvert.SerializeObject(resourcesObject, Formatting.Indented);
        }

        /// <summary>
        /// Launches the hp device collection plugin.
        /// </summary>
        public void LoadConfigureCollectionsForm()
        {
            // The holder is static, so one collections form is shared by all instances; a new one
            // is built when none exists yet or the previous one is disposed, since a disposed form
            // cannot be shown again.
            if (_configureCollectionWpfHolder == null)
            {
                _configureCollectionWpfHolder = new ConfigureCollectionWpfHolder(false);
            }
            else if (_configureCollectionWpfHolder.IsDisposed)
            {
                _configureCollectionWpfHolder = new ConfigureCollectionWpfHolder(false);
            }

            // Show, BringToFront, TopMost and Focus together put an already open form in front of
            // other windows instead of opening a second copy; TopMost stays true afterward.
            _configureCollectionWpfHolder.Show();
            _configureCollectionWpfHolder.BringToFront();
            _configureCollectionWpfHolder.TopMost = true;
            _configureCollectionWpfHolder.Focus();
        }

        /// <summary>
        /// Launches the filter dashboard form.
        /// </summary>
        public void LoadFilterDashboardForm()
        {
            // Same reuse rule as the collections form; keeping this filter holder alive is what
            // lets GetAllDeviceCount read its selected collections later.
            if (_filterDashboardWpfHolder == null)
            {
                _filterDashboardWpfHolder = new FilterDashboardWpfHolder();
            }
            else if (_filterDashboardWpfHolder.IsDisposed)
            {
                _filterDashboardWpfHolder = new FilterDashboardWpfHolder();
            }

            _filterDashboardWpfHolder.Show();
            _filterDashboardWpfHolder.BringToFront();
            _filterDashboardWpfHolder.TopMost = true;
            _filterDashboardWpfHolder.Focus();
        }

        /// <summary>
        /// Creates the hp image assistant summary object.
        /// </summary>
        /// <param name="deviceSummary">The device summary.</param>
        /// <returns></returns>
        public static HPImageAssistantSummary CreateHPImageAssistantSummaryObject(Dictionary<string, string> deviceSummary)
        {
            // Each column is read from the row with a fallback: missing or empty text becomes
            // string.Empty, "0" for both health codes, and the not-applicable text for
            // LastAnalyzedDate. Counts are converted only after IsValidCount accepts them, so "3"
            // gives 3 while "abc" or a value past Int32 range gives 0 without throwing.
            // PostRemediationDeviceHealthCode reads the PostRemediationDeviceHealthStatus column,
            // and a null dictionary yields an object made entirely of defaults.
            return new HPImageAssistantSummary()
            {
                BiosSetupSecurity = IsValidProperty(deviceSummary, "BIOSSetupSecurity") ? deviceSummary["BIOSSetupSecurity"] : string.Empty,
                DeviceId = IsValidProperty(deviceSummary, "ResourceID") ? deviceSummary["ResourceID"] : string.Empty,
                LastOperationStatus = IsValidProperty(deviceSummary, "LastOperationStatus") ? deviceSummary["LastOperationStatus"] : string.Empty,
                DeviceHealthCode = IsValidProperty(deviceSummary, "DeviceHealthCode") ? deviceSummary["DeviceHealthCode"] : "0",
                LastAnalyzedDate = IsValidProperty(deviceSummary, "LastAnalyzedDate") ? deviceSummary["LastAnalyzedDate"] : Resources.notApplicable,
                PostRemediationDeviceHealthCode = IsValidProperty(deviceSummary, "PostRemediationDeviceHealthStatus") ? deviceSummary["PostRemediationDeviceHealthStatus"] : "0",
                CriticalActionRequiredCount = (IsValidProperty(deviceSummary, "CriticalActionRequiredCount") && IsValidCount(deviceSummary["CriticalActionRequiredCount"])) ? Convert.ToInt32(deviceSummary["CriticalActionRequiredCount"]) : 0,
                RecommendedActionRequiredCount = (IsValidProperty(deviceSummary, "RecommendedActionRequiredCount") && IsValidCount(deviceSummary["RecommendedActionRequiredCount"])) ? Convert.ToInt32(deviceSummary["RecommendedActionRequiredCount"]) : 0,
                CriticalInstallationsFailureCount = (IsValidProperty(deviceSummary, "CriticalInstallationsFailureCount") && IsValidCount(deviceSummary["CriticalInstallationsFailureCount"])) ? Convert.ToInt32(deviceSummary["CriticalInstallationsFailureCount"]) : 0,
                RecommendedInstallationsFailureCount = (IsValidProperty(deviceSummary, "RecommendedInstallationsFailureCount") && IsValidCount(deviceSummary["RecommendedInstallationsFailureCount"])) ? Convert.ToInt32(deviceSummary["RecommendedInstallationsFailureCount"]) : 0,
                CriticalInstallationsSuccessCount = (IsValidProperty(deviceSummary, "CriticalInstallationsSuccessCount") && IsValidCount(deviceSummary["CriticalInstallationsSuccessCount"])) ? Convert.ToInt32(deviceSummary["CriticalInstallationsSuccessCount"]) : 0,
                RecommendedInstallationsSuccessCount = (IsValidProperty(deviceSummary, "RecommendedInstallationsSuccessCount") && IsValidCount(deviceSummary["RecommendedInstallationsSuccessCount"])) ? Convert.ToInt32(deviceSummary["RecommendedInstallationsSuccessCount"]) : 0,
            };
        }

        /// <summary>
        /// Creates the hp image assistant summaries list.
        /// </summary>
        /// <param name="deviceSummaryList">The device summary list.</param>
        /// <returns></returns>
        private List<HPImageAssistantSummary> CreateHPImageAssistantSummariesList(List<Dictionary<string, string>> deviceSummaryList)
        {
            // Builds one summary object per row, in query order; every call creates new objects,
            // so two calls on the same rows give two independent lists.
            return deviceSummaryList.Select(CreateHPImageAssistantSummaryObject).ToList();
        }

        /// <summary>
        /// Gets the device counts.
        /// </summary>
        /// <returns></returns>
        public async Task GetAllDeviceCount(dynamic callback)
        {
            Dictionary<string, object> deviceCounts = null;
            await Task.Run(() =>
            {
                try
                {
                    this._errorMessage = string.Empty; // Cleaning up any previous error message that may have been recorded in the last run.
                    // Clearing all three lists first means a later failure leaves no stale rows:
                    // the dashboard and table lists stay empty until a successful run refills
                    // them.
                    this.ClearCacheMemory();

                    List<Dictionary<string, string>> devicesCount;
                    // Because the holder is static, once the filter form returns a selection,
                    // every later dashboard load on any instance queries only the selected
                    // collections until the holder returns null.
                    if (_filterDashboardWpfHolder?.GetSelectedDeviceCollections() != null) // Filter dashboard has been opened and user selected some collections.
                    {
                        Log.Information("Retrieving summary of devices for selected collections based on selections of filter dashboard.");
                        devicesCount = GetDeviceCountForSelectedCollections();
                        Log.Information("Successfully retrieved summary of devices for selected collections based on selections of filter dashboard.");
                    }
                    else // Filter dashboard has not been opened.
                    {
                        Log.Information("Running the query to get all the devices summary for MELDANOR Dashboard.");
                        // Without a filter selection the prepared dashboard query constant is
                        // used; both branches feed the same conversion below.
                        devicesCount = this._hardwareInventory.GetJoinedResults(Constants.HPImageAssistantSummaryQueryForDashboard);
                        Log.Information("Successfully ran the query to get all devices summaries.");
                    }

                    Log.Information("Creating list of device summary for MELDANOR Dashboard.");
                    // Kept in a field because CreateDeviceList later picks its table rows from
                    // this list instead of querying again.
                    this._dashboardDeviceList = CreateHPImageAssistantSummariesList(devicesCount);
                    Log.Information("Successfully created the list of device summary for MELDANOR Dashboard.");

                    // The tallies count devices, not updates: each device adds at most one to each
                    // tally.
                    int good = 0, fair = 0, poor = 0, noData = 0;
                    int devicesSuccessfullyInstalledCriticalUpdates = 0;
                    int devicesSuccessfullyInstalledRecommendedUpdates = 0;
                    int devicesFailedToInstallCriticalUpdates = 0;
                    int devicesFailedToInstallRecommendedUpdates = 0;
                    int devicesThatRequireActionOnCriticalUpdates = 0;
                    int devicesThatRequireActionOnRecommmendedUpdates = 0;

                    Log.Information("Counting devices for MELDANOR Dashboard.");
                    // Example: a device with CriticalInstallationsSuccessCount 3,
                    // RecommendedActionRequiredCount 0 and health code "6" adds 1 to the critical
                    // success tally, nothing to the recommended action tally and 1 to fair.
                    foreach (HPImageAssistantSummary count in this._dashboardDeviceList)
                    {
                        this.DeviceCountBasedOnHealthCode(count.PostRemediationDeviceHealthCode, ref good, ref fair, ref poor, ref noData);
                        devicesSuccessfullyInstalledCriticalUpdates += (count.CriticalInstallationsSuccessCount > 0 ? 1 : 0);
                        devicesSuccessfullyInstalledRecommendedUpdates += (count.RecommendedInstallationsSuccessCount > 0 ? 1 : 0);
                        devicesFailedToInstallCriticalUpdates += (count.CriticalInstallationsFailureCount > 0 ? 1 : 0);
                        devicesFailedToInstallRecommendedUpdates += (count.RecommendedInstallationsFailureCount > 0 ? 1 : 0);
                        devicesThatRequireActionOnCriticalUpdates += (count.CriticalActionRequiredCount > 0 ? 1 : 0);
                        devicesThatRequireActionOnRecommmendedUpdates += (count.RecommendedActionRequiredCount > 0 ? 1 : 0);
                    }

                    // Array order matters. Health counts follow good, fair, poor, no data,
                    // matching DeviceHealthIds "1", "6", "7", "0" and the four colors. Each
                    // two-element array is critical then recommended, matching its filter IDs.
                    int[] deviceHealthCounts = new[] { good, fair, poor, noData };
                    int[] deviceInstallationsSuccessCounts = new[] { devicesSuccessfullyInstalledCriticalUpdates, devicesSuccessfullyInstalledRecommendedUpdates };
                    int[] deviceInstallationsFailureCounts = new[] { devicesFailedToInstallCriticalUpdates, devicesFailedToInstallRecommendedUpdates };
                    int[] deviceActionRequriedCounts = new[] { devicesThatRequireActionOnCriticalUpdates, devicesThatRequireActionOnRecommmendedUpdates };

                    // For the success, failure and action charts, FilterIds holds
                    // HPImageAssistantSummary property names, which
                    // CreateDeviceListBasedOnSummaryCountProperty looks up by reflection. The
                    // health IDs are codes compared in CreateDeviceListBasedOnDeviceHealthCode, so
                    // renaming a property or code breaks that match. The outer keys are the
                    // category names that CreateDeviceList and GetSelectedFilterLocalizedLabel
                    // test for.
                    deviceCounts = new Dictionary<string, object>
                    {
                        { "Devices", Resources.Devices},
                        { "DeviceHealthCounts", deviceHealthCounts },
                        { "DeviceInstallationsSuccessCounts", deviceInstallationsSuccessCounts},
                        { "DeviceInstallationsFailureCounts", deviceInstallationsFailureCounts},
                        { "DeviceActionRequiredCounts", deviceActionRequriedCounts },
                        { "DeviceHealthLabels", Constants.DeviceHealthLocalizedStrings},
                        { "DeviceHealthColors", new[] { "rgb(21,159,14)", "rgb(241,162,10)", "rgb(212,22,22)", "rgb(231,233,235)"}},
                        { "Severity",  Constants.SeverityLocalizedStrings},
                        { "FilterIds", new Dictionary<string, string[]>
                            {
                                { "DeviceHealthIds", new[] { "1", "6", "7", "0"} },
                                { "DeviceInstallationsSuccessIds", new[] {"CriticalInstallationsSuccessCount", "RecommendedInstallationsSuccessCount"} },
                                { "DeviceInstallationsFailureIds", new[] {"CriticalInstallationsFailureCount", "RecommendedInstallationsFailureCount"}},
                                { "DeviceActionRequiredIds", new[] { "CriticalActionRequiredCount", "RecommendedActionRequiredCount" } }
                            }
                        }
                    };

                    Log.Information("Serializing the localized strings associated with the counts and device counts for configured dashboard screen and sending it to the frontend.");
                }
                catch (Exception exception)
                {
                    // The failure path sends the callback only the exception message under Error
                    // and no counts, and it stores the localized message for
                    // GetErrorDashboardLabels.
                    Log.Information($"Exception occurred while loading HP Patch Assistant Dashboard - {exception.Message}.");
                    this._errorMessage = Resources.errorOccurredLoadingMELDANORDashboard;
                    deviceCounts = new Dictionary<string, object>
                    {
                        { "Error", exception.Message }
                    };
                }
            });
            // Runs after the task has finished; deviceCounts is assigned on both the success and
            // the failure path, so the callback always receives a JSON object.
            callback(JsonConvert.SerializeObject(deviceCounts, Formatting.Indented));
        }

        /// <summary>
        /// Gets the device count for selected collections.
        /// </summary>
        /// <returns></returns>
        private List<Dictionary<string, string>> GetDeviceCountForSelectedCollections()
        {
            Log.Information("Retrieving list of selected collections based on filter dashboard.");
            // Only reached after GetAllDeviceCount saw a non-null selection from this holder, so
            // the holder exists here.
            var selectedCollections = _filterDashboardWpfHolder.GetSelectedDeviceCollections();
            Log.Information("Successfully retrieved list of selected collections based on filter dashboard.");

            var listOfDevicesSummaryForSelectedCollections = new List<Dictionary<string, string>>();

            // Each collection ID is escaped and single-quoted for the IN list, so IDs A1 and B'2
            // become 'A1' and 'B\'2'.
            var collections = selectedCollections.Select(collection => $"'{EscapeWqlString(collection.CollectionId)}'").ToList();

            // An empty selection skips the query entirely and returns no rows, so the dashboard
            // shows all-zero counts.
            if (collections.Count > 0)
            {
                Log.Information("Running the query to retrieve device summaries based on selected collections from filter dashboard.");
                // The RIGHT JOIN keeps collection members with no summary row; their missing
                // columns later default to health code "0" and count as no data. DISTINCT
                // collapses the identical rows a device in two selected collections would give,
                // since CollectionID is not selected.
                listOfDevicesSummaryForSelectedCollections.AddRange(_hardwareInventory.GetJoinedResults($"SELECT DISTINCT SMS_G_System_HP_IMAGEASSISTANTSUMMARY.BIOSSetupSecurity, SMS_FullCollectionMembership.ResourceID, \r\n            SMS_G_System_HP_IMAGEASSISTANTSUMMARY.DeviceHealthCode, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.LastAnalyzedDate, \r\n            SMS_G_System_HP_IMAGEASSISTANTSUMMARY.LastOperationStatus, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.PostRemediationDeviceHealthStatus, \r\n            SMS_G_System_HP_IMAGEASSISTANTSUMMARY.CriticalActionRequiredCount, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.RecommendedActionRequiredCount, \r\n            SMS_G_System_HP_IMAGEASSISTANTSUMMARY.CriticalInstallationsFailureCount, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.RecommendedInstallationsFailureCount, \r\n            SMS_G_System_HP_IMAGEASSISTANTSUMMARY.CriticalInstallationsSuccessCount, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.RecommendedInstallationsSuccessCount \r\n            FROM SMS_G_System_HP_IMAGEASSISTANTSUMMARY \r\n            RIGHT JOIN SMS_FullCollectionMembership ON SMS_FullCollectionMembership.ResourceID = SMS_G_System_HP_IMAGEASSISTANTSUMMARY.ResourceID \r\n            WHERE SMS_FullCollectionMembership.IsClient='1' AND SMS_FullCollectionMembership.CollectionID IN ({string.Join(",", collections)})"));
                Log.Information("Successfully ran the query to retrieve device summaries based on selected collections from filter dashboard.");
            }
            else // user selected the filter dashboard but did not select any collection
            {
                Log.Information("No collection selected on filter dashboard so report has no data.");
            }

            return listOfDevicesSummaryForSelectedCollections;
        }

        /// <summary>
        /// Creates the device list based on given filter selected on the dashboard page.
        /// </summary>
        /// <param name="propertySelected">The property selected.</param>
        /// <param name="categorySelected">The category selected.</param>
        public async Task CreateDeviceList(string propertySelected, string categorySelected, dynamic callback)
        {
            string serializedLocalizedLabelsJson = null;
            string serializedTableDeviceDataJson = null;
            await Task.Run(() =>
            {
                // Strips double quotes at either end, so an argument that arrives with its quotes
                // still matches the comparison below; null stays null.
                categorySelected = categorySelected?.Trim('"');
                propertySelected = propertySelected?.Trim('"');
                // Both table lists are cleared but _dashboardDeviceList is not, because the new
                // rows are picked from the last GetAllDeviceCount result; that call must have run
                // on this instance first, or the table is empty.
                this._currentDeviceList.Clear();
                this._deviceList.Clear();

                Log.Information($"Creating list of devices based on property :  {propertySelected} and category: {categorySelected}.");

                if (categorySelected != null && categorySelected.Equals("DeviceHealthCounts")) // device health count property which is shown in the "Health Status" column in the table page.
                {
                    Log.Information($"Category selected to create device list is device health.");
                    CreateDeviceListBasedOnDeviceHealthCode(propertySelected);
                }
                else // other types of summary count properties which are shown in both the dashboard and table page.
                {
                    Log.Information($"Category selected to create device list is {categorySelected}.");
                    // Any other category, including null, lands here, where propertySelected names
                    // a count property such as CriticalInstallationsFailureCount; the category
                    // then only affects the label chosen below.
                    CreateDeviceListBasedOnSummaryCountProperty(propertySelected);
                }
                // Fills details for the first page, rows 0 through 9, matching the PageSize of 10
                // sent with the table labels.
                SetDeviceDetailsOfHPImageAssistantSummary(0, 10);

                // Stored in a field because GetTableDashboardLabels reads it as SelectedContainer.
                _selectedFilter = GetSelectedFilterLocalizedLabel(categorySelected);

                // Details are filled before serializing, so the first page carries names and
                // localized statuses.
                serializedTableDeviceDataJson = GetDeviceDataList();
                serializedLocalizedLabelsJson = GetTableDashboardLabels();
            });
            callback(serializedTableDeviceDataJson, serializedLocalizedLabelsJson);
        }

        /// <summary>
        /// Creates the device list based on given summary count property.
        /// </summary>
        /// <param name="selectedSummaryCountProperty">The selected summary count property.</param>
        private void CreateDeviceListBasedOnSummaryCountProperty(string selectedSummaryCountProperty)
        {
            Log.Information($"Retrieving device summary for summary property {selectedSummaryCountProperty}");
            if (!string.IsNullOrEmpty(selectedSummaryCountProperty))
            {
                // The property is looked up by name on each summary. An unknown name yields null
                // and drops every device, leaving an empty table, while a non-int property with a
                // value, such as DeviceId, throws InvalidCastException at the unboxing cast.
                // Devices are kept only when their count is above zero, so counts 0, 2 and 5 keep
                // two devices.
                var filterDeviceList = _dashboardDeviceList
                .Select(deviceSummary => new { deviceSummary, count = deviceSummary.GetType().GetProperty(selectedSummaryCountProperty)?.GetValue(deviceSummary) })
                .Where(e => e.count != null && (int)e.count > 0)
                .Select(e => e.deviceSummary);

                foreach (var device in filterDeviceList)
                {
                    // The same object references go into both lists and stay shared with
                    // _dashboardDeviceList, so details filled in for the current page also show up
                    // on the matching entries of the other lists.
                    this._currentDeviceList.Add(device);
                    this._deviceList.Add(device);
                }
                Log.Information($"Successfully retrieved device summary for summary property {selectedSummaryCountProperty}");
            }
            else
            {
                Log.Information($"Failed to retrieved device summary as summary property is null.");
            }
        }

        /// <summary>
        /// Creates the device list based on given device health code.
        /// </summary>
        /// <param name="deviceHealthCode">The device health code.</param>
        private void CreateDeviceListBasedOnDeviceHealthCode(string deviceHealthCode)
        {
            Log.Information($"Retrieving device summary for device health code {deviceHealthCode}");
            if (!string.IsNullOrEmpty(deviceHealthCode))
            {
                // Exact string match on the post-remediation code, which the summary factory never
                // leaves null; "6" selects fair devices. Codes other than 1, 6, 7 and 0 count as
                // no data on the dashboard but are returned here only when that exact code is
                // passed.
                var filterDeviceList = _dashboardDeviceList.Where(deviceSummary => deviceSummary.PostRemediationDeviceHealthCode.Equals(deviceHealthCode));

                foreach (var device in filterDeviceList)
                {
                    this._currentDeviceList.Add(device);
                    this._deviceList.Add(device);
                }
                Log.Information($"Successfully retrieved device summary for device health code {deviceHealthCode}");
            }
            else
            {
                Log.Information($"Failed to retrieved device summary as device health code is null.");
            }
        }

        /// <summary>
        /// Creates the device list based on collection id.
        /// </summary>
        /// <param name="collectionId">The collection id.</param>
        /// <param name="collectionName">Name of the collection.</param>
        /// <returns></returns>
        public async Task CreateDeviceListBasedOnCollectionId(string collectionId, string collectionName, dynamic callback)
        {
            string serializedLocalizedLabelsJson = null;
            string serializedTableDeviceDataJson = null;

            await Task.Run(() =>
            {
                try
                {
                    this._errorMessage = string.Empty; // Cleaning up any previous error message that may have been recorded in the last run.
                    // This path queries fresh, so the dashboard list is cleared too, and a
                    // following CreateDeviceList on this instance finds nothing to pick from until
                    // GetAllDeviceCount runs again.
                    this.ClearCacheMemory();

                    collectionId = collectionId?.Trim('"');
                    collectionName = collectionName?.Trim('"');

                    Log.Information($"Creating a device list based on collection Id: {collectionId} and collection name: {collectionName} for viewing report.");

                    // An empty or null ID skips the query, and the callback still gets an empty
                    // DeviceList and the table labels.
                    if (!string.IsNullOrEmpty(collectionId))
                    {
                        Log.Information($"MELDANOR enabled on collection {collectionName}.");
                        Log.Information($"Retrieving device summary for collection {collectionName}.");

                        Log.Information($"Running the query to retrieve all details of devices for collection:{collectionName}.");

                        // This query selects only the status and health columns, so every count on
                        // these objects defaults to 0; the ID is escaped before being placed
                        // between single quotes.
                        List<Dictionary<string, string>> devicesSummary = this._hardwareInventory.GetJoinedResults("SELECT summary.BIOSSetupSecurity, collection.ResourceID, summary.DeviceHealthCode, summary.LastAnalyzedDate, summary.LastOperationStatus, summary.PostRemediationDeviceHealthStatus \r\n            FROM SMS_G_System_HP_IMAGEASSISTANTSUMMARY summary RIGHT JOIN SMS_FullCollectionMembership collection ON collection.ResourceID = summary.ResourceID \r\n            WHERE collection.IsClient='1' AND collection.CollectionID =  '" + EscapeWqlString(collectionId) + "'");

                        Log.Information($"Successfully ran the query to retrieve all details of devices for collection:{collectionName}.");

                        // With ?. a null result compares as false, so null and empty results both
                        // take the no-devices branch.
                        if (devicesSummary?.Count > 0)
                        {
                            Log.Information("Creating a list of device instances from retrieved results.");

                            // The list builder runs twice, so the two lists hold separate objects
                            // with equal values. Details written during paging go onto the
                            // _currentDeviceList objects only, and when
                            // CopyExistingDeviceListToCurrentDeviceList later brings back the
                            // _deviceList objects, their details are filled again when their page
                            // is set.
                            this._currentDeviceList.AddRange(this.CreateHPImageAssistantSummariesList(devicesSummary));
                            this._deviceList.AddRange(this.CreateHPImageAssistantSummariesList(devicesSummary));
                            Log.Information("Successfully created list of device instances from retrieved results for collection " + collectionName);
                            this.SetDeviceDetailsOfHPImageAssistantSummary(0, 10);
                        }
                        else
                        {
                            Log.Information("The collection does not have any devices as the retrieved results are empty.");
                        }
                    }
                    // collectionName is used only in log text; the CollectionName label comes from
                    // the field set by the constructor.
                    serializedTableDeviceDataJson = GetDeviceDataList();
                    serializedLocalizedLabelsJson = GetTableDashboardLabels();
                }
                catch (Exception exception)
                {
                    Log.Information($"Exception occurred while loading HP Patch Assistant Dashboard for collection {collectionName?.Trim('"')} - {exception.Message}.");
                    this._errorMessage = Resources.errorOccurredLoadingMELDANORDashboard;
                    // On failure only the labels argument carries the error, the device data
                    // argument stays null, and the localized message is kept for
                    // GetErrorDashboardLabels.
                    serializedLocalizedLabelsJson = JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        { "Error", exception.Message }
                    }, Formatting.Indented);
                }
            });
            callback(serializedTableDeviceDataJson, serializedLocalizedLabelsJson);
        }

        /// <summary>
        /// Clears the device cache memory.
        /// </summary>
        private void ClearCacheMemory()
        {
            // Clears the dashboard list along with both table lists, which is why each caller that
            // clears must rebuild a list before the table methods have rows to work on.
            this._currentDeviceList.Clear();
            this._deviceList.Clear();
            this._dashboardDeviceList.Clear();
            Log.Information("Successfully cleared the cache memory.");
        }

        /// <summary>
        /// Gets the device summary list.
        /// </summary>
        /// <returns></returns>
        public string GetDeviceDataList()
        {
            // Serializes the whole current list, not one page: rows not yet covered by
            // SetDeviceDetailsOfHPImageAssistantSummary carry unset detail fields and unlocalized
            // status and health values.
            var devicesObject = new Dictionary<string, object>
            {
                {"DeviceList", this._currentDeviceList}
            };
            Log.Information("Serialized list of all devices for table and sending it to frontend.");
            return JsonConvert.SerializeObject(devicesObject, Formatting.Indented);
        }

        /// <summary>
        /// Creates the device data list. Actually, it filters device inventory list based on the generated/provided filter string.
        /// And filtered values are displayed on frontend.
        /// </summary>
        /// <param name="filterString">The filter string.</param>
        /// <returns></returns>
        public async Task CreateFilterDeviceDataList(string filterString, dynamic callback)
        {
            Dictionary<string, object> serializedObject = null;
            await Task.Run(() =>
            {
                // An empty search restores the full table from _deviceList without querying, and
                // null becomes "" so the response always holds a string FilterString.
                if (string.IsNullOrEmpty(filterString))
                {
                    this.CopyExistingDeviceListToCurrentDeviceList();
                    filterString = "";
                }
                else
                {
                    this._currentDeviceList.Clear();
                    // The search query spans all collections, so its IDs are afterward intersected
                    // with _deviceList to keep only devices already in the table.
                    var queryResult = _hardwareInventory.GetDeviceSummary(this.GetSearchByAllColumnsQuery(filterString));
                    if (queryResult != null && queryResult.Count > 0)
                    {
                        // Builds a comma-fenced ID string seeded with a comma, so IDs 101 and 205
                        // give ",101,205,"; rows with a missing or empty ResourceID are skipped.
                        string filteredDeviceIds = queryResult.Where(deviceSummary => deviceSummary.ContainsKey("ResourceID") && !string.IsNullOrEmpty(deviceSummary["ResourceID"])).Aggregate(",", (current, deviceSummary) => current + deviceSummary["ResourceID"] + ",");

                        if (!string.IsNullOrEmpty(filteredDeviceIds) && this._deviceList.Count > 0)
                        {
                            // Searching for the ID wrapped in commas matches whole IDs only, so
                            // device 10 does not match inside ",101,"; the result keeps
                            // _deviceList order, not the query's order.
                            foreach (var deviceSummary in this._deviceList.Where(deviceSummary => filteredDeviceIds.IndexOf("," + deviceSummary.DeviceId + ",", StringComparison.Ordinal) > -1))
                            {
                                this._currentDeviceList.Add(deviceSummary);
                            }
                        }
                    }
                }
                // Refetches details for the first page of the result, since the rows now at the
                // top may not have been on a page filled earlier.
                this.SetDeviceDetailsOfHPImageAssistantSummary(0, 10);
                // SearchFlag is true in every response from this method, whether or not a search
                // term was given.
                serializedObject = new Dictionary<string, object>
                {
                    { "DeviceList", this._currentDeviceList },
                    { "FilterString", filterString },
                    { "SearchFlag", true }
                };
            });
            Log.Information("Fetched list of searched devices for table.");
            callback(JsonConvert.SerializeObject(serializedObject, Formatting.Indented));
        }

        /// <summary>
        /// Gets the search by all columns query.
        /// </summary>
        /// <param name="filterString">The filter string.</param>
        /// <returns></returns>
        private string GetSearchByAllColumnsQuery(string filterString)
        {
            // The escaped term replaces every FilterString placeholder inside the %...% patterns,
            // so ab'c gives LIKE '%ab\'c%'. Replace makes a single pass, so a term that contains
            // the word FilterString is not substituted again. The inner joins drop devices missing
            // BIOS or computer system rows, while the left join keeps devices with no summary row.
            var query = $@"SELECT DISTINCT collection.ResourceID FROM SMS_FullCollectionMembership collection  
            INNER JOIN SMS_G_System_PC_BIOS as bios ON bios.ResourceID = collection.ResourceID 
            INNER JOIN SMS_G_System_COMPUTER_SYSTEM as system ON system.ResourceID = bios.ResourceID 
            LEFT JOIN SMS_G_System_HP_IMAGEASSISTANTSUMMARY as summary on summary.ResourceID = system.ResourceID
            WHERE (system.Name LIKE '%FilterString%' OR system.Model LIKE '%FilterString%' OR bios.SMBIOSBIOSVersion 
            LIKE '%FilterString%' OR bios.SerialNumber LIKE '%FilterString%' OR summary.LastOperationStatus LIKE '%FilterString%' OR summary.LastAnalyzedDate 
            LIKE '%FilterString%' OR summary.PostRemediationDeviceHealthStatus LIKE '%FilterString%')".Replace("FilterString", EscapeWqlString(filterString));
            Log.Information($"Creating a query for filtering the list of devices on the table dashboard for filter string:{filterString}.");
            return query;
        }

        /// <summary>
        /// Escapes a value so that it can be placed inside a quoted WQL string literal.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns></returns>
        private static string EscapeWqlString(string value)
        {
            // Backslashes are doubled before quotes are escaped; in the reverse order the
            // backslash just added for a quote would be doubled too. Example: a'b\c becomes
            // a\'b\\c, and null gives null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// This methods clears the current device list and shallow copies the first fetched device list to current device list.
        /// </summary>
        private void CopyExistingDeviceListToCurrentDeviceList()
        {
            // After this both lists hold the same objects, so detail fields set on a current-page
            // item also appear on the matching _deviceList entry.
            this._currentDeviceList.Clear();
            foreach (var device in this._deviceList)
            {
                this._currentDeviceList.Add(device);
            }
            Log.Information("Clearing the current device list and copying the first fetched device list to current device list as search filter got cleared.");
        }

        /// <summary>
        /// Gets the table dashboard labels.
        /// </summary>
        /// <returns></returns>
        public string GetTableDashboardLabels()
        {
            // string.Format fills each resource's {0} and {1} slots with literal tokens such as
            // _MENU_ and _PAGE_, so a text "Page {0} of {1}" becomes "Page _PAGE_ of _PAGES_"; a
            // missing resource becomes "" before formatting. PageSize 10 matches the first-page
            // range used by the list methods, and DeviceHealthColors repeats the dashboard order
            // good, fair, poor, no data.
            var resourcesObject = new Dictionary<string, object>
            {
                { "PluginName", Resources.MibeTia},
                { "CollectionName", this._collectionName},
                { "SelectedContainer", this._selectedFilter},
                { "CurrentlyViewing", Resources.DeviceCollection},
                { "LengthMenu", Constants.LengthMenuOptions},
                { "LengthMenuLanguage", string.Format(Resources.RecordPerPage ?? "", "_MENU_")},
                { "zeroRecords", Resources.zeroRecords},
                { "info", string.Format(Resources.ShowingPage ?? "", "_PAGE_", "_PAGES_")},
                { "infoEmpty", Resources.infoEmpty},
                { "infoFiltered", string.Format(Resources.infoFiltered ?? "", "_MAX_")},
                { "sSearch", Resources.Search},
                { "DeviceTableKeys", Constants.DeviceTableKeysList},
                { "PageSize", 10},
                { "DeviceTableLabels", new []
                    {
                        Resources.DeviceName,
                        Resources.Model,
                        Resources.BIOS,
                        Resources.SerialNumber,
                        Resources.HealthStatus,
                        Resources.LastOperationStatus,
                        Resources.LastAnalyzedDate
                    }
                },
                {"DeviceHealthColors", new[] { "rgb(21,159,14)", "rgb(241,162,10)", "rgb(212,22,22)", "rgb(231,233,235)"}}
            };

            Log.Information("Serialized labels to JSON for devices table and sending to frontend.");

            return JsonConvert.SerializeObject(resourcesObject, Formatting.Indented);
        }

        /// <summary>
        /// Fetches the data for page to be shown on the front end.
        /// </summary>
        /// <param name="startIndex">Index of the start.</param>
        /// <param name="endIndex">Index of the end.</param>
        /// <returns></returns>
        public async Task FetchCurrentPageData(int startIndex, int endIndex, dynamic callback)
        {
            string serializedObject = null;
            await Task.Run(() =>
            {
                Log.Information($"Fetching the current page data for table dashboard - starting index: {startIndex} and ending index: {endIndex}.");
                // The page range comes from the caller: an end past the list is clamped by the
                // method called, and a start at or beyond the list end fetches nothing.
                SetDeviceDetailsOfHPImageAssistantSummary(startIndex, endIndex);
                Log.Information($"Successfully fetched the current page data for table dashboard - starting index: {startIndex} and ending index: {endIndex}.");
                // The response holds the entire current list, with this page's details now filled
                // in.
                serializedObject = GetDeviceDataList();
            });
            callback(serializedObject);
        }

        /// <summary>
        /// Sets the device details of HPImageAssistantSummary.
        /// </summary>
        /// <param name="startIndex">Index of the start.</param>
        /// <param name="endIndex">Index of the end.</param>
        private void SetDeviceDetailsOfHPImageAssistantSummary(int startIndex, int endIndex)
        {
            // Clamps the end to the list size, so 7 devices and range 0 to 10 become 0 to 7; the
            // start is used as given.
            if (this._currentDeviceList.Count < endIndex)
            {
                endIndex = this._currentDeviceList.Count;
            }

            Log.Information($"Getting device ids from device list from starting index : {startIndex} to ending index: {endIndex} for current page.");
            // One query fetches details for the whole page using a quoted, comma-joined ID string,
            // instead of one query per device.
            string deviceIdsWhereCondition = GetDeviceIds(startIndex, endIndex, this._currentDeviceList);

            if (!string.IsNullOrEmpty(deviceIdsWhereCondition))
            {
                Log.Information("At least one or more device ids exist for which we are fetching device details for table dashboard page.");
                Log.Information("Running the query to retrieve device details for list of devices.");
                var deviceDetails = _hardwareInventory.GetDeviceDetail(deviceIdsWhereCondition);
                Log.Information("Successfully ran the query to retrieve device details for list of devices.");

                // Each row is matched to its detail by DeviceId; rows with no match, or with an
                // empty detail result, still get NoData in every detail field below.
                for (int i = startIndex; i < endIndex; i++)
                {
                    Log.Information($"Getting device Id from current page list at index : {i} to match to results retrieved from the query.");
                    var currentDeviceId = this._currentDeviceList[i]?.DeviceId;
                    Device deviceDetail = null;
                    if (!string.IsNullOrEmpty(currentDeviceId) && deviceDetails != null && deviceDetails.Count > 0)
                    {
                        Log.Information("The retrieved results for device details have at least one instance.");
                        // If the detail results hold the same ID twice, FirstOrDefault takes the
                        // first.
                        deviceDetail = deviceDetails.FirstOrDefault(generalDevice => generalDevice != null && currentDeviceId.Equals(generalDevice.DeviceId));
                        Log.Information(deviceDetail != null ? $"Found the matching device from the retrieved results for the device Id from current page list at index : {i}." : $"Did not find the matching device from the retrieved results for the device Id from current page list at index : {i}.");
                    }
                    else
                    {
                        Log.Information(string.IsNullOrEmpty(currentDeviceId) ? "The device Id from current page list is null or empty." : "The retrieved results for device details are empty.");
                    }
                    // Null rows are skipped; each detail field falls back to the NoData text when
                    // no detail was found or its value is empty.
                    if (this._currentDeviceList[i] != null)
                    {
                        this._currentDeviceList[i].Name = (!string.IsNullOrEmpty(deviceDetail?.Name)) ? deviceDetail.Name : Resources.NoData;
                        this._currentDeviceList[i].Model = (!string.IsNullOrEmpty(deviceDetail?.Model)) ? deviceDetail.Model : Resources.NoData;
                        this._currentDeviceList[i].BuildNumber = (!string.IsNullOrEmpty(deviceDetail?.BuildNumber)) ? deviceDetail.BuildNumber : Resources.NoData;
                        this._currentDeviceList[i].SerialNumber = (!string.IsNullOrEmpty(deviceDetail?.SerialNumber)) ? deviceDetail.SerialNumber : Resources.NoData;
                        this._currentDeviceList[i].BiosVersion = (!string.IsNullOrEmpty(deviceDetail?.BiosVersion)) ? deviceDetail.BiosVersion : Resources.NoData;
                        this._currentDeviceList[i].Caption = (!string.IsNullOrEmpty(deviceDetail?.Caption)) ? deviceDetail.Caption : Resources.NoData;
                        this._currentDeviceList[i].SystemType = (!string.IsNullOrEmpty(deviceDetail?.SystemType)) ? deviceDetail.SystemType : Resources.NoData;
                        this._currentDeviceList[i].Manufacturer = (!string.IsNullOrEmpty(deviceDetail?.Manufacturer)) ? deviceDetail.Manufacturer : Resources.NoData;
                        this._currentDeviceList[i].SystemId = (!string.IsNullOrEmpty(deviceDetail?.SystemId)) ? deviceDetail.SystemId : Resources.NoData;
                        // Status and health are localized on the object itself, overwriting the
                        // raw LastOperationStatus. The localizing functions accept their own
                        // output, so running this again on the same row keeps its text.
                        this._currentDeviceList[i].LastOperationStatus = GetLocalizedLastOperationStatus(this._currentDeviceList[i].LastOperationStatus);
                        this._currentDeviceList[i].DeviceHealthLabel = GetLocalizedDeviceHealthLabel(this._currentDeviceList[i].PostRemediationDeviceHealthCode);
                    }
                }
            }
            else
            {
                Log.Information("Comma separated device ids are null or empty so we cannot fetch device details for table dashboard page.");
            }
        }

        /// <summary>
        /// Gets the device ids comma separated list.
        /// </summary>
        /// <param name="startIndex">Index of the start.</param>
        /// <param name="endIndex">Index of the end.</param>
        /// <param name="deviceList">The device list.</param>
        /// <returns></returns>
        public string GetDeviceIds(int startIndex, int endIndex, List<HPImageAssistantSummary> deviceList)
        {
            // Produces quoted IDs for the detail query's condition, so IDs 5, 6 and 7 at indices 0
            // to 2 give '5','6','7', and a null row or ID becomes ''. An empty range returns "",
            // which callers treat as nothing to fetch.
            Log.Information($"Creating a comma separated string of device ids of all the devices that will be shown on the table page.");
            var listOfDeviceIds = new List<string>();
            if (deviceList.Count < endIndex)
            {
                endIndex = deviceList.Count;
            }
            for (int i = startIndex; i < endIndex; i++)
            {
                listOfDeviceIds.Add($"'{deviceList[i]?.DeviceId}'");
            }

            Log.Information($"Successfully created a comma separated string of device ids of all the devices that will be shown on the table page.");
            return string.Join(",", listOfDeviceIds);
        }

        /// <summary>
        /// Gets the device information of the device 
        /// </summary>
        public void GetDeviceDetail(string deviceName)
        {
            // The NoData text is refused because the table shows it as the name of a device whose
            // details were not found, so it names no real device.
            if (!string.IsNullOrEmpty(deviceName) && !deviceName.Equals(Resources.NoData))
            {
                Log.Information($"Running the query to retrieve device id from device name: {deviceName}.");
                // The popup receives the looked-up ID along with the name and shares this
                // instance's inventory connection.
                var deviceId = _hardwareInventory.GetDeviceId(deviceName);
                Log.Information($"Successfully ran the query to retrieve device id: {deviceId} for device name: {deviceName}.");

                Log.Information($"Initializing Device Information Report for the device name: {deviceName} as it is not null and it is not equal to no data exist label.");
                var deviceDetailPopup = new DeviceDetailPopup(deviceName, deviceId, this._hardwareInventory);
                deviceDetailPopup.Show();
                Log.Information($"Successfully initialized Device Information Report for the device name {deviceName}");
            }
            else
            {
                Log.Information($"Initializing Device Information Report for the selected device failed as device name: {deviceName} is either null or equal to no data label.");
            }
        }

        private string GetSelectedFilterLocalizedLabel(string filterSelected)
        {
            Log.Information($"Getting localized label for filter : {filterSelected}.");
            // The keys are the category names GetAllDeviceCount uses for its count arrays; null or
            // any other value is returned unchanged as the label.
            switch (filterSelected)
            {
                case "DeviceHealthCounts": // Devices label on dashboard page for device health
                    Log.Information($"Returning localized label for filter : {filterSelected}, localized filter: {Resources.Devices}.");
                    return Resources.Devices;
                case "DeviceInstallationsSuccessCounts": // Installation successful label on dashboard page for successful installation
                    Log.Information($"Returning localized label for filter : {filterSelected}, localized filter: {Resources.InstallationSuccessful}.");
                    return Resources.InstallationSuccessful;
                case "DeviceInstallationsFailureCounts": // Installation failed label on dashboard page for failure installation
                    Log.Information($"Returning localized label for filter : {filterSelected}, localized filter: {Resources.InstallationFailed}.");
                    return Resources.InstallationFailed;
                case "DeviceActionRequiredCounts": // Action required label on dashboard page for action required
                    Log.Information($"Returning localized label for filter : {filterSelected}, localized filter: {Resources.ActionRequired}.");
                    return Resources.ActionRequired;
                default:
                    Log.Information($"Returning non localized label for filter : {filterSelected}, non localized filter: {Resources.ActionRequired} as none of the cases match.");
                    return filterSelected; // non localized label for filter
            }
        }

        public static string GetLocalizedLastOperationStatus(string lastOperation)
        {
            // Raw values Success and Failure map to resource text. The default branch passes
            // through text that already equals one of those resources, so a second call on a
            // localized value changes nothing. Anything else, including null or empty, becomes the
            // not-applicable text.
            switch (lastOperation)
            {
                case "Success":
                    return Resources.Success;
                case "Failure":
                    return Resources.Failure;
                default:
                    return lastOperation == Resources.Success || lastOperation == Resources.Failure ? lastOperation : Resources.notApplicable;
            }
        }

        public static string GetLocalizedDeviceHealthLabel(string deviceCode)
        {
            // Codes 1, 6 and 7 mean good, fair and poor; 0, null and any other code read as
            // NoData, matching how DeviceCountBasedOnHealthCode buckets devices.
            switch (deviceCode)
            {
                case "1":
                    return Resources.Good;
                case "6":
                    return Resources.Fair;
                case "7":
                    return Resources.Poor;
                case "0":
                    return Resources.NoData;
                default:
                    return Resources.NoData;
            }
        }

        public void DeviceCountBasedOnHealthCode(string postRemediationDeviceHealthCode, ref int good, ref int fair, ref int poor, ref int noData)
        {
            // Each call adds one to exactly one counter through the ref arguments, so codes 1, 7,
            // 0 and 3 over four calls leave good 1, fair 0, poor 1, noData 2.
            switch (postRemediationDeviceHealthCode)
            {
                case "1":
                    good += 1;
                    break;
                case "6":
                    fair += 1;
                    break;
                case "7":
                    poor += 1;
                    break;
                default:
                    noData += 1;
                    break;
            }
        }

        public static bool IsValidProperty(Dictionary<string, string> propertyList, string propertyName)
        {
            // Short-circuit order keeps a null dictionary or name from reaching the lookups; a key
            // that exists with a null or empty value counts as invalid, so callers use their
            // defaults.
            return propertyList != null && !string.IsNullOrEmpty(propertyName) && propertyList.ContainsKey(propertyName) && !string.IsNullOrEmpty(propertyList[propertyName]);
        }

        public static bool IsValidCount(string count)
        {
            int tempCount;
            // TryParse rejects text that is not an integer or exceeds Int32, so "12" passes while
            // "1.5", "abc" and "3000000000" fail; negatives such as "-2" pass and then never count
            // as above zero.
            return !string.IsNullOrEmpty(count) && int.TryParse(count, out tempCount);
        }

        #endregion
    }
}
