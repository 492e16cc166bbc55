/*
 * Hosts a master and a detail page and hands content, navigation-bar state, interaction wiring and
 * back-button handling to a ViewBaseComponent. It also drives the view-model lifecycle of its two
 * child pages. On the first OnAppearing, it resolves an IViewModelManager from the Autofac scope
 * and creates view models for the master and then the detail. It then runs their post-navigation
 * initialization and sets a flag, so later appearances only send ViewAppearing to the detail. When
 * the master or detail is a NavigationPage, the page that NavigationPage currently shows is the
 * one treated as the IView. Opening and closing the master (IsPresented) sends appearing and
 * disappearing notifications to the master's view model.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.Page;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Dorbetor.Prileno.Framework.Xamarin.Views
{
    /// <summary>
    /// Generic over the view-model type and a root control type that the component installs in the
    /// constructor. The view model lives in BindingContext.
    /// </summary>
    public class MasterDetailPage<TViewModel, TRootControl> : 
        global::Xamarin.Forms.MasterDetailPage,
        IView<TViewModel>
        where TViewModel : ViewModelBase
        where TRootControl : IRootViewControl
    {
        #region Binding source properties
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(TabbedPage<TViewModel, TRootControl>), propertyChanged: ContentPropertyChanged);
        /// <summary>
        /// Defaults to true. Changes go to the component through HasNavigationBarChanged.
        /// </summary>
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(TabbedPage<TViewModel, TRootControl>), true, propertyChanged: HasNavigationBarChanged);
        #endregion
        #region private attributes
        /// <summary>
        /// Autofac scope used to resolve IViewModelManager. The same scope is passed to that
        /// manager when view models are created.
        /// </summary>
        readonly ILifetimeScope _container;
        /// <summary>
        /// Set only after the first OnAppearing has created and initialized the master and detail
        /// view models. Every later OnAppearing takes the lighter else branch.
        /// </summary>
        bool _isInitialized;
        #endregion
        public MasterDetailPage(ILifetimeScope container) : base()
        {
            _container = container;
            // The component must exist before InitRoot and before anything reads Content or
            // HasNavigationBar, because those properties delegate to it.
            Component = new ViewBaseComponent<MasterDetailPage<TViewModel, TRootControl>, TViewModel>(this, ContentProperty, HasNavigationBarProperty);

            Component.InitRoot<TRootControl>();

            // iOS-specific setting that keeps the page content inside the safe area.
            On<global::Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // Subscribes to the page's own property changes so IsPresented changes reach the
            // master's view model.
            this.PropertyChanged += MasterDetailPage_PropertyChanged;
        }

        public virtual TViewModel ViewModel 
        { 
            // Returns null when BindingContext holds something other than a TViewModel.
            get => BindingContext as TViewModel; 
            set => BindingContext = value; 
        }

        /// <summary>
        /// Explicit non-generic implementation. Assigning a view model of another type stores null,
        /// because of the as-cast.
        /// </summary>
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

        public static void HasNavigationBarChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var meBase = bindable as MasterDetailPage<TViewModel, TRootControl>;
            meBase.Component.HasNavigationBarChanged(meBase, oldValue, newValue);
        }
        public static void ContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var meBase = bindable as MasterDetailPage<TViewModel, TRootControl>;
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
        /// After the component updates this page, copies this page's IsBackVisible to the detail's
        /// and then the master's view model. Each child is unwrapped from a NavigationPage first,
        /// and a child without a view model is skipped.
        /// </summary>
        public void UpdateNavigationVisibility()
        {
            Component.UpdateNavigationVisibility();
            if(GetDetailView()?.ViewModel != null)
            {
                // Update the navigation visibility of the detail view
                GetDetailView().ViewModel.IsBackVisible = this.ViewModel.IsBackVisible;

            }
            if(GetMasterView()?.ViewModel != null)
            {
                // Update the navigation visibility of the master view
                GetMasterView().ViewModel.IsBackVisible = this.ViewModel.IsBackVisible;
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
        #region overriden methods

     
        /// <summary>
        /// Declared async void, so the caller does not wait. The awaited creation and
        /// initialization below can still be running after this method returns.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Create and initialize the view models only the first time
            if (!_isInitialized)
            {
                // Master
                await this.CreateAndAssociateToView(this.Master);
                // Detail
                await this.CreateAndAssociateToView(this.Detail);


                // Both view models are created before either one is initialized, so the two
                // initializations see both pages already associated.
                IView masterView = GetMasterView();
                IView detailView = GetDetailView();

                if (masterView?.ViewModel != null)
                {
                    // Init the view model according the navigation
                    await masterView.ViewModel?.InitializeAfterNavigationIfNecessaryAsync();
                }
                if (detailView?.ViewModel != null)
                {
                    // Init the view model according the navigation
                    await detailView.ViewModel.InitializeAfterNavigationIfNecessaryAsync();
                    // Only the detail gets ViewAppearing here. The master's view model is notified
                    // through IsPresented changes instead.
                    detailView.ViewModel.ViewAppearing();

                }

                _isInitialized = true;
            }
            else
            {
                // Later appearances reuse the existing view models and only notify the detail.
                IView detailView = GetDetailView();
                if (detailView?.ViewModel != null)
                {
                    detailView.ViewModel.ViewAppearing();
                }
            }

        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (this.Detail != null)
            {
                // Like GetDetailView, a detail wrapped in a NavigationPage resolves to the page
                // it currently shows.
                IView otherView = GetDetailView();
                if (otherView != null && otherView.ViewModel != null)
                {
                    otherView.ViewModel?.ViewDisappearing();
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return Component.OnBackButtonPressed();
        }
        #endregion
        #region internal methods
        protected IView GetMasterView()
        {
            // Example: if Master is a NavigationPage showing a ViewBase, that ViewBase is
            // returned. If the NavigationPage has no CurrentPage, the ?? falls back to the
            // NavigationPage itself. The result is null when the chosen page is not an IView.
            Page masterItem = (Master as NavigationPage)?.CurrentPage ?? Master;

            return masterItem as IView;
        }
 
        protected IView GetDetailView()
        {
            Page childCurrentPage = (Detail as NavigationPage)?.CurrentPage ?? Detail;

            return childCurrentPage as IView;
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Reacts only to IsPresented. true sends ViewAppearing and false sends ViewDisappearing.
        /// Master is cast directly without unwrapping, so a master wrapped in a NavigationPage gets
        /// no notification here.
        /// </summary>
        private void MasterDetailPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsPresented))
            {
                if (Master != null)
                {
                    IView view = this.Master as IView;
                    if (view != null && view.ViewModel != null)
                    {
                        if (this.IsPresented)
                        {
                            view.ViewModel.ViewAppearing();
                        }
                        else
                        {
                            view.ViewModel.ViewDisappearing();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unwraps a NavigationPage to its current page, or casts the page directly. It then asks
        /// an IViewModelManager, resolved fresh on each call, to create and associate the view
        /// model. The view passed along is null when the page is not an IView.
        /// </summary>
        private async Task CreateAndAssociateToView(Page page)
        {
            NavigationPage navPage = page as NavigationPage;
            IView view;
            if (navPage != null)
            {
                view = navPage.CurrentPage as IView;
            }
            else
            {
                view = page as IView;
            }

            IViewModelManager viewModelManager = _container.Resolve<IViewModelManager>();
            await viewModelManager.CreateAndAssociateToView(view, _container);
        }
        #endregion
    }
}
