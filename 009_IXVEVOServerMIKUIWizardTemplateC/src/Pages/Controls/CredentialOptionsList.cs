using System.Collections.Generic;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages.Controls
{
    /// <summary>
    /// The list of credential factor toggles of a FactorContainer, with the factors picked so far, in order.
    /// </summary>
    public class CredentialOptionsList : ItemsControl
    {
        public List<string> SelectedCredentials { get; } = new List<string>();
    }
}
