/*
 * SetProperty stores a value and raises PropertyChanged, named after the calling property, only
 * when the value changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DorteTec.Views.Models
{
    public class BaseViewModel : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Static object.Equals handles nulls and uses any overridden Equals, so strings
            // compare by content and collections by reference. Setting Nome to "A" twice raises
            // the event once.
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means that a handler removed between the null check and
            // Invoke cannot cause a call on null.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
