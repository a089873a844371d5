namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities
{
    /// <summary>
    /// A domain group offered for the password bypass, with its SID and whether it is ticked.
    /// </summary>
    public class ActiveDirectoryGroup : PropertyChangedBase
    {
        private bool isSelected;

        public string SIDName { get; set; }

        public string GroupName { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged();
            }
        }
    }
}
