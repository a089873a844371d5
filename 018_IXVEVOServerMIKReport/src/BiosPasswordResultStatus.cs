/*
 * Three-state result of a BIOS password check, each value carrying its display text in a
 * Description attribute.
 */
using System.ComponentModel;

namespace IXVEVO.Server.MIK.Report
{
    public enum BiosPasswordResultStatus
    {
        [Description("Set")]
        Set = 0,
        [Description("Not Set")]
        NotSet = 1,
        [Description("Unknown")]
        Unknown = 2
    }
}
