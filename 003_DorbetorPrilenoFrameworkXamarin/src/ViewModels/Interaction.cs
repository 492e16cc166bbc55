using System;
using Dorbetor.Prileno.Framework.Xamarin.Core;

namespace Dorbetor.Prileno.Framework.Xamarin.ViewModels
{
    /// <summary>
    /// Provides a simple interaction that can be requested and then raised
    /// </summary>
    public class Interaction : IInteraction
    {
        public event EventHandler Requested;

        #region IInteraction implementation
        /// <summary>
        /// Raise the interaction
        /// </summary>
        public void Raise()
        {
            // Copying the delegate first means a handler removed by another thread between the
            // check and the call cannot cause a null invocation.
            EventHandler requested = Requested;
            if (requested != null)
            {
                // With no subscriber, raising does nothing.
                requested(this, EventArgs.Empty);
            }
        }
        #endregion
    }

    /// <summary>
    /// Provides a means of requesting and then raising an interaction notification with some form of context
    /// </summary> 
    public class Interaction<T> : IInteraction<T>
    {
        public event EventHandler<ValueEventArgs<T>> Requested;

        #region IInteraction implementation
        /// <summary>
        /// Raise the interaction with a given context
        /// </summary>
        /// <param name="request">The request context that would indicate what is required of some viewmodel interacting with this</param>
        public void Raise(T request)
        {
            // Same local copy as the non-generic Raise so the null check and the call see one
            // delegate.
            EventHandler<ValueEventArgs<T>> requested = Requested;

            if (requested != null)
            {
                // Each raise wraps the request in a new argument object.
                requested(this, new ValueEventArgs<T>(request));
            }
        }
        #endregion
    }
}
