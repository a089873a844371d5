using System.ComponentModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities
{
    /// <summary>
    /// The recovery image type, in the order of the image type combo box (its SelectedIndex is cast to it).
    /// </summary>
    public enum HPImageType
    {
        [Description("Base image")]
        Base = 0,

        /// <summary>The full image; only with it may the platform drivers be left out.</summary>
        [Description("Full image")]
        Drivers = 1
    }
}
