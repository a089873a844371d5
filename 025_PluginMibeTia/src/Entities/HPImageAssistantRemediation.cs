/*
 * Records one remediation attempt as string fields added to Device: component and package id,
 * status, return code and description, reboot flag, result, and date.
 */
using IXVEVO.Manageability.ConfigurationManager.Entities;

namespace Plugin.MibeTia.Entities
{
    public class HPImageAssistantRemediation : Device
    {
        public string ComponentName;

        public string SoftPaqId;

        public string Status;

        public string ReturnDescription;

        public string RebootRequired;

        public string Result;

        public string ReturnCode;

        public string RemediationId;

        public string Date;
    }
}
