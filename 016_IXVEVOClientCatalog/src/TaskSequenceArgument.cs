/*
 * Data holders for one import run and the task sequence built from it. ImportSettings groups the
 * chosen OS, the settings page, the per-platform driver and software configs and the task sequence
 * arguments. Its fields are created with each instance, while OperatingSystemObj and the string
 * and list properties of the other types start as null until set.
 */
using System.Collections.Generic;

namespace IXVEVO.Client.Catalog
{
    public class ImportSettings
    {
        public OperatingSystem OperatingSystemObj { get; set; }
        public SettingsPageSetting SettingsPage = new SettingsPageSetting();
        public List<DriverConfig> DriverConfigs = new List<DriverConfig>();
        public List<SoftwareConfig> SoftwareConfigs = new List<SoftwareConfig>();
        public TaskSequenceArgument taskSequenceArgument = new TaskSequenceArgument();
    }

    public class TaskSequenceArgument
    {
        public TaskSequenceMode Mode { get; set; }
        public string TaskSequenceName { get; set; }
        public string TaskSequenceDescription { get; set; }
        public string TaskSequenceID { get; set; }
        public string Category { get; set; }
        public List<DriverStepInput> DriverPackIDList { get; set; }
        /// <summary>
        /// Uses the software step input shape, with a single program or a list of programs, rather
        /// than DriverStepInput.
        /// </summary>
        public List<SoftwarePackInput> DriverAsSoftwarePackIDList { get; set; }
        public List<SoftwarePackInput> SoftwarePackIDList { get; set; }
        public bool IsDownloadAndImportWorkflow { get; set; }
    }

    public class SoftwarePackInput
    {
        public string SoftwarePackID { get; set; }
        public string StepName { get; set; }
        public List<string> SelectedPlatforms { get; set; }
        public string OsID { get; set; }
        public string Program { get; set; }
        public List<string> Programs { get; set; }
        public string Description { get; set; }
    }

    public class DriverStepInput
    {
        public string StepName { get; set; }
        public string DriverPackID { get; set; }
        public string Description { get; set; }
        public List<string> SelectedPlatforms { get; set; }
        public string OsID { get; set; }
    }
}
