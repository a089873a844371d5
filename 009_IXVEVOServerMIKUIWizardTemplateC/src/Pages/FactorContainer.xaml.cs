using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages
{
    /// <summary>
    /// The credential factors a logon or session policy entry is made of: each factor of FactorList is a toggle;
    /// up to three picks are kept in availableCredentialOptions.SelectedCredentials, and after each pick the
    /// page's CredentialVisibility tells which factors may follow.
    /// </summary>
    public partial class FactorContainer : System.Windows.Controls.UserControl
    {
        private const int MaxFactors = 3;

        private ObservableCollection<string> factorList = new ObservableCollection<string>();

        /// <summary>The rules of the page being shown (logon or session policy).</summary>
        public static CredentialVisibility CredeVisibility { get; set; }

        /// <summary>The factors offered when nothing is picked.</summary>
        public ObservableCollection<string> FactorList
        {
            get { return factorList; }
            set
            {
                factorList = value ?? new ObservableCollection<string>();
                availableCredentialOptions.SelectedCredentials.Clear();
                Show(factorList);
            }
        }

        public FactorContainer()
        {
            InitializeComponent();
        }

        private void Show(IEnumerable<string> factors)
        {
            var toggles = new List<CredentialFactor>();
            foreach (string factor in factors)
            {
                var toggle = new CredentialFactor { CredentialText = factor };
                toggle.tgbtn.Content = factor;
                toggle.tgbtn.IsChecked = availableCredentialOptions.SelectedCredentials.Contains(factor);
                toggle.ClickedEvent += Factor_Clicked;
                toggles.Add(toggle);
            }
            availableCredentialOptions.ItemsSource = toggles;
        }

        private void Factor_Clicked(object sender, RoutedEventArgs e)
        {
            var button = (ToggleButton)sender;
            string factor = (string)button.Content;
            List<string> selected = availableCredentialOptions.SelectedCredentials;

            if (button.IsChecked == true)
            {
                bool allowed = selected.Count < MaxFactors
                    && selected.All(entry => CredeVisibility == null || CredeVisibility.validateEntryToAdd(entry, factor));
                if (allowed)
                {
                    selected.Add(factor);
                }
            }
            else
            {
                // A later pick depends on the earlier ones, so it goes with them.
                int index = selected.IndexOf(factor);
                if (index >= 0)
                {
                    selected.RemoveRange(index, selected.Count - index);
                }
            }

            if (selected.Count == 0 || CredeVisibility == null)
            {
                Show(factorList);
                return;
            }
            CredeVisibility.GetDisabledCredentials(selected, out List<string> next);
            Show(selected.Concat(selected.Count < MaxFactors ? next.Where(name => !selected.Contains(name)) : Enumerable.Empty<string>()));
        }
    }
}
