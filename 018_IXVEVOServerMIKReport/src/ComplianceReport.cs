/*
 * A serializable report of device compliance for one collection and report type. Generate fetches
 * the rows through ReportUtils and keeps them in resultList, which ResultObject exposes and Export
 * writes as CSV. That field is not serialized, so Load restores only the name, update time,
 * collection and type, and Generate must run again before Export has data.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Report.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXVEVO.Server.MIK.Report
{
    [Serializable]
    class ComplianceReport : MIKReportImp
    {
        /// <summary>
        /// Excluded from binary serialization; stays null until Generate runs.
        /// </summary>
        [NonSerialized] protected List<DeviceComplianceInformation> resultList;

        public ComplianceReport()
        {

        }

        public ComplianceReport(string collectionName, ReportType type)
        {
            this.collectionName = collectionName;
            this.ReportType = type;
        }
        public override bool IsValid
        {
            get
            {
                // Valid only with a non-empty collection name and a report type other than NONE.
                if (!string.IsNullOrEmpty(collectionName) &&
                    ReportType != ReportType.NONE)
                    return true;
                return false;
            }
        }

        public override string QueryString 
        {
            get => String.Format("Devices compliant with {0} in collection {1}",
                WPFUserControls.Helper.EnumUtils.GetDescriptionString(ReportType), collectionName);
        }

        public ReportType ReportType { get; set; }

        public override bool Export(string sFilePath)
        {
            // Nothing has been generated yet, so there is nothing to export.
            if (resultList == null)
                return false;

            try
            {
                // An empty path writes no file yet still returns true; any write error is logged
                // and returns false.
                if (!sFilePath.Equals(""))
                {
                    using (StreamWriter fileWriter = new StreamWriter(sFilePath))
                    {
                    fileWriter.WriteLine("Device ID, Name, Model, Compliance");
                    foreach (var row in resultList)
                    {
                        // One line per device with fields joined by commas and no quoting; the
                        // boolean is written as Compliant or Non Compliant.
                        fileWriter.WriteLine(String.Format("{0},{1},{2},{3}", row.DeviceInfo.DeviceId, row.DeviceInfo.DeviceName,
                        row.DeviceInfo.Model, row.IsCompliant?"Compliant":"Non Compliant"));
                    }
                    
                    fileWriter.Flush();
                    fileWriter.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex, "Export");
                return false;
            }
            return true;
        }

        public override bool Load(string sReportName)
        {
            string loadPath = ReportIOUtils.GetReportFolderPath();
            // The saved file is named after the report, with the hwreport extension, inside the
            // report folder.
            string saveTaskPath = Path.Combine(loadPath, String.Format("{0}.{1}", sReportName, "hwreport"));
            try
            {
                ComplianceReport report;
                using (Stream stream = new FileStream(saveTaskPath, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // A SerializationBinder resolves the types named in the stream while it is
                    // deserialized.
                    formatter.Binder = new ReportSerializationBinder();
                    report = (ComplianceReport)formatter.Deserialize(stream);
                    stream.Dispose();
                }

                // Only these fields are copied onto this instance; resultList is left as it was.
                name = report.name;
                lastUpdatedTime = report.lastUpdatedTime;
                collectionName = report.collectionName;
                ReportType = report.ReportType;
                return true;
                
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex, "Load");
                return false;
            }

        }

        public override object Generate()
        {
            // Each call replaces the previous rows.
            resultList = ReportUtils.GetComplianceInformationList(collectionName, ReportType);
            return resultList;
        }

        public override object ResultObject
        {
            get 
            {
                return resultList;
            }
        }
    }
}
