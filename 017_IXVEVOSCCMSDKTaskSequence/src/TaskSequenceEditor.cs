/*
 * Reads and edits the step tree of a task sequence package through the provider method
 * SMS_TaskSequencePackage.GetSequence. TaskSequenceParser fetches the sequence object and its
 * top-level Steps, and TaskSequenceEditor loads those steps when constructed. The editor can then
 * search the steps for a group, or return a list with new steps spliced in at the first step of a
 * given WMI class, rewriting nested group lists in place. RetrieveSteps separately builds and
 * prints a name-only TaskSequenceStep tree. WMIConnection opens an SCCMConnection and copies its
 * connection object, site code and server name once it reports open.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;

namespace IXVEVO.SCCM.SDK.TaskSequence
{
    public class TaskSequenceEditor
    {
        protected TaskSequenceParser parser;

        /// <summary>
        /// Holds the top-level steps loaded at construction, or null if StepsParser failed; the
        /// public methods treat null like an empty list.
        /// </summary>
        public List<IResultObject> TaskSequenceSteps { get; set; }

        /// <summary>
        /// Calls GetSequence for the package and converts each top-level step, in order, through
        /// GetStepDetails. Any exception, including one from the recursion, is printed and turned
        /// into a null return, so callers must check for null. A sequence with no steps yields an
        /// empty list.
        /// </summary>
        public static List<TaskSequenceStep> RetrieveSteps(IResultObject taskSequence, ConnectionManagerBase connection)
        {
            List<TaskSequenceStep> stepsList = new List<TaskSequenceStep>();
            Dictionary<string, object> inParams = new Dictionary<string, object>();
            try
            {
                inParams.Add("TaskSequencePackage", taskSequence);
                var tsSteps = connection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", inParams).GetSingleItem("TaskSequence").GetArrayItems("Steps");
                foreach (IResultObject step in tsSteps)
                {
                    TaskSequenceStep taskSequenceStep = GetStepDetails(step);
                    stepsList.Add(taskSequenceStep);
                }
                return stepsList;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Recursively copies a step's Name and children into a TaskSequenceStep, printing each
        /// name to the console. Children are read only when the Steps entry exists and its text is
        /// non-empty; otherwise Steps is set to null.
        /// </summary>
        private static TaskSequenceStep GetStepDetails(IResultObject step)
        {
            
            try
            {
                TaskSequenceStep taskSequenceStep = new TaskSequenceStep();
                taskSequenceStep.StepName = step["Name"].StringValue;
                Console.Write(taskSequenceStep.StepName);

                if (step.PropertyList.ContainsKey("Steps"))
                {
                    // PropertyList holds strings, so Length is the length of the stored text, not
                    // a count of child steps.
                    int length = step.PropertyList["Steps"].Length;

                    if (length > 0)
                    {
                        taskSequenceStep.Steps = new List<TaskSequenceStep>();
                        foreach (IResultObject subStepObject in step.GetArrayItems("Steps"))
                        {
                            Console.Write("\n" + "".PadLeft(step.PropertyList["Steps"].Length));
                            taskSequenceStep.Steps.Add(GetStepDetails(subStepObject));
                        }
                    }
                    else
                    {
                        taskSequenceStep.Steps = null;
                    }
                }
                else
                {
                    taskSequenceStep.Steps = null;
                }

                return taskSequenceStep;
            }
            catch (SmsException)
            {
                throw;
            }
        }

        /// <summary>
        /// Instance state shared by the public methods and their recursive helpers. foundGroupItem
        /// ends the group search early, and filterStepAdded stops the new steps from being inserted
        /// at more than one match. Each public method resets its flag before starting.
        /// </summary>
        private bool foundGroupItem = false;
        private bool filterStepAdded = false;

        /// <summary>
        /// The fetched sequence must be stored on the parser before StepsParser runs, since
        /// StepsParser reads that stored object; without it StepsParser returns null. Errors from
        /// GetTaskSequence propagate out of the constructor.
        /// </summary>
        public TaskSequenceEditor(ConnectionManagerBase connection, IResultObject taskSequencePackage)
        {
            this.parser = new TaskSequenceParser(connection, taskSequencePackage);
            this.parser.TaskSequence = parser.GetTaskSequence();
            TaskSequenceSteps = new List<IResultObject>();
            TaskSequenceSteps = parser.StepsParser();
        }

        /// <summary>
        /// Add Step in Existing List of Steps at Based on Filter Name and Place (Front or back of the step)
        /// </summary>
        /// <param name="newStepsList"></param> 
        /// <param name="filterName"></param>
        /// <param name="addStepbefore"></param>
        /// <returns></returns>
        public List<IResultObject> AddStepInExistingList(List<IResultObject> newStepsList, string filterName, bool addStepbefore = true)
        {
            filterStepAdded = false;
            // Nothing can match, so the result is a copy of the new steps in their given order.
            if (TaskSequenceSteps == null || TaskSequenceSteps.Count == 0)
            {
                var retStepsListEmpty = new List<IResultObject>();
                //if there are no steps in the Task Sequence just add new steps
                foreach (var item in newStepsList)
                {
                    retStepsListEmpty.Add(item);
                }
                return retStepsListEmpty;
            }

            // Example: top-level [A, G, C], where G's ObjectClass equals filterName, and new steps
            // [X, Y]. With addStepbefore true the result is [A, X, Y, G, C]; with false it is [A,
            // G, X, Y, C]. TaskSequenceSteps itself is not reassigned, though nested group lists
            // are rewritten.
            var retStepsList = AddNewStepInChildren(newStepsList, TaskSequenceSteps, filterName, addStepbefore);

            // No step of the filter class was found at any depth, so the new steps go at the end:
            // [A, C] plus [X, Y] gives [A, C, X, Y].
            if (!filterStepAdded)
            {
                foreach (var item in newStepsList)
                {
                    retStepsList.Add(item);
                }
            }
            return retStepsList;
        }

        /// <summary>
        /// Check if Group with the specified class name and Name Filter is Existing in the Steps List recursively.
        /// </summary>
        /// <param name="classFilter"></param>
        /// <param name="nameFilter"></param>
        /// <returns></returns>
        public bool IsGroupWithFilterExist(string classFilter, string nameFilter)
        {
            foundGroupItem = false;
            if (TaskSequenceSteps != null && TaskSequenceSteps.Count > 0)
            {
                FindInChildrenGroupRecursive(TaskSequenceSteps, classFilter, nameFilter);
            }

            return foundGroupItem;
        }

        /// <summary>
        /// Depth-first search for a step whose ObjectClass and Name equal the filters, compared
        /// ordinally and case-sensitively. It descends into any step with a Steps property,
        /// whatever its class, and stops once the flag is set. A missing Name gives null, which
        /// matches only a null nameFilter.
        /// </summary>
        private void FindInChildrenGroupRecursive(List<IResultObject> steps, string classFilter, string nameFilter)
        {
            if (steps != null && !foundGroupItem)
            {
                foreach (var step in steps)
                {
                    if (string.Equals(step.ObjectClass, classFilter))
                    {
                        step.PropertyList.TryGetValue("Name", out string groupName);
                        if (string.Equals(groupName, nameFilter))
                        {
                            foundGroupItem = true;
                            return;
                        }
                    }

                    if (step.PropertyList.ContainsKey("Steps") && !foundGroupItem)
                    {
                        FindInChildrenGroupRecursive(step.GetArrayItems("Steps"), classFilter, nameFilter);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds one level of the list: steps of the filter class are handled here, and other
        /// steps with children are rebuilt recursively. A matched step's own children are not
        /// searched, and only the first match in traversal order gets the new steps. With
        /// addStepbefore true, every match is also dropped when IsStepPresent finds a new step with
        /// the same Name, so the new step takes its place.
        /// </summary>
        private List<IResultObject> AddNewStepInChildren(List<IResultObject> stepsToAddList, List<IResultObject> steps, string filterName, bool addStepbefore = false)
        {
            var listOfSteps = new List<IResultObject>();
            if (steps != null)
            {
                foreach (var step in steps)
                {
                    if (string.Equals(step.ObjectClass, filterName))
                    {
                        if (!addStepbefore)
                        {
                            listOfSteps.Add(step);
                        }

                        if (!filterStepAdded)
                        {
                            filterStepAdded = true;
                            foreach (var newStep in stepsToAddList)
                            {
                                listOfSteps.Add(newStep);
                            }
                        }

                        if (addStepbefore && !IsStepPresent(stepsToAddList, step, filterName))
                        {
                            listOfSteps.Add(step);
                        }
                    }
                    else
                    {
                        if (step.PropertyList.ContainsKey("Steps"))
                        {
                            var replacementverb = AddNewStepInChildren(stepsToAddList, step.GetArrayItems("Steps"), filterName, addStepbefore);
                            // Writes the rebuilt child list back onto the existing group object,
                            // so the change is visible through TaskSequenceSteps.
                            step.SetArrayItems("Steps", replacementverb);
                        }
                        listOfSteps.Add(step);
                    }
                }
            }
            return listOfSteps;
        }

        /// <summary>
        /// Returns true only when filterName is one of the three listed classes and some step in
        /// the list has the same Name text as step. For other classes it is always false, so those
        /// matches are never dropped.
        /// </summary>
        private bool IsStepPresent(List<IResultObject> steps, IResultObject step, string filterName)
        {
            bool isPresent = false;
            if (filterName == "SMS_TaskSequence_ApplyDriverPackageAction" || filterName == "SMS_TaskSequence_DownloadPackageContentAction" || filterName == "SMS_TaskSequence_InstallSoftwareAction")
            {
                foreach (var item in steps)
                {
                    if (step.PropertyList["Name"] == item.PropertyList["Name"])
                    {
                        isPresent = true;
                        break;
                    }
                }
            }
            return isPresent;
        }

    }

    public class TaskSequenceParser
    {
        private ConnectionManagerBase connection;
        private IResultObject tsPackage;
        private IResultObject taskSequence;

        public IResultObject TaskSequencePackage
        {
            get { return tsPackage; }
            set { tsPackage = value; }
        }

        public IResultObject TaskSequence
        {
            get { return taskSequence; }
            set { taskSequence = value; }
        }

        public List<IResultObject> Steps { get; set; }

        public TaskSequenceParser(ConnectionManagerBase connection, IResultObject tsPackage)
        {
            this.connection = connection;
            this.tsPackage = tsPackage;
        }

        public IResultObject GetTaskSequence()
        {
            try
            {
                Dictionary<string, object> inParams = new Dictionary<string, object>();
                inParams.Add("TaskSequencePackage", this.tsPackage);
                return connection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", inParams).GetSingleItem("TaskSequence");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("Failed to get the SMS_TaskSequence Object.\n Error:{0}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Requires TaskSequence to be set first. On any exception, including an unset
        /// TaskSequence, it prints the error and returns null while Steps stays an empty list.
        /// </summary>
        public List<IResultObject> StepsParser()
        {
            Steps = new List<IResultObject>();
            try
            {
                Steps = this.taskSequence.GetArrayItems("Steps");
                return Steps;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.InnerException);
                return null;
            }
        }

    }

    public class TaskSequenceStep
    {
        public string StepName { get; set; }
        public List<TaskSequenceStep> Steps { get; set; }
    }

    /// <summary>
    /// Connection, ServerSiteCode and the server name are filled in only when the SCCMConnection
    /// reports open; otherwise they stay null. The finalizer closes the SCCMConnection whenever the
    /// garbage collector reclaims this object.
    /// </summary>
    public class WMIConnection
    {
        public SCCMConnection SccmConnection;

        public WMIConnection(ConnectionManagerBase connection = null)
        {
            SccmConnection = new SCCMConnection(connection);
            if (SccmConnection.ConnectionOpened())
            {
                Connection = SccmConnection.GetConnectionObject();
                ServerSiteCode = SccmConnection.GetSiteServerCode();
                m_ServerName = SccmConnection.GetSiteServerName();
            }
        }

        public WMIConnection(string serverName, string userName, string password)
        {
            SccmConnection = new SCCMConnection(serverName, userName, password);
            if (SccmConnection.RemoteConnectionOpened())
            {
                Connection = SccmConnection.GetConnectionObject();
                ServerSiteName = SccmConnection.GetSiteServerName();
                ServerSiteCode = SccmConnection.GetSiteServerCode();

            }
        }

        ~WMIConnection()
        {
            // Runs on the finalizer thread at a time the code doesn't control.
            SccmConnection.CloseConnection();
        }

        private ConnectionManagerBase connection;

        public ConnectionManagerBase Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        private string m_ServerName;
        /// <summary>
        /// Get the Server Name of the SCCM Server that we want to access 
        /// </summary>
        /// <returns> SCCM Server Name </returns>
        public string ServerSiteName
        {
            get { return m_ServerName; }
            set { m_ServerName = value; }
        }

        private string m_ServerCode;

        /// <summary>
        /// Get the Site Code of the SCCM Server that we want to access
        /// </summary>
        public string ServerSiteCode
        {
            get { return m_ServerCode; }
            set { m_ServerCode = value; }
        }
    }
}
