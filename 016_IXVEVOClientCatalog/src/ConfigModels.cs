using System.Collections.Generic;
using IXVEVO.Client.Common;

namespace IXVEVO.Client.Catalog
{
    #region Common Import Setting

    #region SettingsPageSetting

    /// <summary>
    /// Import setting UI page model definition
    /// </summary>
    public class SettingsPageSetting
    {
        #region Common Settings

        public string DriverShare { get; set; } // This is a UNC share where we will place the extracted Drivers.
        public string DriverPackageShare { get; set; } // This is a UNC share location where we will place the DriverPackages.
        public string SoftwarePackageShare { get; set; } // This is a UNC share location where we will place the SoftwarePackages.
        public bool UseHttps { get; set; }

        /// <summary> 
        /// A list of Distribution Points selected in page UI
        /// </summary>
        public List<string> SelectedDP { get; set; }

        public bool ContinueOnError { get; set; }
        public bool UseHttp { get; set; }
        #endregion
    }

    #endregion

    #region Driver Platform Config

    /// <summary>
    /// Driver granular setting for an Driver Platform
    /// </summary>
    public class DriverConfig
    {
        public Platform platform { get; set; }
        public bool DoCreateDriverpaq { get; set; }
        public string DriverPackageName { get; set; }
        public string DriverPackageVersion { get; set; }
        public string DriverPackageDescription { get; set; }
        public bool UseSPNumAsCategory { get; set; }
        public bool UseSPInfoAsLoc { get; set; }
        public List<SoftpaqObject> DriverList { get; set; }
        public DownloadImportStatus DriverImportStatus { get; set; }
        public bool WillBeOverwritten { get; set; }
    }
    #endregion

    #region software platform config
    /// <summary>
    /// Software granular setting for an Software Platform
    /// </summary>
    public class SoftwareConfig
    {
        public Platform platform { get; set; }
        public string SoftwarePackageName { get; set; }
        public string SoftwarePackageVersion { get; set; }
        public string SoftwarePackageDescription { get; set; }
        public List<SoftpaqObject> SoftwareList { get; set; }
        public bool DoCreateSoftpaq { get; set; }
        public DownloadImportStatus SoftwareImportStatus { get; set; }
        public bool WillBeOverwritten { get; set; }
    }
    #endregion
    #endregion
}
