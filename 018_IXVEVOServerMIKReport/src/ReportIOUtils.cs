/*
 * Static helpers for report files kept in one machine-wide folder under CommonApplicationData. A
 * report is identified by its file name without the extension, and the list, load and delete
 * helpers all use the hwreport extension. Failures are logged and returned as an empty list, null
 * or false, never as exceptions.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXVEVO.Server.MIK.Report
{
    internal static class ReportIOUtils
    {
        /// <summary>
        /// The extensions are stored without a dot; callers add it with the "{0}.{1}" format.
        /// </summary>
        public const String HardwareReportExt = "hwreport";
        public const String ComplianceReportExt = "compreport";

        public static string GetReportFolderPath()
        {
            // CommonApplicationData is shared across user accounts, so every user on the machine
            // sees the same reports.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXVEVO", "IXVEVO MIK", "Reports");
        }

        public static List<string> GetSavedHardwareReportFileNames()
        {
            List<string> reportFileNmaes = new List<string>();

            try
            {
                String reportFolderPath = GetReportFolderPath();
                DirectoryInfo folder = new DirectoryInfo(reportFolderPath);
                // A missing folder throws DirectoryNotFoundException, which is logged and produces
                // an empty list.
                FileInfo[] files = folder.GetFiles(String.Format("*.{0}", HardwareReportExt));


                foreach (var file in files)
                {
                    // For example, "Quarterly.hwreport" becomes "Quarterly", which is the name
                    // LoadReport and DeleteReport expect.
                    reportFileNmaes.Add(Path.GetFileNameWithoutExtension(file.FullName));
                }
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e);
            }
            return reportFileNmaes;
        }

        public static IMIKReport LoadReport(string sReportName)
        {
            string sReportFolderPath = GetReportFolderPath();
            string sFilePath = Path.Combine(sReportFolderPath, String.Format("{0}.{1}", sReportName, HardwareReportExt));

            try
            {

                using (Stream openFileStream = File.Open(sFilePath, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter deserializer = new BinaryFormatter();
                    // Type resolution during deserialization goes through
                    // ReportSerializationBinder, which receives the type names stored in the
                    // stream.
                    deserializer.Binder = new ReportSerializationBinder();
                    // A stored object that is not an IMIKReport throws InvalidCastException, which
                    // the catch turns into null.
                    IMIKReport report = (IMIKReport)deserializer.Deserialize(openFileStream);
                    return report;
                }
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e);
                return null;
            }

       }

        public static bool DeleteReport(string sReportName)
        {
            try
            {
                string sReportFolderPath = GetReportFolderPath();
                // File.Delete does not throw for a file that does not exist, so deleting a missing
                // report still returns true.
                System.IO.File.Delete(Path.Combine(sReportFolderPath, String.Format("{0}.{1}", sReportName, HardwareReportExt)));
                return true;
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e);
            }
            return false;


        }
    }
}
