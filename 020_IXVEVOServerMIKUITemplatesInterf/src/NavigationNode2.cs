/*
 * Navigation tree node that carries its page control and icon and raises PropertyChanged when Hide
 * is assigned, so a bound view can show or hide it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public class NavigationNode2 : NavigationNode, INotifyPropertyChanged
    {
        private bool _hide;
        private bool _exclude;
        public new NavigationNode2 Parent { set; get; }
        /// <summary>
        /// Hides the base Children; the controller's traversal and search read only this
        /// collection.
        /// </summary>
        public new ObservableCollection<NavigationNode2> Children { set; get; }
        public Control PageControl { set; get; }

        public bool Hide 
        { 
            get
            {
                return _hide;
            }
            set
            {
                _hide = value; 
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hide"));
            }
        }

        public bool Exclude
        {
            get
            {
                return _exclude;
            }
            set
            {
                _exclude = value;
                // Excluding a node also hides it, raising the Hide change; clearing Exclude shows
                // it again.
                Hide = value;
            }
        }

        public Bitmap Icon { set; get; }

        public NavigationNode2()
        {
            Hide = false;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
