/*
 * Defines the helper a page delegates to for its view-model wiring: content and navigation-bar
 * values, the root control that hosts the content, appearing and disappearing forwarding,
 * back-button handling and the linking of interaction objects between view and view-model.
 */
using System;
using System.Linq.Expressions;
using Xamarin.Forms;
using Dorbetor.Prileno.Framework.Xamarin.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;

namespace Dorbetor.Prileno.Framework.Xamarin.Views
{
    public interface IViewComponent<TViewModel> where TViewModel : ViewModelBase
    {
        View Content { get; set; }
        bool HasNavigationBar { get; set; }
        IRootViewControl Root { get; }
        void ContentPropertyChanged(IView<TViewModel> uc, object oldValue, object newValue);
        void HasNavigationBarChanged(IView<TViewModel> uc, object oldValue, object newValue);
        void ViewAppearing(object sender, EventArgs e);
        void ViewDisappearing(object sender, EventArgs e);
        void Init(TViewModel viewModel);
        void InitRoot<TRootControl>() where TRootControl : IRootViewControl;
        /// <summary>
        /// The expression names the view-model property that receives the same interaction instance
        /// assigned to the view-side field.
        /// </summary>
        bool SetInteraction(ref IInteraction fromViewProperty, Expression<Func<TViewModel, IInteraction>> toViewModelProperty, IInteraction value, EventHandler eventHandler);
        bool SetInteraction<T>(ref IInteraction<T> fromViewProperty, Expression<Func<TViewModel, IInteraction<T>>> toViewModelProperty, IInteraction<T> value, EventHandler<ValueEventArgs<T>> eventHandler);
        bool OnBackButtonPressed();
        void UpdateNavigationVisibility();
    }
}
