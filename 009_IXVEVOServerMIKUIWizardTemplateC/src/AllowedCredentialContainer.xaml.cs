/*
 * Holds a bindable collection of credential tuples and removes one when a delete event arrives,
 * keeping the last entry and warning instead. The collection lives in a dependency property so a
 * parent can bind it, and the handler reads it through the named root element, which is this
 * control itself.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.UI.Controls;
using System;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for AllowedCredentialContainer.xaml
    /// </summary>
    public partial class AllowedCredentialContainer : UserControl
    {
        #region Fields
        /// <summary>
        /// The property is registered without default metadata, so CredentialList is null until a
        /// value is set or bound.
        /// </summary>
        public static readonly DependencyProperty CredentialListProperty =
            DependencyProperty.Register("CredentialList",
                typeof(ObservableCollection<CredentialTuple>),
                typeof(AllowedCredentialContainer)
            );
        #endregion

        #region Properties
        public ObservableCollection<CredentialTuple> CredentialList
        {
            get { return (ObservableCollection<CredentialTuple>)GetValue(CredentialListProperty);}
            set {  SetValue(CredentialListProperty,value); }
        }

        #endregion

        #region Constructor
        public AllowedCredentialContainer()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void Credential_DeleteHandler(object sender, EventArgs e)
        {
            // The sender must itself be the tuple to remove; any other sender is ignored.
            CredentialTuple tuple = sender as CredentialTuple;
            if (tuple != null)
            {
                // With one entry left, removal is refused, so this handler never empties the list.
                if (allowedCredentialControl.CredentialList.Count == 1)
                {
                    MessageBox.Show(Properties.Resources.Cred_Warning_Msg);
                }
                else
                    allowedCredentialControl.CredentialList.Remove(tuple);
            }
        }
        #endregion
    }

}
