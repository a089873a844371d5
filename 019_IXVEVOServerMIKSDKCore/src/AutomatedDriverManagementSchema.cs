/*
 * Plain settings classes for automated driver management. AutomatedDriverManagementSetting groups
 * four sub-objects for categories, softpaq types, actions and compliance, and every leaf value is
 * held as a string with no parsing or validation here.
 */
using System;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class AutomatedDriverManagementSetting
    {
        /// <summary>
        /// Sub-objects stay null until assigned, so readers must check them before reading their
        /// strings.
        /// </summary>
        public Categories Categories { get; set; }
        public SoftpaqType SoftpaqType { get; set; }
        public Actions Action { get; set; }
        public Compliance Compliance { get; set; }
    }

    public class Categories
    {
        public string BIOS { get; set; }
        public string Driver { get; set; }
        public string Firmware { get; set; }
        public string Software { get; set; }
    }

    public class SoftpaqType
    {
        public string Routine { get; set; }
        public string Recommend { get; set; }
        public string Critical { get; set; }
    }

    public class Actions
    {
        public string UpdatesOnlyInstalled { get; set; }
        public string UpdateExistingMachine { get; set; }
    }

    public class Compliance
    {
        public string Measure { get; set; }
    }
}
