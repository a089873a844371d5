/*
 * Four comparison conditions (equal, not equal, contains, does not contain), each with a
 * Description attribute giving its display text.
 */
using System.ComponentModel;

namespace IXVEVO.Server.MIK.Report
{
    public enum BulletinCondition
    {
        [Description("Equal to")]
        Equal = 0,
        [Description("Not Equal to")]
        NotEqual = 1,
        [Description("Contains")]
        Contain = 2,
        [Description("Does not contain")]
        NotContain = 3
    }
}
