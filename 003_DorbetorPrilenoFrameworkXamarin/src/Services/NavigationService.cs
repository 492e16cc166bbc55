/*
 * Drives page navigation for a Xamarin.Forms app in which each view model type maps to a page
 * built by the view model manager. Pages go onto the application's main NavigationPage or onto the
 * NavigationPage selected inside a master-detail or tabbed layout, and NestedOrMainPage picks that
 * target for back-stack work. An initialize method must run first: it stores the Autofac scope
 * used to resolve view models and the deep link service, then shows the first page. For a deep
 * link, the last stack item is navigated to and the earlier items are inserted beneath it.
 */
using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorbetor.Prileno.Framework.Xamarin.Services
{
    public class NavigationService : INavigationService
    {
        #region Fields

        /// <summary>
        /// Assigned only by the initialize methods, and read by every navigation and deep-link
        /// resolution, so one of those methods must run first.
        /// </summary>
        private ILifetimeScope _container; // Need to keep this for internal nav
        private readonly IViewModelManager _viewModelManager;

        #endregion

        #region Constructors

        public NavigationService(IViewModelManager viewModelManager)
        {
            _viewModelManager = viewModelManager;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads the entry just below the top of the target stack, so the stack needs at least two
        /// entries; GoBackAsync reads it only after CanGoBack. A wrapping NavigationPage yields its
        /// root page's view model, e.g. in [A, Nav(B), C] this gives B's view model.
        /// </summary>
        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                var navigationStack = NestedOrMainPage.Navigation.NavigationStack;
                var previousPage = navigationStack[navigationStack.Count - 2];

                if (previousPage is NavigationPage navigationPage)
                    return navigationPage.RootPage.BindingContext as ViewModelBase;

                return previousPage.BindingContext as ViewModelBase;
            }
        }

        public bool CanGoBack => NestedOrMainPage?.Navigation?.NavigationStack != null && NestedOrMainPage.Navigation.NavigationStack.Count > 1;

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Prefers the NavigationPage nested inside a detail or tab and falls back to the main
        /// page. It is null if neither is a NavigationPage.
        /// </summary>
        public NavigationPage NestedOrMainPage => (NestedNavigationPage ?? Application.Current?.MainPage) as NavigationPage;

        private NavigationPage NestedNavigationPage
        {
            get
            {
                if (Application.Current?.MainPage != null)
                {
                    // Finds the detail in three shapes: the main page is a MasterDetailPage; the
                    // main NavigationPage's current page is one; or main NavigationPage, then a
                    // NavigationPage, then a MasterDetailPage. Any other shape examines the main
                    // page itself.
                    Page page = Application.Current.MainPage is MasterDetailPage masterDetailPage
                        ? masterDetailPage.Detail
                        : (Application.Current.MainPage is NavigationPage mainNavigationPage &&
                           mainNavigationPage.CurrentPage is MasterDetailPage masterDetailPage2)
                                ? masterDetailPage2.Detail
                                : (Application.Current.MainPage is NavigationPage mainNavigationPage2 &&
                                   mainNavigationPage2.CurrentPage is NavigationPage nestedNavigationPage &&
                                   nestedNavigationPage.CurrentPage is MasterDetailPage nestedMasterDetailPage)
                                        ? nestedMasterDetailPage.Detail
                                        : Application.Current.MainPage;

                    // A tabbed detail yields its selected tab only when that tab is a
                    // NavigationPage.
                    if (page is MultiPage<Page> tabbedDetailPage)
                        return tabbedDetailPage.CurrentPage as NavigationPage;

                    // Otherwise the page must be a NavigationPage whose innermost current page is
                    // a MultiPage; any other shape gives null.
                    return (page.GetNavigationPageCurrentPage() as MultiPage<Page>)?.CurrentPage as NavigationPage;
                }

                return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This will check the subclasses of the hostView element to determine if the back button should be disabled or not.
        /// </summary>
        /// <param name="hostView">The parent element which is hosting BackButton element.</param>
        /// <returns>True if it can still go back page so the back button should be visible;False otherwise.</returns>
        public bool ViewCanGoBack(Page hostView)
        {
            // Records what each stack entry shows, unwrapping NavigationPage entries to their
            // innermost page. The result is true only if hostView sits past the first entry: with
            // [Nav(A), Nav(B)], host B has index 1 and gives true, while A, or a host not found,
            // gives false.
            List<Page> tempPages = new List<Page>();
            if (NestedOrMainPage?.Navigation?.NavigationStack != null)
            {
                foreach (var navigationStackItem in NestedOrMainPage?.Navigation?.NavigationStack)
                {
                    var page = navigationStackItem;

                    if (navigationStackItem is NavigationPage)
                    {
                        page = navigationStackItem.GetNavigationPageCurrentPage();
                    }

                    tempPages.Add(page);
                }
            }

            return tempPages.IndexOf(hostView) > 0;
        }

        public async Task InitializeAsync<TViewModel>(ILifetimeScope container) where TViewModel : ViewModelBase
        {
            // Both initialize overloads navigate with onTopLevel set.
            await InitializeInternalAsync<TViewModel, object>(container, null, false);
        }

        public async Task InitializeAsync<TViewModel, TParam>(ILifetimeScope container, TParam param) where TViewModel : ViewModelBase<TParam>
        {
            await InitializeInternalAsync<TViewModel, TParam>(container, param, true);
        }

        public async Task InitializeFromDeeplinkAsync(Uri deeplink, ILifetimeScope container)
        {
            // Stored before navigating, because NavigateToDeepLinkAsync resolves IDeepLinkService
            // from this scope.
            _container = container;

            await NavigateToDeepLinkAsync(deeplink);

            IsInitialized = true;
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            // The flags passed are setParameter, parameter, insideParent, onTopLevel and
            // initializeAfterNavigation. This default push wraps the page in its own
            // NavigationPage.
            return InternalNavigateToAsync<TViewModel, object>(false, null, false, false, true);
        }

        public Task NavigateToAsync<TViewModel, TParam>(TParam parameter) where TViewModel : ViewModelBase<TParam>
        {
            return InternalNavigateToAsync<TViewModel, TParam>(true, parameter, false, false, true);
        }

        public Task NavigateToInsideParentAsync<TViewModel, TParam>(TParam parameter) where TViewModel : ViewModelBase<TParam>
        {
            // With insideParent the page is pushed bare onto the nested navigation page, or onto
            // the main page when none is found.
            return InternalNavigateToAsync<TViewModel, TParam>(true, parameter, true, false, true);
        }

        public Task NavigateToInsideParentAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync<TViewModel, object>(false, null, true, false, true);
        }

        public Task NavigateToTopLevelAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            // With onTopLevel the page is pushed bare onto the application's main page.
            return InternalNavigateToAsync<TViewModel, object>(false, null, false, true, true);
        }

        public Task NavigateToTopLevelAsync<TViewModel, TParam>(TParam parameter) where TViewModel : ViewModelBase<TParam>
        {
            return InternalNavigateToAsync<TViewModel, TParam>(true, parameter, false, true, true);
        }

        public async Task RemoveLastFromBackStackAsync()
        {
            // Removes the entry directly beneath the top, and does nothing with fewer than two
            // entries. When only the top remains, its view is asked to update its navigation
            // visibility.
            var mainPage = NestedOrMainPage;

            if (mainPage?.Navigation?.NavigationStack != null &&
                mainPage.Navigation.NavigationStack.Count >= 2)
            {
                mainPage.Navigation.RemovePage(mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 2]);

                if (mainPage.Navigation.NavigationStack.Count == 1)
                {
                    mainPage.Navigation.NavigationStack[0].GetIView()?.UpdateNavigationVisibility();
                }
            }

            // Completes synchronously; the awaited task has already finished.
            await Task.FromResult(0);
        }

        public async Task RemoveBackStackExceptRootAsync()
        {
            //Don't remove the bottom page, start clearing from 2nd from top
            var mainPage = NestedOrMainPage;

            if (mainPage != null)
            {
                // Walks down from the entry under the top until two entries remain, root and top.
                // With five entries it removes indexes 3, 2 and 1.
                var i = mainPage.Navigation.NavigationStack.Count - 2;

                while (mainPage.Navigation.NavigationStack.Count > 2)
                {
                    var page = mainPage.Navigation.NavigationStack[i];
                    mainPage.Navigation.RemovePage(page);
                    i--;
                }

                mainPage.Navigation.NavigationStack[0].GetIView()?.UpdateNavigationVisibility();
            }

            await Task.FromResult(0);
        }

        public async Task RemoveBackStackAsync()
        {
            var mainPage = NestedOrMainPage;

            if (mainPage != null)
            {
                // Same walk, but it continues until only the top page remains and removes the root
                // too. With three entries it removes indexes 1 then 0, leaving the former top at
                // index 0, whose view is refreshed.
                var i = mainPage.Navigation.NavigationStack.Count - 2;

                while (mainPage.Navigation.NavigationStack.Count > 1)
                {
                    var page = mainPage.Navigation.NavigationStack[i];
                    mainPage.Navigation.RemovePage(page);
                    i--;
                }

                mainPage.Navigation.NavigationStack[0].GetIView()?.UpdateNavigationVisibility();
            }

            await Task.FromResult(0);
        }

        public async Task GoBackAsync(object parameter)
        {
            if (CanGoBack)
            {
                var navigationPage = NestedOrMainPage;
                // The previous view model is captured before popping, while it still sits below
                // the top; it then receives the parameter. Nothing happens when CanGoBack is
                // false.
                var prevViewModel = PreviousPageViewModel;

                await navigationPage.Navigation.PopAsync();
                await prevViewModel.InitializeGoBackAsync(parameter);
            }
        }

        public async Task NavigateToDeepLinkAsync(Uri deeplink)
        {
            var viewModelTypes = _container.Resolve<IDeepLinkService>().GetStackItemsFromDeepLink(deeplink);

            // Last() throws if the deep link yields no stack items.
            var targetVm = viewModelTypes.Last();

            Page targetPage = null;
            if (targetVm.HasParameter)
            {
                // Reflection is used because the view model and parameter types are known only at
                // run time. The private instance method is found by name, closed over those types,
                // given arguments in its parameter order, and its result is cast to Task<Page>.
                targetPage = await (Task<Page>)GetType()
                    .GetMethod("InternalNavigateToAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(targetVm.ViewModelType, targetVm.ViewModelParameterType)
                    .Invoke(this, new object[] { true, targetVm.Parameter, targetVm.IsInner, false, false });
            }
            else
            {
                targetPage = await (Task<Page>)GetType()
                        .GetMethod("InternalNavigateToAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                        .MakeGenericMethod(targetVm.ViewModelType, typeof(object))
                        .Invoke(this, new object[] { false, null, targetVm.IsInner, false, false });
            }

            // Selects a tab on the target by index; an index outside Children throws.
            if (targetVm.MultipageSelectedIndex != null && targetPage.IsMultiPage())
            {
                var multiPage = targetPage.GetMultiPage();
                multiPage.CurrentPage = multiPage.Children[targetVm.MultipageSelectedIndex.Value];
            }

            // Every item except the last is inserted in list order, each directly under the
            // current top. For items [A, B, T], A then B go under T, giving [..., A, B, T].
            for (int i = 0; i <= viewModelTypes.Count - 2; i++)
            {
                await InsertDeepLinkStackItemBefore(viewModelTypes[i]);
            }

            // Runs after the inserts, so the target's view update and view model initialization
            // see the completed stack.
            await InitPageAsync(targetPage);

            // Inner items of a multipage target are pushed with insideParent set, one after
            // another in list order.
            if (targetVm is DeepLinkStackItem deepLinkStackItem && deepLinkStackItem.HasStackItemInner && targetPage.IsMultiPage())
            {
                foreach (var deepLinkItemInner in deepLinkStackItem.StackItemInnerList)
                {
                    Page innerPage = null;
                    if (deepLinkItemInner.HasParameter)
                    {
                        innerPage = await (Task<Page>)GetType()
                            .GetMethod("InternalNavigateToAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                            .MakeGenericMethod(deepLinkItemInner.ViewModelType, deepLinkItemInner.ViewModelParameterType)
                            .Invoke(this, new object[] { true, deepLinkItemInner.Parameter, true, false, true });
                    }
                    else
                    {
                        innerPage = await (Task<Page>)GetType()
                                .GetMethod("InternalNavigateToAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                                .MakeGenericMethod(deepLinkItemInner.ViewModelType, typeof(object))
                                .Invoke(this, new object[] { false, null, true, false, true });
                    }

                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the page and binds its view model, then places it. With no main page it becomes
        /// the app root inside a hidden-bar NavigationPage. Otherwise onTopLevel pushes it bare on
        /// the main page, insideParent pushes it bare on the nested navigation page or the main
        /// page, and the default pushes it wrapped. onTopLevel wins when both flags are set.
        /// </summary>
        private async Task<Page> InternalNavigateToAsync<TViewModel, TParam>(bool setParameter, TParam parameter, bool insideParent, bool onTopLevel, bool initializeAfterNavigation) where TViewModel : ViewModelBase
        {
            Page page = _viewModelManager.CreatePage(typeof(TViewModel));

            if (setParameter)
            {
                await _viewModelManager.CreateAndAssociateToViewWithParameter<TViewModel, TParam>(page as IView<TViewModel>, _container, parameter);
            }
            else
            {
                await _viewModelManager.CreateAndAssociateToView<TViewModel>(page as IView<TViewModel>, _container);
            }

            var mainPage = Application.Current.MainPage;

            if (mainPage == null)
            {
                var navPage = CreateNavigationPage(page);
                Application.Current.MainPage = navPage;
            }
            else if (onTopLevel)
            {
                mainPage = Application.Current.MainPage;
                await mainPage.Navigation.PushAsync(page);
            }
            else if (insideParent)
            {
                mainPage = NestedNavigationPage ?? mainPage;
                await mainPage.Navigation.PushAsync(page);
            }
            else
            {
                var navPage = CreateNavigationPage(page);
                await mainPage.Navigation.PushAsync(navPage);
            }

            await InitPageAsync(page);

            return page;
        }

        private async Task<Page> InsertDeepLinkStackItemBefore(DeepLinkStackItemBase viewModelType)
        {
            Page page = await CreatePageFromDeepLinkStackItem(viewModelType);

            var mainPage = NestedOrMainPage;
            // The insert goes under the top page of the nested stack, through that same stack's
            // navigation.
            var targetPage = mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 1];

            // Multipages are inserted bare; other pages are wrapped in a hidden-bar
            // NavigationPage, as the default push wraps them.
            if (page is MultiPage<Page>)
            {
                mainPage.Navigation?.InsertPageBefore(page, targetPage);
            }
            else
            {
                var navPage = CreateNavigationPage(page);
                mainPage.Navigation?.InsertPageBefore(navPage, targetPage);
            }

            await InitPageAsync(page);

            // Inner items of a multipage are each wrapped and pushed onto the first child's
            // navigation, whichever tab is selected.
            if (viewModelType is DeepLinkStackItem deepLinkStackItem && deepLinkStackItem.HasStackItemInner)
            {
                if (page is MultiPage<Page> multiPage)
                {
                    foreach (var deepLinkItemInner in deepLinkStackItem.StackItemInnerList)
                    {
                        Page innerPage = await CreatePageFromDeepLinkStackItem(deepLinkItemInner);
                        var navPage = CreateNavigationPage(innerPage);
                        await multiPage.Children.First().Navigation.PushAsync(navPage);
                        await InitPageAsync(innerPage);
                    }
                }
            }

            return page;
        }

        private async Task<Page> CreatePageFromDeepLinkStackItem(DeepLinkStackItemBase viewModelType)
        {
            // Non-generic counterpart for types taken from deep link items. ViewModelManager
            // closes its generic methods over the view's own view model type.
            Page page = _viewModelManager.CreatePage(viewModelType.ViewModelType);

            if (viewModelType.HasParameter)
            {
                await _viewModelManager.CreateAndAssociateToViewWithParameter(page as IView, _container, viewModelType.Parameter);
            }
            else
            {
                await _viewModelManager.CreateAndAssociateToView(page as IView, _container);
            }

            return page;
        }

        private NavigationPage CreateNavigationPage(Page page)
        {
            var navPage = new NavigationPage(page);
            // Every wrapper this service creates hides the navigation bar.
            NavigationPage.SetHasNavigationBar(navPage, false);
            return navPage;
        }

        private async Task InitPageAsync(Page page)
        {
            // Update iview if necessary
            if (page is IView view)
            {
                view.UpdateNavigationVisibility();
            }

            // Init viewmodel if necessary
            if (page.BindingContext is ViewModelBase viewModel)
            {
                await viewModel.InitializeAfterNavigationIfNecessaryAsync();
            }
        }

        private async Task InitializeInternalAsync<TViewModel, TParam>(ILifetimeScope container, TParam param, bool setParam) where TViewModel : ViewModelBase
        {
            // The first page goes through the onTopLevel path, so with no main page yet it becomes
            // the root inside a new NavigationPage. IsInitialized is set only after that
            // navigation completes, and stays false if it throws.
            _container = container;

            await InternalNavigateToAsync<TViewModel, TParam>(setParam, param, false, true, true);

            IsInitialized = true;
        }

        #endregion
    }
}
