using Plugin.MibeTia.Properties;

namespace Plugin.MibeTia
{
    /// <summary>
    /// Queries, labels and table settings that the dashboard pages share.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Summaries of all client devices of the site, with the 12 summary columns the dashboard counts.
        /// </summary>
        public const string HPImageAssistantSummaryQueryForDashboard =
            "SELECT DISTINCT SMS_G_System_HP_IMAGEASSISTANTSUMMARY.BIOSSetupSecurity, SMS_FullCollectionMembership.ResourceID, " +
            "SMS_G_System_HP_IMAGEASSISTANTSUMMARY.DeviceHealthCode, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.LastAnalyzedDate, " +
            "SMS_G_System_HP_IMAGEASSISTANTSUMMARY.LastOperationStatus, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.PostRemediationDeviceHealthStatus, " +
            "SMS_G_System_HP_IMAGEASSISTANTSUMMARY.CriticalActionRequiredCount, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.RecommendedActionRequiredCount, " +
            "SMS_G_System_HP_IMAGEASSISTANTSUMMARY.CriticalInstallationsFailureCount, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.RecommendedInstallationsFailureCount, " +
            "SMS_G_System_HP_IMAGEASSISTANTSUMMARY.CriticalInstallationsSuccessCount, SMS_G_System_HP_IMAGEASSISTANTSUMMARY.RecommendedInstallationsSuccessCount " +
            "FROM SMS_G_System_HP_IMAGEASSISTANTSUMMARY " +
            "RIGHT JOIN SMS_FullCollectionMembership ON SMS_FullCollectionMembership.ResourceID = SMS_G_System_HP_IMAGEASSISTANTSUMMARY.ResourceID " +
            "WHERE SMS_FullCollectionMembership.IsClient='1'";

        /// <summary>Labels of the health buckets, in the order of DeviceHealthCounts (good, fair, poor, no data).</summary>
        public static string[] DeviceHealthLocalizedStrings => new[] { Resources.Good, Resources.Fair, Resources.Poor, Resources.NoData };

        /// <summary>Labels of the severities, in the order of the critical / recommended counts.</summary>
        public static string[] SeverityLocalizedStrings => new[] { Resources.CriticalSeverity, Resources.RecommendedSeverity };

        /// <summary>Page sizes offered by the device table (values, then their labels).</summary>
        public static object[] LengthMenuOptions => new object[] { new[] { 10, 25, 50, 100 }, new[] { "10", "25", "50", "100" } };

        /// <summary>Members of a device row shown in the device table, in the order of its column labels.</summary>
        public static string[] DeviceTableKeysList => new[] { "Name", "Model", "BiosVersion", "SerialNumber", "DeviceHealthLabel", "LastOperationStatus", "LastAnalyzedDate" };
    }
}
