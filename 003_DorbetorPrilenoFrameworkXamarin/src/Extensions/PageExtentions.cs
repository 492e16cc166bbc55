/*
 * Helpers that dig through Xamarin.Forms page containers to find the page actually shown. Nested
 * NavigationPages are unwrapped to their innermost current page, and the IView lookup reuses that
 * unwrapping. The multipage helpers look at the page itself or at a MasterDetailPage's Detail,
 * either directly or as the current page of a NavigationPage held in Detail. Each lookup returns
 * null when the page does not have one of these shapes.
 */
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;

namespace Dorbetor.Prileno.Framework.Xamarin.Extensions
{
    public static class PageExtentions
    {
        /// <summary>
        /// Get the current nav page's current page (searching nested nav pages)
        /// </summary>
        /// <param name="navPage"></param>
        /// <returns></returns>
        public static Page GetNavigationPageCurrentPage(this NavigationPage navPage)
        {
            if (navPage != null)
            {
                var currentPage = navPage.CurrentPage;

                // Unwraps any depth of nesting, e.g. Nav(Nav(Tabbed)) returns the tabbed page. The
                // loop stops at the first page that is not a NavigationPage, or at null.
                while (currentPage != null && currentPage is NavigationPage)
                {
                    currentPage = (currentPage as NavigationPage).CurrentPage;
                }

                return currentPage;
            }

            return null;
        }

        /// <summary>
        /// Any page that is not a NavigationPage gives null, not the page itself.
        /// </summary>
        public static Page GetNavigationPageCurrentPage(this Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                return navigationPage.GetNavigationPageCurrentPage();
            }

            return null;
        }

        /// <summary>
        /// Gives null when the resolved page does not implement IView.
        /// </summary>
        public static IView GetIView(this Page page)
        {
            IView view;

            if (page is NavigationPage navPage)
            {
                view = navPage.GetNavigationPageCurrentPage() as IView;
            }
            else
            {
                view = page as IView;
            }

            return view;
        }

        /// <summary>
        /// Only pages deriving from MultiPage&lt;Page&gt; count. Inside Detail, just one level of
        /// NavigationPage is checked.
        /// </summary>
        internal static bool IsMultiPage<T>(this T page) where T : Page
        {
            if (page is MultiPage<Page>)
            {
                return true;
            }

            if (page is MasterDetailPage masterDetailPage)
            {
                return masterDetailPage.Detail is MultiPage<Page> || (masterDetailPage.Detail is NavigationPage navPage && navPage.CurrentPage is MultiPage<Page>);
            }

            return false;
        }

        /// <summary>
        /// The branches follow the three shapes IsMultiPage accepts, so when the page is not itself
        /// a multipage it must be a MasterDetailPage and the cast below holds.
        /// </summary>
        internal static MultiPage<Page> GetMultiPage<T>(this T page) where T : Page
        {
            if (IsMultiPage(page))
            {
                MultiPage<Page> multiPage = null;

                if (page is MultiPage<Page>)
                {
                    multiPage = page as MultiPage<Page>;
                }
                else
                {
                    var masterPage = page as MasterDetailPage;
                    if (masterPage.Detail is MultiPage<Page>)
                    {
                        multiPage = masterPage.Detail as MultiPage<Page>;
                    }
                    else
                    {
                        var navPage = masterPage.Detail as NavigationPage;
                        if (navPage != null)
                        {
                            multiPage = navPage.CurrentPage as MultiPage<Page>;
                        }
                    }
                }

                return multiPage;
            }

            return null;
        }
    }
}
