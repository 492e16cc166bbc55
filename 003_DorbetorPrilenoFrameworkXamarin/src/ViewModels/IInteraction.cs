using System;
using Dorbetor.Prileno.Framework.Xamarin.Core;

namespace Dorbetor.Prileno.Framework.Xamarin.ViewModels
{
    /// <summary>
    /// A request a view model raises and its view handles.
    /// </summary>
    public interface IInteraction
    {
        event EventHandler Requested;

        void Raise();
    }

    /// <summary>
    /// A request carrying a value of type T.
    /// </summary>
    public interface IInteraction<T>
    {
        event EventHandler<ValueEventArgs<T>> Requested;

        void Raise(T request);
    }
}
