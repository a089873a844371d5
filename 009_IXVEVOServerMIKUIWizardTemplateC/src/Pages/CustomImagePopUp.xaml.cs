/*
 * Opens a window whose state lives in a view model: each public constructor builds one, either
 * empty or from an existing CustomImage, and passes it to the private constructor, which binds it.
 */
using System.Windows;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.ViewModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages
{
    /// <summary>
    /// The dialog that adds or edits one custom recovery image source (URL, user name, password).
    /// </summary>
    public partial class CustomImagePopUp : Window
    {
        public CustomImagePopUpViewModel CustomImagePopUpViewModel { get; }

        public CustomImagePopUp() : this(new CustomImagePopUpViewModel())
        {
        }

        public CustomImagePopUp(CustomImage customImage) : this(new CustomImagePopUpViewModel(customImage))
        {
        }

        private CustomImagePopUp(CustomImagePopUpViewModel viewModel)
        {
            InitializeComponent();
            CustomImagePopUpViewModel = viewModel;
            // Handing over Close lets the view model shut this window by calling its CloseAction.
            viewModel.CloseAction = Close;
            DataContext = viewModel;
        }
    }
}
