namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities
{
    /// <summary>
    /// Persistence (reinstall) settings of a watched application: whether it is on, and where and how the
    /// installer that restores the application is fetched and run.
    /// </summary>
    public class Persistence
    {
        public bool Enabled { get; set; }

        public string DownloadUrl { get; set; }

        public string InstallerFilename { get; set; }

        public string InstallerPublisher { get; set; }

        public string InstallerCommand { get; set; }

        public bool IsCustom { get; set; }
    }
}
