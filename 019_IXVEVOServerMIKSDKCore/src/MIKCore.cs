/*
 * Connects to an SCCM site through a MIKSCCM wrapper and uses it to query distribution points,
 * collections, baseline assignments and deployment summaries, to build applications whose
 * PowerShell script deployment type is detected through a registry value, to distribute that
 * content to a distribution point, to deploy it to a collection, and to create empty configuration
 * baselines through MIKCI. Instances come only from GetInstance, which opens the connection,
 * prepares the static application wrapper and factory that SaveApplication reuses, and raises the
 * site's ScriptExecutionTimeout to at least 600 seconds. Applications are created and saved first,
 * then looked up again by display name to attach the deployment type and save again; distribution
 * and deployment also find the application by name. Names from callers are escaped with
 * EscapeWqlValue before they are placed in WQL string literals, and the finalizer closes the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using SMSDesiredConfigurationManagement = Microsoft.SystemsManagementServer.DesiredConfigurationManagement;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// MIKCore is a singleton class that should be used for all the interactions between MIK applications
    /// and the MIK Core. The MIK Core uses the .NET API provided by SCCM 2012 R2 to perform the
    /// various activities of the MIK.
    /// </summary>
    public partial class MIKCore
    {
        /// <summary>
        /// Connection wrapper filled in by GetInstance; every query and instance creation in this
        /// class goes through it, and the finalizer closes it.
        /// </summary>
        public MIKSCCM mikSCCM = null;
        public EventHandler<MsgEventArgs> msgEvent = null;
               
        /// <summary>
        /// Static, so it is shared by every MIKCore instance; each GetInstance call replaces it
        /// through InitializeAppCreation, and SaveApplication reuses it by swapping the wrapped
        /// application.
        /// </summary>
        private static AppManWrapper appWrapper;
        /// <summary>
        /// Factory paired with appWrapper; SaveApplication needs both to turn an Application into a
        /// result object that can be written.
        /// </summary>
        private static ApplicationFactory appFactory;
        private static bool isLogInitialized;
        private static ILogger log;
        /// <summary>
        /// Private so that instances can only be built by GetInstance, which also opens the
        /// connection.
        /// </summary>
        private MIKCore()
        {
            
        }
        /// <summary>
        /// Each call builds a new MIKCore with its own MIKSCCM connection. The optional connection
        /// manager is passed straight to MIKSCCM. Returns null when the connection can't be opened,
        /// so callers must check the result; exceptions are rethrown to the caller.
        /// </summary>
        public static MIKCore GetInstance(ConnectionManagerBase connectionManager = null)
        {
            try
            {
                log = LogService.GetInstance();
                if (false == isLogInitialized)
                {
                    isLogInitialized = true;
                }
                MIKCore instance = new MIKCore();
                log.Info("Creating MIKSCCM instance", "GetInstance");
                instance.mikSCCM = new MIKSCCM(connectionManager);
                if(instance.mikSCCM == null)
                {
                    log.Error("Unable to create/retrieve MIKSCCM instance", "GetInstance");
                    return null;
                }
                
                // OpenConnection's result is compared as an int, and zero is the only value
                // treated as success; any other value logs the site server name and ends with
                // null.
                if(0 != (int)instance.mikSCCM.OpenConnection())
                {
                    log.Error(string.Format("Unable to connect to \"{0}\" SCCM Server", instance.mikSCCM.GetSiteServerName()), "GetInstance");
                    return null;
                }

                // Must come after the connection is open, because it asks mikSCCM for the
                // connection object; if it fails the error is only logged and later saves fail
                // instead.
                instance.InitializeAppCreation();

                // Runs last and swallows its own failures, so a timeout problem never stops the
                // instance from being returned.
                SetMinimumScriptExecutionTimeout(instance);

                return instance;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the current site value and raises it only when it is below 600, e.g. 300 becomes
        /// 600 while 900 is left as is. A privilege exception shows a one-time warning; any other
        /// exception is logged and ignored.
        /// </summary>
        private static void SetMinimumScriptExecutionTimeout(MIKCore instance)
        {
            ConnectionManagerBase connectionManager = instance.mikSCCM.GetConnectionObject();

            try
            {
                int previousTimeout = GetScriptExecutionTimeout(connectionManager, instance.mikSCCM);
                
                if(previousTimeout < 600)
                {
                    // change the timeout to the minimum required timeout, which is 600
                    AdjustScriptExecutionTimeout(connectionManager, instance.mikSCCM, 600);
                }
            }
            catch(MIKInSufficientPrivilegesException)
            {
                // The global flag is set after the first warning, so later GetInstance calls in
                // the same process skip the dialog.
                if(false == MIKSDKGlobals.IgnoreScriptExecutionTimeoutWarning)
                {
                    ShowMinimumScriptExecutionTimeoutWarning();
                }
            }
            catch(Exception ex)
            {
                log.Error(ex.Message, "SetMinimumScriptExecutionTimeout");
            }
        }

        private static void ShowMinimumScriptExecutionTimeoutWarning()
        {
            // The 600 placed in the text matches the minimum used by
            // SetMinimumScriptExecutionTimeout; change both together.
            string minTimeoutRequiredWarningMessage = "The current activity requires setting the ScriptExecutionTimeout site configuration " +
                           "to a minimum of " + string.Format("{0} seconds. Your account does not have sufficient privileges ",
                                                              600) +
                           "to change this value. It is highly recommended that you contact your administrator and ensure that the setting " +
                           "is of the required value or greater.";

            // The dialog offers only OK, so the returned value carries no choice and is not
            // inspected.
            System.Windows.MessageBoxResult invalidEntryResponse;

            invalidEntryResponse = System.Windows.MessageBox.Show(minTimeoutRequiredWarningMessage,
                                                                  "IXVEVO Manageability Integration Kit (IXVEVO MIK)",
                                                                  System.Windows.MessageBoxButton.OK,
                                                                  System.Windows.MessageBoxImage.Warning);
            
            // Set after the dialog closes so the warning appears at most once per process.
            MIKSDKGlobals.IgnoreScriptExecutionTimeoutWarning = true;
        }

        /// <summary>
        /// Destructor for the class. Closes the connection to the SCCM server.
        /// </summary>
        ~MIKCore()
        {
            // Runs on the finalizer thread when the garbage collector reclaims the instance, so
            // the connection stays open until then rather than closing at a fixed point.
            if (null != mikSCCM)
            {
                mikSCCM.CloseConnection();
            }
        }

        /// <summary>
        /// Escapes a value so that it can be placed inside a quoted WQL string literal.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            // A null value comes back as null, so the callers' format calls decide how it is
            // rendered.
            if (null == value)
            {
                return value;
            }

            // Backslashes are doubled before quotes are escaped; reversing the order would double
            // the backslash added in front of each quote. Example: O'Neil\x becomes O\'Neil\\x.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Queries the SCCM server for distribution points
        /// </summary>
        /// <returns>
        /// IResultObject collection, which can be enumerated
        /// </returns>
        public IResultObject GetAllDistributionPoints()
        {
            log.Info("Querying for the set of all distribution points", "GetAllDistributionPoints");
            IResultObject results;

            // Any failure, including a missing connection, yields null without a log entry, so
            // callers can't tell an error from a result they fail to enumerate.
            try
            {
                string query = "select * from SMS_DistributionPointInfo";

                // The result set is returned as is; rows are read only when the caller enumerates
                // it.
                results = this.mikSCCM.RunQuery(query);
            }
            catch (Exception)
            {
                return null;
            }

            return results;
        }

        /// <summary>
        /// Queries the SCCM server for collections
        /// </summary>
        /// <returns>
        /// IResultObject collection, which can be enumerated
        /// </returns>
        public IResultObject GetAllCollections()
        {
            log.Info("Querying for the set of all collection pools", "GetAllCollections");
            IResultObject results;

            try
            {
                string query = "select * from SMS_Collection";

                results = mikSCCM.RunQuery(query);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetAllCollections");
                return null;
            }

            return results;
        }

        /// <summary>
        /// Returns the Name of every collection. Errors are logged and never thrown, so an empty or
        /// partial list can mean either no collections or a failure part way through.
        /// </summary>
        public List<string> GetAllCollectionNames()
        {
            List<string> collectionNameList = new List<string>();
            try
            {
                // A null result from GetAllCollections makes the foreach below throw, which the
                // catch turns into an empty list.
                IResultObject collectionresults = GetAllCollections();

                foreach (IResultObject result in collectionresults)
                {
                    collectionNameList.Add(result.PropertyList["Name"]);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetAllCollectionNames");
            }

            return collectionNameList;
        }


        /// <summary>
        /// From the Collection Name, retrieving the respective Collection ID from the query.
        /// </summary>
        /// <returns>
        /// CollectionID of the Collection is returned. 
        /// </returns>
        public string GetCollectionID(string sCollectionName)
        {
            string sCollectionID = null;
            try
            {
                // The name is escaped so that a quote in a collection name can't end the WQL
                // literal early.
                string query = string.Format("select * from SMS_Collection where Name = '{0}'", EscapeWqlValue(sCollectionName));

                IResultObject results = this.mikSCCM.RunQuery(query);

                // Only the first matching row is used; if several collections share the name, the
                // server's first row wins.
                foreach (IResultObject result in results)
                {
                    sCollectionID = result["CollectionID"].StringValue;
                    break;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetCollectionID");
                sCollectionID = null;
            }

            // Both a name with no match and a failed query end here, logged the same way and
            // returned as null.
            if (null == sCollectionID)
            {
                log.Error("Invalid collection pool", "GetCollectionID");
                return null;
            }

            return sCollectionID;
        }

        /// <summary>
        /// From the Collection ID, retrieving the respective AssignedCI_UniqueID from Baseline Assignment query.
        /// </summary>
        /// <returns>
        /// AssignedCI_UniqueID of the Collection is returned. 
        /// </returns>
        public string GetUniqueID(string sCollectionID)
        {
            string uniqueID = null; 
            try
            {
                // Looks up baseline assignments that target the collection by its ID, not its
                // name.
                string query = string.Format("select * from SMS_BaselineAssignment where TargetCollectionID = '{0}'", EscapeWqlValue(sCollectionID));

                IResultObject results = this.mikSCCM.RunQuery(query);

                // When several baselines are assigned to the collection, only the first row's
                // AssignedCI_UniqueID is returned.
                foreach (IResultObject result in results)
                {
                    uniqueID = result["AssignedCI_UniqueID"].StringValue;
                    break;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetUniqueID");
                uniqueID = null;
            }

            // No assignment and a failed query are reported the same way, as null.
            if (null == uniqueID)
            {
                log.Error("Invalid collection pool", "GetUniqueID");
                return null;
            }

            return uniqueID;
        }
       
        /// <summary>
        /// From the CollectionID, retrieving the model name of the system.
        /// </summary>
        /// <returns>
        /// Model name of the system is returned.
        /// </returns>
        public string GetModelName(string sCollectionID)
        {
            // Despite its name, this variable holds the ModelName of the first deployment summary
            // row for the collection.
            string uniqueID = null;
            try
            {
                string query = string.Format("select * from SMS_DeploymentSummary where CollectionID = '{0}'", EscapeWqlValue(sCollectionID));

                IResultObject results = this.mikSCCM.RunQuery(query);

                // Only the first deployment summary is read, so a collection with several
                // deployments yields one model name.
                foreach (IResultObject result in results)
                {
                    uniqueID = result["ModelName"].StringValue;
                    break;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "GetModelName");
                uniqueID = null;
            }

            // Null covers both a collection with no deployment summary and a query failure.
            if (null == uniqueID)
            {
                log.Error("Invalid collection pool", "GetModelName");
                return null;
            }

            return uniqueID;
        }

        /// <summary>
        /// Gets an Application object from an Application name passed in.
        /// </summary>
        /// <param name="sApplicationName">
        /// Application Name
        /// </param>
        /// <returns>
        /// Returns the retrieved application object on success and null on failure.
        /// </returns>
        private Application GetApplicationFromName(string sApplicationName)
        {
            // Fetches the latest revision's WQL row by display name and turns it into an
            // Application object; null when no application has that name.
            WqlResultObject appWqlResultObject = GetApplicationWQLFromName(sApplicationName);

            if (null != appWqlResultObject)
            {
                // Refreshes the row from the server before it is wrapped, so the wrapper works
                // from the stored object rather than the query row.
                appWqlResultObject.Get();
                // A separate factory is used here, so reading an application leaves the shared
                // appFactory and appWrapper untouched.
                ApplicationFactory factory = new ApplicationFactory();
                AppManWrapper wrapper = AppManWrapper.WrapExisting(appWqlResultObject, factory) as AppManWrapper;
                // The as cast gives null if the wrapped object is not an Application.
                return wrapper.InnerAppManObject as Application;
            }

            return null;
        }

        /// <summary>
        /// Gets an Application WQL result object from an Application name passed in.
        /// </summary>
        /// <param name="sApplicationName">
        /// Application Name
        /// </param>
        /// <returns>
        /// Returns the retrieved application WQL result object on success and null on failure.
        /// </returns>
        private WqlResultObject GetApplicationWQLFromName(string sApplicationName)
        {
            // The name is trimmed, then escaped, so " App " matches an application displayed as
            // "App"; a null name throws from Trim. IsLatest = 1 limits the match to the newest
            // revision of each application.
            string query = string.Format("SELECT * FROM SMS_Application WHERE SMS_APPLICATION.IsLatest = 1 AND LocalizedDisplayName='{0}'", EscapeWqlValue(sApplicationName.Trim()));
            WqlQueryResultsObject results = this.mikSCCM.GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;

            // Returns the first row at once, or null after an empty result set.
            foreach (WqlResultObject appResult in results)
            {
                return appResult;
            }

            return null;
        }

        /// <summary>
        /// Initializes the App creation instance by creating an AppManWrapper
        /// </summary>
        private void InitializeAppCreation()
        {
            // Failures are only logged, which leaves appWrapper at null or at an earlier value;
            // SaveApplication then throws when it is used.
            try
            {
                appFactory = new ApplicationFactory();
                appWrapper = AppManWrapper.Create(mikSCCM.GetConnectionObject(), appFactory) as AppManWrapper;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "InitializeAppCreation");

            }
        }

        /// <summary>
        /// Creates a basic deployment type with the title specified and saves the application object
        /// </summary>
        /// <param name="sAppTitle">
        /// Application Name
        /// </param>
        /// <param name="sAppDescription">
        /// Application description
        /// </param>
        /// <param name="sLanguage">
        /// Language code
        /// </param>
        /// <returns>
        /// Application object created. If any error occurrs an exception is thrown.
        /// </returns>
        private Application CreateApplication(string sAppTitle, string sAppDescription, string sLanguage)
        {
            // Builds a bare application with one display entry and saves it right away; a failed
            // save is logged and rethrown rather than returned as null.
            log.Info(string.Format("Creating application with name \"{0}\"", sAppTitle), "CreateApplication");

            Application application = new Application();
            application.Title = sAppTitle;

            // The default language is set to the language of the one display entry added below, so
            // that entry is the default one.
            application.DisplayInfo.DefaultLanguage = sLanguage;
            application.DisplayInfo.Add(
                new AppDisplayInfo
                {
                    Title = sAppTitle,
                    Description = sAppDescription,
                    Language = sLanguage
                });
            try
            {
                // The application must be on the server before CreateScriptDt runs, because that
                // method finds it again by name through WQL.
                SaveApplication(application);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred while saving application", ex, "CreateApplication");
                throw ex;
            }
            return application;
        }

        /// <summary>
        /// Creates a script type deployment type and saves the application object
        /// </summary>
        /// <param name="sAppTitle">
        /// Application Name
        /// </param>
        /// <param name="sAppDescription">
        /// Application description
        /// </param>
        /// <param name="sInstallCommandLine">
        /// Command to run the script
        /// </param>
        /// <param name="sContentPath">
        /// Path of the folder where the file is present
        /// </param>
        /// <returns>
        /// On success returns DeploymentType object that was created. If any error occurrs an exception is thrown.
        /// </returns>
        private DeploymentType CreateScriptDt(string sAppTitle, string sAppDescription, string sInstallCommandLine, string sContentPath)
        {
            // Builds a script deployment type for an application that has already been saved.
            // Returns null when the application can't be found by name or the script's folder is
            // missing; the caller turns either into code 2.
            log.Info(string.Format("Creating script deployment type for application \"{0}\" with content path \"{1}\"", sAppTitle, sContentPath), "CreateScriptDt");
            // Loaded from the server so that its Scope, Name and Version can identify the
            // detection setting below.
            Application application = GetApplicationFromName(sAppTitle);

            if (null == application)
            {
                return null;
            }

            MsiInstaller msi = new MsiInstaller();
            msi.RequiresElevatedRights = true;
            // The command line is run with elevated rights; the deployment type built from this
            // installer uses the "Script" technology with "Native" hosting.
            msi.InstallCommandLine = sInstallCommandLine;

            msi.DetectionMethod = DetectionMethod.Enhanced;
            
            // Detection reads HKLM\SOFTWARE\IXVEVO\MIK\Applications\<title>, value IsInstalled, in
            // the 64-bit registry view as an Int64. A title of Foo reads ...\Applications\Foo.
            EnhancedDetectionMethod edm = new EnhancedDetectionMethod();
            RegistrySetting registrySetting = new RegistrySetting(null);
            registrySetting.RootKey = RegistryRootKey.LocalMachine;
            registrySetting.Key = "SOFTWARE\\IXVEVO\\MIK\\Applications\\" + sAppTitle;
            registrySetting.Is64Bit = true;
            registrySetting.ValueName = "IsInstalled";
            // The key is not created when missing, so a machine without it is not detected as
            // installed.
            registrySetting.CreateMissingPath = false;
            registrySetting.SettingDataType = DataType.Int64;

            edm.Settings.Add(registrySetting);

            // The constant 1 is what the registry value is compared with; any other value, or no
            // value, means not installed.
            ConstantValue constantValue = new ConstantValue("1", DataType.Int64);
            // The reference ties the registry setting to this application's scope, name and
            // version; a null version becomes 0 through GetValueOrDefault.
            SettingReference reference = new SettingReference(application.Scope, application.Name, application.Version.GetValueOrDefault(), 
                                registrySetting.LogicalName, registrySetting.SettingDataType, registrySetting.SourceType, false);
            reference.MethodType = ConfigurationItemSettingMethodType.Value;
            CustomCollection<ExpressionBase> ricOperands = new CustomCollection<ExpressionBase>();
            ricOperands.Add(reference);
            ricOperands.Add(constantValue);

            // The rule holds when the referenced registry value equals the constant, which is the
            // application's installed state.
            Expression ricExpression = new Expression(ExpressionOperator.IsEquals, ricOperands);
            Rule dmRule = new Rule(
                "MyRuleId",
                NoncomplianceSeverity.None,
                null,
                ricExpression);

            DeploymentType dt = new DeploymentType(msi, "Script", "Native");
            dt.Title = sAppTitle + " Installer";

            edm.Rule = dmRule;
            msi.EnhancedDetectionMethod = edm;

            // Installs with no visible user interface and under the system account rather than the
            // logged-on user.
            msi.UserInteractionMode = UserInteractionMode.Hidden;
            msi.ExecutionContext = ExecutionContext.System;

            msi.ExecuteTime = 1;

            // The script's parent folder becomes the content, e.g. C:\Scripts\setup.ps1 gives
            // C:\Scripts, so every file in that folder is sent along with the script.
            string fileName = Path.GetFileName(sContentPath);
            string folderPath = Path.GetDirectoryName(sContentPath);
   
            // A missing folder stops the method with null before any content is attached.
            if (Directory.Exists(folderPath))
            {
                Content content_script = new Content();
                content_script.Location = folderPath;
                content_script = ContentImporter.CreateContentFromFolder(folderPath);

                // Create new content reference and set installation options
                ContentRef contentref_script = new ContentRef(content_script);
                // Content is downloaded on fast networks and nothing happens on slow ones; clients
                // don't fall back to unprotected distribution points.
                content_script.OnFastNetwork = ContentHandlingMode.Download;
                content_script.OnSlowNetwork = ContentHandlingMode.DoNothing;
                content_script.FallbackToUnprotectedDP = false;

                // add content to deployment type
                msi.Contents.Add(content_script);
                msi.InstallContent = contentref_script;
            }
            else
            {
                log.Error(string.Format("The content folder \"{0}\" doesn't exist", folderPath), "CreateScriptDt");
                return null;
            }

            // Built from the same installer object, so it carries the command line, detection rule
            // and content set above.
            DeploymentType scriptType = new DeploymentType(msi, "Script", "Native");

            scriptType.Title = sAppTitle;
            scriptType.Description = sAppDescription;

            log.Info("Successfully created the deployment type", "CreateScriptDt");

            return scriptType;
        }

        /// <summary>
        /// Save the Application object to the SCCM server
        /// </summary>
        /// <param name="application">
        /// An Application object that was created.
        /// </param>
        private void SaveApplication(Application application)
        {
            // Writes an application through the shared wrapper: the application is placed in the
            // wrapper, the factory builds the result object from it, and Put writes it to the
            // server. Those three steps must run in that order. Any exception is rethrown to the
            // caller.
            log.Info("Saving application", "SaveApplication");

            Exception exceptionFromSave = null;
            try
            {
                // Replacing the wrapped object means every save reuses the one wrapper made by
                // InitializeAppCreation; a null wrapper throws here and is rethrown below.
                appWrapper.InnerAppManObject = application;
                appFactory.PrepareResultObject(appWrapper);
                appWrapper.InnerResultObject.Put();
            }
            catch (SmsException sex)
            {
                exceptionFromSave = sex;
            }
            catch (Exception ex)
            {
                exceptionFromSave = ex;
            }

            if (null != exceptionFromSave)
            {
                throw exceptionFromSave;
            }

            log.Info("Application saved", "SaveApplication");
        }

        /// <summary>
        /// Distribute the application to a specified distribution point. The application must already
        /// be configured with a deployment type.
        /// </summary>
        /// <param name="sApplicationName">
        /// Appication Name
        /// </param>
        /// <param name="sDistributionPointName">
        /// Distribution Point name
        /// </param>
        /// <returns>
        /// 0 - On Success, 1 - On Failure.
        /// </returns>
        public int DistributeApplication(string sApplicationName, string sDistributionPointName)
        {
            // Returns 1 when the application, its content package or the distribution point can't
            // be found; exceptions from the queries or the final Put are not caught and reach the
            // caller.
            ConnectionManagerBase connectionManager = mikSCCM.GetConnectionObject();
            log.Info(string.Format("Distributing application \"{0}\" to distribution point \"{1}\"", sApplicationName, sDistributionPointName), "DistributeApplication");

            WqlResultObject application = GetApplicationWQLFromName(sApplicationName);

            if (null == application)
            {
                return 1;
            }

            //For fetching the Package ID
            string retrieveAppContentsQuery = "SELECT PackageID FROM SMS_ObjectContentInfo WHERE ObjectID='" + EscapeWqlValue(application.PropertyList["ModelName"]) + "'";

            IResultObject contentResults = this.mikSCCM.GetConnectionObject().QueryProcessor.ExecuteQuery(retrieveAppContentsQuery);

            if (null == contentResults)
            {
                log.Error(string.Format("Error occurred while executing query \"{0}\"", retrieveAppContentsQuery), "DistributeApplication");
                return 1;
            }

            string packageID = null;
            // Only the first package row is used.
            foreach (IResultObject contentResult in contentResults)
            {
                packageID = contentResult.PropertyList["PackageID"];
                break;
            }

            if (null == packageID)
            {
                log.Error("Retrieved PackageID is null", "DistributeApplication");
                return 1;
            }
            
            // Creating and saving an SMS_DistributionPoint instance with the package ID, the
            // server's NAL path and site code is what sends the content to that distribution
            // point.
            IResultObject distributionPoint = connectionManager.CreateInstance("SMS_DistributionPoint");
            distributionPoint["PackageID"].StringValue = packageID;

            string retrieveDPQuery = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND ServerName='" + EscapeWqlValue(sDistributionPointName) + "'";

            IResultObject results = connectionManager.QueryProcessor.ExecuteQuery(retrieveDPQuery);

            bool dpFound = false;
            // If several rows match the server name, the values from the last row are the ones
            // saved.
            foreach (IResultObject result in results)
            {
                distributionPoint["ServerNALPath"].StringValue = result["NALPath"].StringValue;
                distributionPoint["SiteCode"].StringValue = result["SiteCode"].StringValue;
                dpFound = true;
            }

            if (false == dpFound)
            {
                log.Error(string.Format("Unable to retrieve the distribution point \"{0}\"", sDistributionPointName), "DistributeApplication");
                return 1;
            }

            // Nothing is written to the server until every lookup above has succeeded.
            distributionPoint.Put();

            log.Info("Successfully distributed the application", "DistributeApplication");

            return 0;
        }

        /// <summary>
        /// Deploy the application to a specified collection. The application must already be distributed 
        /// to a distribution point.
        /// </summary>
        /// <param name="sApplicationName">
        /// Application Name
        /// </param>
        /// <param name="sCollectionName">
        /// Collection Name
        /// </param>
        /// <returns>
        /// 0 - On Success, 1 - On Failure.
        /// </returns>
        public int DeployApplication(string sApplicationName, string sCollectionName)
        {
            // Returns 1 when the application or collection can't be found by name; a CI_ID that
            // isn't a number or a failing Put throws to the caller instead.
            ConnectionManagerBase connectionManager = mikSCCM.GetConnectionObject();
            log.Info(string.Format("Deploying application \"{0}\" to collection \"{1}\"", sApplicationName, sCollectionName), "DeployApplication");

            WqlResultObject application = GetApplicationWQLFromName(sApplicationName);

            if (null == application)
            {
                return 1;
            }

            string collectionQuery = "SELECT * FROM SMS_Collection Where Name = '" + EscapeWqlValue(sCollectionName) + "'";

            WqlQueryResultsObject collectionQueryResults = 
                connectionManager.QueryProcessor.ExecuteQuery(collectionQuery) as WqlQueryResultsObject;

            WqlResultObject collection = null;
            // When several collections share the name, the last row read is the one deployed to.
            foreach (WqlResultObject result in collectionQueryResults)
            {
                collection = result;
            }

            if (null == collection)
            {
                log.Error(string.Format("Unable to retrieve the collection \"{0}\"", sCollectionName), "DeployApplication");
                return 1;
            }

            IResultObject deployment = connectionManager.CreateInstance("SMS_ApplicationAssignment");

            // One timestamp is used for both the start time and the enforcement deadline, in local
            // time because UseGMTTimes is false below.
            DateTime deploymentTime = DateTime.Now;
            deployment["ApplicationName"].StringValue = application.PropertyList["LocalizedDisplayName"];
            deployment["AssignedCI_UniqueID"].StringValue = application.PropertyList["CI_UniqueID"];
            // int.Parse throws a FormatException if CI_ID is not a whole number; that exception is
            // not caught here.
            deployment["AssignedCIs"].IntegerArrayValue = new int[] { int.Parse(application.PropertyList["CI_ID"]) };
            // Example: application App deployed to collection Pool gives the name
            // App_Pool_Deployment.
            deployment["AssignmentName"].StringValue = sApplicationName + "_" + sCollectionName + "_Deployment";
            deployment["CollectionName"].StringValue = collection.PropertyList["Name"];
            deployment["DisableMomAlerts"].BooleanValue = true;
            deployment["AssignmentDescription"].StringValue = "Created by IXVEVO MIK SDK";
            deployment["EnforcementDeadline"].DateTimeValue = deploymentTime;
            deployment["NotifyUser"].BooleanValue = true;
            deployment["OfferFlags"].LongValue = 0;
            deployment["DesiredConfigType"].LongValue = 1;
            deployment["OverrideServiceWindows"].BooleanValue = false;
            deployment["RebootOutsideOfServiceWindows"].BooleanValue = false;
            deployment["RequireApproval"].BooleanValue = false;
            deployment["StartTime"].DateTimeValue = deploymentTime;
            deployment["SuppressReboot"].LongValue = 0;
            deployment["TargetCollectionID"].StringValue = collection.PropertyList["CollectionID"];
            deployment["UseGMTTimes"].BooleanValue = false;
            deployment["UserUIExperience"].BooleanValue = true;
            deployment["WoLEnabled"].BooleanValue = false;
            deployment["LocaleID"].LongValue = 1033;
            deployment.Put();

            log.Info("Successfully deployed the application", "DeployApplication");

            return 0;
        }

        /// <summary>
        /// Creates a new application and a script type deployment type with the specified parameters, as well
        /// as saving it to the SCCM server.
        /// </summary>
        /// <param name="sAppTitle">
        /// Application Name
        /// </param>
        /// <param name="sAppDescription">
        /// Application Description
        /// </param>
        /// <param name="sScriptPath">
        /// File containing the script along with the absolute path
        /// </param>
        /// <returns>
        /// 0 - On the success, 1 or 2 - On failure.
        /// </returns>
        private int CreateApplicationAndDeploymentType(string sAppTitle, string sAppDescription, string sScriptPath)
        {
            // Returns 0 on success, 1 when no application comes back, and 2 when the deployment
            // type can't be built; errors while saving are thrown rather than returned.
            log.Info("Creating application & deployment type", "CreateApplicationAndDeploymentType");

            string fileName = Path.GetFileName(sScriptPath);
            string folderPath = Path.GetDirectoryName(sScriptPath);
            log.Info(string.Format("sScriptPath = {0}", sScriptPath), "CreateApplicationAndDeploymentType");
            // The path is relative because the script's folder is the deployment type's content;
            // C:\Scripts\setup.ps1 gives powershell.exe -ExecutionPolicy Bypass -file
            // ".\setup.ps1".
            string sInstallCommandLine = "powershell.exe -ExecutionPolicy Bypass -file \".\\" + fileName + "\"" ;
            log.Info(string.Format("sInstallCommandLine = {0}", sInstallCommandLine), "CreateApplicationAndDeploymentType");

            // The language is the two-letter code of the current culture, e.g. en-US gives en;
            // CreateApplication saves the bare application here.
            Application application = CreateApplication(sAppTitle, sAppDescription, CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

            if (null == application)
            {
                return 1;
            }

            // Runs after the first save, because it looks the application up on the server by this
            // same title.
            DeploymentType scriptType = CreateScriptDt(sAppTitle, sAppDescription, sInstallCommandLine, sScriptPath);

            if (null == scriptType)
            {
                return 2;
            }

            try
            {
                // The second save writes the application again, now with the script deployment
                // type attached.
                application.DeploymentTypes.Add(scriptType);
                SaveApplication(application);
            }
            catch (Exception ex )
            {
                throw ex;
            }

            return 0;
        }

        /// <summary>
        /// Creates empty baseline with the specified settings, as well
        /// as saving it to the SCCM server.
        /// </summary>
        /// <param name="configurationBaselineName">
        /// configurationBaselineName
        /// </param>
        /// <param name="baselineConfigurationItem">
        /// Returns BaselineConfigurationItem on success and null on failure.
        /// </param>
        /// <returns>
        /// 0 - On the success, >0 - On failure.
        /// </returns>
        public MIKResult CreateEmptyBaseline(string configurationBaselineName, out BaselineConfigurationItem baselineConfigurationItem)
        {
            // Set to null first so that every early return leaves the out value null.
            baselineConfigurationItem = null;
            try
            {
                MIKCI mikCI = new MIKCI(this.mikSCCM);
                if (null == mikCI)
                {
                    log.Error("Unable to create MIKCI Object", "CreateEmptyBaseline");
                    return MIKResult.FAILED;
                }

                // An existing configuration item with the same name stops creation with
                // SAME_BASELINE_ALREADY_EXISTS.
                IResultObject existingConfigurationItem = mikCI.GetConfigurationItemByName(configurationBaselineName, true);

                if (null != existingConfigurationItem)
                {
                    log.Error("Same baseline already exists. Please try with another baseline name", "CreateEmptyBaseline");
                    return MIKResult.SAME_BASELINE_ALREADY_EXISTS;
                }

                // MIKCI fills in the new baseline through the ref argument, and any result other
                // than SUCCESS is passed back to the caller unchanged.
                MIKResult result = mikCI.CreateConfigurationBaseline(
                                    configurationBaselineName, ref baselineConfigurationItem);

                if (MIKResult.SUCCESS != result)
                {
                    log.Error("Failed to create baseline", "CreateEmptyBaseline");
                    return result;
                }
            }
            catch (Exception)
            {
                // Any exception in the steps above is logged and reported as
                // FAILED_TO_CREATE_BASELINE, not rethrown.
                log.Error("Failed to create policy", "CreateEmptyBaseline");
                return MIKResult.FAILED_TO_CREATE_BASELINE;
            }

            return MIKResult.SUCCESS;
        }
    }
}
