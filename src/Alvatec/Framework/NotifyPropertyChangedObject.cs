using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.Framework
{
    /// <summary>
    /// Base for definitions whose property setters tell listeners which property changed.
    /// </summary>
    [DataContract]
    public class NotifyPropertyChangedObject : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private PropertyChangingEventHandler propertyChanging;

        /// <summary>
        /// Implemented explicitly, so that subclasses can call PropertyChanging(name) before they
        /// store a new value.
        /// </summary>
        event PropertyChangingEventHandler INotifyPropertyChanging.PropertyChanging
        {
            add { propertyChanging += value; }
            remove { propertyChanging -= value; }
        }

        protected void PropertyChanging(string propertyName)
        {
            propertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and tells listeners, when it differs from the one held.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, propertyName);
        }
    }
}
