using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IXVEVO.Manageability.BiosAlias
{
    /// <summary>
    /// An actual BIOS setting behind an alias, with the values it may take and the value the user selected.
    /// </summary>
    public class SettingDefinition : INotifyPropertyChanged
    {
        private object _selectedValue = string.Empty;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public DatatypeEnumeration Type { get; set; }
        public List<SettingValue> Values { get; set; } = new List<SettingValue>();

        /// <summary>Default value (Item1) and its label (Item2); null when the file gives none.</summary>
        public Tuple<string, string> Default { get; set; }

        /// <summary>The selected value; never null (an empty string when nothing is selected).</summary>
        public object SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                _selectedValue = value ?? string.Empty;
                OnPropertyChanged(nameof(SelectedValue));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
