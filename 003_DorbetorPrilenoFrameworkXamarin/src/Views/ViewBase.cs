/*
 * An abstract content-page base for single views that keeps its TViewModel in BindingContext. It
 * hands content, navigation-bar state, interaction wiring and back-button handling to a
 * ViewBaseComponent. The component receives this page together with the Content and
 * HasNavigationBar bindable properties, and their static change callbacks route back to it. Unlike
 * the master-detail and tabbed variants, it takes no Autofac scope and creates no view models
 * itself. Subclasses supply the page and decide TRootControl.
 */
using System;
using System.Linq.Expressions;
using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Services;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Dorbetor.Prileno.Framework.Xamarin.Views
{
    public abstract class ViewBase<TViewModel, TRootControl> :
        ContentPage, 
        IView<TViewModel>
        where TViewModel : ViewModelBase
        where TRootControl : IRootViewControl
    {
        #region Binding source properties
        /// <summary>
        /// Backing property for Content. ContentPropertyChanged forwards each change to the
        /// instance's component.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ViewBase<TViewModel,TRootControl>), propertyChanged: ContentPropertyChanged);
        /// <summary>
        /// Defaults to true. HasNavigationBarChanged forwards each change to the component.
        /// </summary>
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(ViewBase<TViewModel, TRootControl>), true, propertyChanged: HasNavigationBarChanged);
        #endregion
        #region Constructors
        /// <summary>
        /// Protected, so only subclasses construct it. The component must exist before InitRoot
        /// installs the TRootControl root.
        /// </summary>
        protected ViewBase():base()
        {
            Component = new ViewBaseComponent<ViewBase<TViewModel, TRootControl>, TViewModel>(this, ContentProperty, HasNavigationBarProperty);

            Component.InitRoot<TRootControl>();

            // iOS-specific setting that keeps content inside the safe area.
            this.On<global::Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
        #endregion
        #region public properties
        public virtual TViewModel ViewModel 
        { 
            // Null when BindingContext is not a TViewModel.
            get => BindingContext as TViewModel; 
            set => BindingContext = value; 
        }

        /// <summary>
        /// The explicit interface setter stores null for a view model of another type, because of
        /// the as-cast.
        /// </summary>
        ViewModelBase IView.ViewModel { get => ViewModel; set => ViewModel = value as TViewModel; }

        /// <summary>
        /// Get-only and assigned once in the constructor, so each delegating member below can rely
        /// on it being set.
        /// </summary>
        public IViewComponent<TViewModel> Component { get; }

        public View Content 
        {
            get => Component.Content;
            set => Component.Content = value;
        }
        public virtual bool HasNavigationBar
        {
            get => Component.HasNavigationBar;
            set => Component.HasNavigationBar = value;
        }
        #endregion
        public static void HasNavigationBarChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var meBase = bindable as ViewBase<TViewModel, TRootControl>;
            meBase.Component.HasNavigationBarChanged(meBase, oldValue, newValue);
        }
        public static void ContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var meBase = bindable as ViewBase<TViewModel, TRootControl>;
            meBase.Component.ContentPropertyChanged(meBase, oldValue, newValue);
        }
        #region public methods
        public void Init(TViewModel viewModel)
        {
            Component.Init(viewModel);
        }
        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        public virtual void OnViewModelAttached()
        {
        }

        public void UpdateNavigationVisibility()
        {
            Component.UpdateNavigationVisibility();
        }
        #endregion
        #region overriden methods
        protected override bool OnBackButtonPressed()
        {
            return Component.OnBackButtonPressed();
        }
        #endregion

        /// <summary>
        /// Passes the view's backing field by reference so the component can replace it. The
        /// expression names the view-model property to pair it with, and the returned flag comes
        /// from the component.
        /// </summary>
        protected bool SetInteraction(ref IInteraction fromViewProperty,
           Expression<Func<TViewModel, IInteraction>> toViewModelProperty,
           IInteraction value, EventHandler eventHandler)
        {
            return Component.SetInteraction(ref fromViewProperty, toViewModelProperty, value, eventHandler);
        }
        /// <summary>
        /// Generic form of the overload above for interactions that carry a value of type T to a
        /// ValueEventArgs handler.
        /// </summary>
        protected bool SetInteraction<T>(ref IInteraction<T> fromViewProperty,
            Expression<Func<TViewModel, IInteraction<T>>> toViewModelProperty,
            IInteraction<T> value, EventHandler<ValueEventArgs<T>> eventHandler)
        {
            return Component.SetInteraction<T>(ref fromViewProperty, toViewModelProperty, value, eventHandler);
        }
    }
}
