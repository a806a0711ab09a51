/*
 * Base class giving view models INotifyPropertyChanged. Derived setters call OnPropertyChanged
 * with the property name after a real change; the default empty name tells WPF that all properties
 * changed.
 */
using System.ComponentModel;

namespace MireBex
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = "")
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected ViewModelBase()
        {
            
        }
        #endregion
    }
}
