namespace IXVEVO.Client.Common
{
    /// <summary>
    /// Download and import state of a softpaq or a driver / software package configuration
    /// </summary>
    public enum DownloadImportStatus
    {
        None
    }
}
