/*
 * Lists the kinds of Wi-Fi profile, each with a Description attribute holding its display text.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.UI.Controls;

namespace IXVEVO.Server.MIK.BCU.UI.PrebootWifi
{
    public enum ProfileType
    {
        /// <summary>
        /// Invalid is zero, so default(ProfileType) reads as Invalid; the rest follow as 1 to 4.
        /// </summary>
        [System.ComponentModel.Description("Invalid")]
        Invalid=0,
        [System.ComponentModel.Description("Personal")]
        Personal,
        [System.ComponentModel.Description("EAPTLS")]
        EapTls,
        [System.ComponentModel.Description("TTLS")]
        EapTtls,
        [System.ComponentModel.Description("PEAP")]
        EapPeap
    }
}
