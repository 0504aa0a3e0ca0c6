using System.ComponentModel;
using System.Windows;

namespace MasterDrummer
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">the property that has a new value</param>
        protected void OnNotifyPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while nothing subscribes; invoking it then would throw.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether an object instance is in design-mode,
        /// e.g. when shown in the VisualStudio WPF designer.
        /// </summary>
        /// <returns>True if design-time, otherwise will return False when at runtime.</returns>
        public bool IsDesignTime
        {
            // Treated as design time when no application exists, or when it is the base
            // Application type rather than the app's own subclass.
            get { return Application.Current == null || Application.Current.GetType() == typeof(Application); }
        }
    }
}
