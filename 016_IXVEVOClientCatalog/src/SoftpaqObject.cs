/*
 * Carries one catalog update between the list builders and their callers. GetDriverList and
 * GetSoftwareList copy it field by field from an Update table row, and leave SHA256, Status,
 * SizeInLong, BytesDownloaded, CvaTitle and the ConfigMgr fields to be set elsewhere.
 */
using IXVEVO.Client.Common;
using System.Collections.Generic;

namespace IXVEVO.Client.Catalog
{
    /// <summary>
    /// Represents a softpaq
    /// </summary>
    public class SoftpaqObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Category { get; set; }
        public string DateReleased { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Megabyte text with two decimals, or the raw byte text when the conversion gives 0.
        /// </summary>
        public string Size { get; set; }
        public string MD5 { get; set; }
        public string SHA256 { get; set; }
        public string CvaFileUrl { get; set; }
        public string ReleaseNotesUrl { get; set; }
        public string SSMCompliant { get; set; }
        public string DPBCompliant { get; set; }
        public string Keyword { get; set; }
        public int IsSuperseded { get; set; }  // Use 0 for not superseded and 1 for superseded
        /// <summary>
        /// 1 when the catalog's S value for this update is "0", otherwise 0; once flagged, it is
        /// the opposite of IsSuperseded.
        /// </summary>
        public int IsLatest { get; set; }
        public DownloadImportStatus Status { get; set; }
        public string Purpose { get; set; }
        public ulong SizeInLong { get; set; }
        public bool ExistInConfigMgr { get; set; }
        public string ObjectIdInConfigMgr { get; set; }
        public string SilentInstall { get; set; }
        public long BytesDownloaded { get; set; }
        public string CvaTitle { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// Created with each instance, so errors can be appended without a null check.
        /// </summary>
        public List<string> Errors = new List<string>();
    }
}
