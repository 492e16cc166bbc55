/*
 * Drives the app's navigation service through its own pages after a start, and checks where each
 * call leaves the stacks, both from the rendered text screen and from the page objects. Each test
 * starts the app, runs one navigation call on the UI thread through Go, then inspects the main
 * stack's sections, the stack inside the current tab, and the service's CanGoBack. The helpers
 * read the main page's stack again on every access, so each assertion sees the state left by the
 * last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.Services;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.AppDonneur.Core.Views;
using Quasarel.TextDevice;
using Xamarin.Forms;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Framework
{
    /// <summary>NavigationService's rules, on the app's own pages after a start (Home in a section of the main stack).</summary>
    public class NavigationServiceTests
    {
        /// <summary>
        /// The service is resolved from the app's container on each use, so it comes from whatever
        /// container the last start built.
        /// </summary>
        static INavigationService Nav => App.Container.Resolve<INavigationService>();
        /// <summary>
        /// Each entry of the main stack is a section, and the tests cast every entry to
        /// NavigationPage.
        /// </summary>
        static IReadOnlyList<Page> Sections => Application.Current.MainPage.Navigation.NavigationStack;
        /// <summary>
        /// The root page of the last section is the page the user sees, and the tests cast it to
        /// TabbedPage when it is HomeView.
        /// </summary>
        static Page Top => ((NavigationPage)Sections.Last()).RootPage;

        /// <summary>
        /// The step's task is started on the UI thread and not awaited there; the text returned by
        /// Touch.Settle is what callers assert on.
        /// </summary>
        static string Go(Func<INavigationService, Task> step)
        {
            UiThread.Run(() => { _ = step(Nav); });
            return Touch.Settle();
        }

        [Fact]
        public void PushInsideTheTabKeepsTheTabsAndBackReturnsToTheTabRoot()
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            var screen = Go(n => n.NavigateToInsideParentAsync<AboutViewModel>());
            Assert.Contains("Version 5.0.0", screen);
            Assert.Contains("onglet: *Menu*", screen);
            // The Menu tab has its own NavigationPage, so the pushed About page lands there while
            // the main stack keeps a single section.
            var tab = (NavigationPage)((TabbedPage)Top).CurrentPage;
            Assert.Equal(new[] { typeof(SideMenuView), typeof(AboutView) }, tab.Navigation.NavigationStack.Select(p => p.GetType()));
            Assert.Single(Sections);
            Assert.True(Nav.CanGoBack);

            // Going back pops only the tab's stack, and the menu entries show again.
            Assert.Contains("À propos\nDonnées personnelles", Go(n => n.GoBackAsync()));
            Assert.Single(tab.Navigation.NavigationStack);
            // With the tab back at its root, a hardware back switches to the first tab instead of
            // leaving the section.
            Assert.Contains("onglet: *Où donner ?*", AppHost.Do("back"));
        }

        [Fact]
        public void PushAsSectionHidesTheTabsAndRemovingTheBackStackLeavesItAlone()
        {
            AppHost.Start();
            var screen = Go(n => n.NavigateToAsync<FAQHomeViewModel>());
            Assert.DoesNotContain("onglet:", screen);
            Assert.Equal(new[] { typeof(HomeView), typeof(FAQHomeView) }, Sections.Select(p => ((NavigationPage)p).RootPage.GetType()));
            Assert.True(Nav.CanGoBack);

            // Removing the back stack drops HomeView's section, which leaves FAQHomeView as the
            // only section, holding only one page, so there is nothing to go back to.
            Go(n => n.RemoveBackStackAsync());
            Assert.IsType<FAQHomeView>(Assert.Single(Sections).Navigation.NavigationStack.Single());
            Assert.False(Nav.CanGoBack);
        }

        [Fact]
        public void AViewModelInitializedBeforeIsStillBoundToTheViewItIsAssociatedWith()
        {
            AppHost.Start();
            var manager = (ViewModelManager)App.Container.Resolve<IViewModelManager>();
            var viewModel = manager.CreateViewModel<AboutViewModel>(App.Container);
            AboutView view = null;
            UiThread.Run(() =>
            {
                view = new AboutView();
                // Initialization and association are both started in the same UI-thread block
                // without waiting; once things settle, the view must still be bound to this view
                // model.
                _ = viewModel.InitializeBeforeNavigationIfNecessaryAsync();
                _ = manager.AssociateToView(viewModel, view);
            });
            Touch.Settle();
            Assert.Same(viewModel, view.BindingContext);
        }

        /// <summary>
        /// Each row gives the link, the root page type expected in the second section, the tab
        /// index expected to be selected, and the page expected on top of that tab; the FAQ row
        /// leaves the last two null and stops after the section check.
        /// </summary>
        [Theory]
        [InlineData("quasarel://contre-indications-voyage?CountryCode=BR", typeof(HomeView), 3, typeof(ContraindicationView))]
        [InlineData("quasarel://trouver-une-collecte?IdPlace=4", typeof(HomeView), 0, typeof(MapView))]
        [InlineData("quasarel://faq?Id_Question=sang-age", typeof(FAQQuestionDetailsView), null, null)]
        public void DeepLinkPushesItsSectionSelectsTheTabAndPushesTheInnerPageWithItsParameter(string link, Type section, int? tabIndex, Type inner)
        {
            AppHost.Start();
            UiThread.Run(() => { _ = App.RequestDeeplink(new Uri(link)); });
            Touch.Settle();
            Assert.Equal(2, Sections.Count);
            Assert.IsType(section, Top);
            if (tabIndex == null) return;
            var tabbed = (TabbedPage)Top;
            Assert.Equal(tabIndex, tabbed.Children.IndexOf(tabbed.CurrentPage));
            var pushed = ((NavigationPage)tabbed.CurrentPage).CurrentPage;
            Assert.IsType(inner, pushed);
            Assert.Equal(2, pushed.Navigation.NavigationStack.Count);
            // The view model's Parameter is read by reflection because its type differs from page
            // to page.
            var parameter = pushed.BindingContext.GetType().GetProperty("Parameter").GetValue(pushed.BindingContext);
            // The text after '=' in the link (for example BR in the first row) must appear among
            // the string values of the parameter's properties.
            Assert.Contains(link.Split('=')[1], parameter.GetType().GetProperties().Select(p => p.GetValue(parameter)?.ToString()));
        }
    }
}
