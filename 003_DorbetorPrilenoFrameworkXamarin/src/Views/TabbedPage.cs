/*
 * A tabbed page that hands content, navigation-bar state, interaction wiring and back-button
 * handling to a ViewBaseComponent. It creates each tab's view model lazily, when that tab becomes
 * current. On a tab change it unwraps a NavigationPage to the page it shows. If that view has no
 * view model, or one not initialized before navigation, it asks an IViewModelManager from the
 * Autofac scope to create one, then runs post-navigation initialization. An opt-in flag lets the
 * back button act inside the current tab's navigation stack before falling back to the component.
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
using Page = Xamarin.Forms.Page;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Dorbetor.Prileno.Framework.Xamarin.Views
{
    public class TabbedPage<TViewModel, TRootControl> : global::Xamarin.Forms.TabbedPage,
        IView<TViewModel>
        where TViewModel : ViewModelBase
        where TRootControl : IRootViewControl
    {
        #region Binding source properties
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(TabbedPage<TViewModel, TRootControl>), propertyChanged: ContentPropertyChanged);
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(TabbedPage<TViewModel, TRootControl>), true, propertyChanged: HasNavigationBarChanged);
        #endregion
        #region private attributes
        /// <summary>
        /// Autofac scope used on each tab change to resolve IViewModelManager. The scope is also
        /// passed to that manager.
        /// </summary>
        private readonly ILifetimeScope _container;
        #endregion
        #region Constructors
        public TabbedPage(ILifetimeScope container) : base()
        {
            _container = container;
            // The component is created before InitRoot and before any delegating property is used.
            Component = new ViewBaseComponent<TabbedPage<TViewModel, TRootControl>, TViewModel>(this, ContentProperty, HasNavigationBarProperty);

            Component.InitRoot<TRootControl>();

            On<global::Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
        #endregion
        #region public properties
        public virtual TViewModel ViewModel 
        { 
            get => BindingContext as TViewModel; 
            set => BindingContext = value; 
        }
        ViewModelBase IView.ViewModel { get => ViewModel; set => ViewModel = value as TViewModel; }

        public IViewComponent<TViewModel> Component { get; private set; }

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

        /// <summary>
        /// When true, a back press is first offered to the current tab while that tab has more than
        /// one page in its stack. The bindable default is false.
        /// </summary>
        public bool UseCurrentPageBackButtonAction
        {
            get => (bool)GetValue(UseCurrentPageBackButtonActionProperty);
            set => SetValue(UseCurrentPageBackButtonActionProperty, value);
        }
        #endregion
        public static void HasNavigationBarChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var meBase = bindable as TabbedPage<TViewModel, TRootControl>;
            meBase.Component.HasNavigationBarChanged(meBase, oldValue, newValue);
        }
        public static void ContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var meBase = bindable as TabbedPage<TViewModel, TRootControl>;
            meBase.Component.ContentPropertyChanged(meBase, oldValue, newValue);
        }
        #region public methods
        public void Init(TViewModel viewModel)
        {
            Component.Init(viewModel);
        }
        public virtual void OnViewModelAttached()
        {
        }

        /// <summary>
        /// Copies this page's IsBackVisible to each child's view model. Children are resolved with
        /// GetIView, and those without a view model are skipped.
        /// </summary>
        public void UpdateNavigationVisibility()
        {
            Component.UpdateNavigationVisibility();

            // Update the navigation visibility of the other pages.
            foreach (var page in this.Children)
            {
                IView view = page.GetIView();
                if (view.ViewModel != null)
                {
                    view.ViewModel.IsBackVisible = this.ViewModel.IsBackVisible;
                }

            }
        }
        #endregion
        #region overriden methods
        /// <summary>
        /// Declared async void, so the tab switch does not wait for view-model creation and
        /// initialization to finish.
        /// </summary>
        protected override async void OnCurrentPageChanged()
        {
           base.OnCurrentPageChanged();

            Page currentPage = this.CurrentPage;
            // A tab wrapped in a NavigationPage is represented by the page it currently shows.
            if (currentPage is NavigationPage)
            {
                currentPage = (currentPage as NavigationPage).CurrentPage;
            }
            var view = currentPage as IView;

            // Create the view model the first time
            if (view.ViewModel == null || !view.ViewModel.IsInitializedBeforeNavigation)
            {
                // Resolved on each qualifying tab change rather than kept in a field.
                IViewModelManager viewModelManager = _container.Resolve<IViewModelManager>();
                await viewModelManager.CreateAndAssociateToView(view, _container);

                // Init the view model according the navigation
                await view?.ViewModel?.InitializeAfterNavigationIfNecessaryAsync();

                // ViewAppearing is sent from here only on Android, and only when the current tab
                // is not the first child. No other platform gets a ViewAppearing call from this
                // method.
                if (Device.RuntimePlatform == Device.Android) // Android launches ViewAppearing twice, at start
                {
                    if (Children != null && CurrentPage != Children[0])
                    {
                        view?.ViewModel?.ViewAppearing();
                    }
                }
            }

        }

        protected bool SetInteraction(ref IInteraction fromViewProperty,
           Expression<Func<TViewModel, IInteraction>> toViewModelProperty,
           IInteraction value, EventHandler eventHandler)
        {
            return Component.SetInteraction(ref fromViewProperty, toViewModelProperty, value, eventHandler);
        }
        protected bool SetInteraction<T>(ref IInteraction<T> fromViewProperty,
            Expression<Func<TViewModel, IInteraction<T>>> toViewModelProperty,
            IInteraction<T> value, EventHandler<ValueEventArgs<T>> eventHandler)
        {
            return Component.SetInteraction<T>(ref fromViewProperty, toViewModelProperty, value, eventHandler);
        }
        #endregion
        /// <summary>
        /// Example: with the flag on and the current tab's stack holding two pages, the press goes
        /// to that tab's page and true is returned, so the component is not consulted. With one
        /// page, or with the flag off, the component decides.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (UseCurrentPageBackButtonAction)
            {
                // Modify the normal behaviour : try come back on the current page
                if (this.CurrentPage.Navigation.NavigationStack.Count > 1)
                {
                    this.CurrentPage.SendBackButtonPressed();

                    return true;
                }
            }

            return Component.OnBackButtonPressed();
        }
        #region Binding properties
        /// <summary>
        /// Read and written by the UseCurrentPageBackButtonAction property. It has no change
        /// callback, so switching it only affects later back presses.
        /// </summary>
        public static readonly BindableProperty UseCurrentPageBackButtonActionProperty = BindableProperty.Create("UseCurrentPageBackButtonAction", typeof(bool), typeof(TabbedPage<TViewModel, TRootControl>), false);

        #endregion
    }
}
