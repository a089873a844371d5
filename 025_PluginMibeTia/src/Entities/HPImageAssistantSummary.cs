/*
 * Adds per-device counts to Device: items needing action, failed installations and successful
 * installations, each split into critical and recommended. It also holds health, BIOS setup
 * security and last-run text. The counts are int properties, but most text values are public
 * fields, so code that reads only properties skips them; PostRemediationDeviceHealthCode is the
 * one text value exposed as a property.
 */
using IXVEVO.Manageability.ConfigurationManager.Entities;

namespace Plugin.MibeTia.Entities
{
    public class HPImageAssistantSummary : Device
    {
        public int CriticalActionRequiredCount { get; set; }

        public int RecommendedActionRequiredCount { get; set; }

        public int CriticalInstallationsFailureCount { get; set; }

        public int RecommendedInstallationsFailureCount { get; set; }

        public int CriticalInstallationsSuccessCount { get; set; }

        public int RecommendedInstallationsSuccessCount { get; set; }

        public string DeviceHealthCode;

        public string DeviceHealthLabel;

        public string BiosSetupSecurity;

        public string LastAnalyzedDate;

        public string LastOperationStatus;

        public string PostRemediationDeviceHealthCode { get; set; }

    }
}
