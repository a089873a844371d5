/*
 * Enums naming the report kinds and the categories of drivers, BIOS entries and updates that
 * reports deal with. StringValue attributes attach display text to the members of every enum here
 * except ReportType.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Report.Properties;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Windows.Controls;
using WPFUserControls.Helper;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Its members carry no StringValue text, unlike the other enums in this file.
    /// </summary>
    public enum ReportType
    {
        UNKNOW,
        COMPLIANCE,
        LATEST,
        MISSING
    }

    public enum DriverCategory
    {
        /// <summary>
        /// UNKNOW maps to an empty string, so it has no display text.
        /// </summary>
        [StringValue("")]
        UNKNOW,
        [StringValue("Driver - Chipset")]
        CHIPSET,
        [StringValue("Driver - Graphics")]
        GRAPHICS,
        [StringValue("Driver - Audio")]
        AUDIO,
        [StringValue("Driver - Keyboard, Mouse and Input Devices")]
        KEYBOARD_MOUSE_INPUT,
        [StringValue("Manageability - Driver")]
        MANAGEABILITY,
        [StringValue("Driver - Network")]
        NETWORK,
        [StringValue("Driver - Storage")]
        STORAGE,
        [StringValue("Driver - System Management")]
        SYSTEM_MANAGEMENT

    }

    public enum BIOSType
    {
        [StringValue("")]
        UNKNOW,
        [StringValue("BIOS Current Version")]
        CURRENT_VERSION,
        [StringValue("BIOS Installed")]
        INSTALLED,
        [StringValue("BIOS Minimum approved version")]
        MINIMUM

    }

    /// <summary>
    /// Each text is the member name in mixed case; for example, MANAGEABILITYAPP maps to
    /// ManageabilityApp.
    /// </summary>
    public enum LatestUpdateType
    {
        [StringValue("Application")]
        APPLICATION,
        [StringValue("BIOS")]
        BIOS,
        [StringValue("Driver")]
        DRIVER,
        [StringValue("Firmware")]
        FIRMWARE,
        [StringValue("Other")]
        OTHER,
        [StringValue("ManageabilityApp")]
        MANAGEABILITYAPP,
        [StringValue("ManageabilityBIOS")]
        MANAGEABILITYBIOS,
        [StringValue("ManageabilityDriver")]
        MANAGEABILITYDRIVER,
        [StringValue("ManageabilityAny")]
        MANAGEABILITYANY,
        [StringValue("Impactful")]
        IMPACTFUL
    }
    public enum MissingUpdateType
    {
        /// <summary>
        /// Display text for each kind of missing update.
        /// </summary>
        [StringValue("New BIOS Available")]
        NEW_BIOS_AVAILABLE,
        [StringValue("Driver Pack Missing")]
        DRIVER_PACK_MISSING,
        [StringValue("Softpaq Missing")]
        SOFTPAQ_MISSING
    }
    
}
