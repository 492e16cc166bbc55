using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dorbetor.Prileno.Framework.Xamarin.Models
{
    /// <summary>
    /// Base of bindable objects: raises PropertyChanged when a property gets a new value.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and notifies; an equal value changes nothing and returns false.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Same as SetProperty for a collection; handler moves from the old collection to the new one.
        /// </summary>
        protected bool SetINotifyCollectionChangedProperty<T>(ref T field, T value, NotifyCollectionChangedEventHandler handler, [CallerMemberName] string propertyName = null)
            where T : INotifyCollectionChanged
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            if (field != null)
            {
                field.CollectionChanged -= handler;
            }

            if (value != null)
            {
                value.CollectionChanged += handler;
            }

            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }
}
