/*
 * Gives derived classes OnPropertyChanged, which raises PropertyChanged with the given name only
 * when a handler is attached.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Hosui
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
