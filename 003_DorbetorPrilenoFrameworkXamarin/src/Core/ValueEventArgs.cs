using System;

namespace Dorbetor.Prileno.Framework.Xamarin.Core
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
