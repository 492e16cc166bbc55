/*
 * Replaces the renderer for every Forms TabbedPage on Android. It finds the native TabLayout and
 * ViewPager among its children and flips the layout vertically on each layout pass, so the tabs
 * sit below the pages. Each tab's state is shown only through icons chosen by position. Icons are
 * set once after the first layout, on tab select and unselect, and whenever HomeView requests a
 * forced update through ForceUpdate. Selecting or reselecting a tab pops the current page's
 * navigation stack to its root.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TabbedPageRenderer = Quasarel.AppDonneur.Droid.CustomRenderers.CustomTabbedPage;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;
using Quasarel.AppDonneur.Core.Views;
using System.Linq;
using Android.Views;
using System;
using Xamarin.Essentials;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(TabbedPage), typeof(TabbedPageRenderer))]
namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomTabbedPage: Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer, TabLayout.IOnTabSelectedListener
    {
        private Context _context;
        private HomeView _home;
        private TabLayout tabLayout;
        private ViewPager viewPager;
        /// <summary>
        /// Solid fill for a selected tab and transparent fill for an unselected one; both are built
        /// in the constructor.
        /// </summary>
        GradientDrawable _tabSelectedBackground;
        GradientDrawable _tabUnSelectedBackground;
        /// <summary>
        /// Becomes true once InitFirstTab has set all four icons, so later layout passes skip that
        /// step.
        /// </summary>
        bool _initFirstTab = false;
        /// <summary>
        /// Last tab position reported by OnTabSelected; InitFirstTab uses it to decide which tab
        /// shows its selected icon.
        /// </summary>
        int _tabPositionSelected = 0;


        /// <summary>
        /// Tab count used by the loops and by InitFirstTab; the tab layout is expected to hold at
        /// least this many tabs.
        /// </summary>
        private const int NUMBER_OF_TABS = 4;

        public CustomTabbedPage(Context context) : base(context)
        {
            _context = context;
            _tabSelectedBackground = new GradientDrawable();
            _tabUnSelectedBackground = new GradientDrawable();
            _tabSelectedBackground.SetShape(ShapeType.Rectangle);
            _tabUnSelectedBackground.SetShape(ShapeType.Rectangle);
            _tabSelectedBackground.SetColor(Xamarin.Forms.Color.FromHex("#00b0d1").ToAndroid());
            _tabUnSelectedBackground.SetColor(Color.Transparent);
        }

        /// <summary>
        /// Runs on every layout pass in a fixed order: invert, lay out, then initialise the icons.
        /// An exception from the base layout is only logged, so the icon step still runs.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            //invert and fix layout
            this.InvertLayoutThroughScale();

            //render layout
            try
            {
                base.OnLayout(changed, left, top, right, bottom);
            }
            catch (Exception)
            {
                System.Console.WriteLine("[Error] Android Layout");
            }
           

            //init first tab
            this.InitFirstTab();
        }

        /// <summary>
        /// Scaling the whole group by -1 moves the tab bar to the bottom. Scaling the tab layout
        /// and pager by -1 again turns their own content upright.
        /// </summary>
        void InvertLayoutThroughScale()
        {
            ViewGroup.ScaleY = -1;
            UpdateControls();
            tabLayout.ScaleY = viewPager.ScaleY = -1;
            viewPager.SetPadding(0, -tabLayout.MeasuredHeight, 0, 0);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            UpdateControls();

            foreach (var i in Enumerable.Range(0, NUMBER_OF_TABS))
            {
                var tab = tabLayout.GetTabAt(i);

                this.InitTab(tab.Position);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // _home is refreshed on every property change, and the tab listeners read it, so it
            // must be set before any tab event arrives.
            _home = Element as HomeView;

            if (e.PropertyName == HomeView.ForceUpdateProperty.PropertyName)
            {
                //force init tab color
                var view = Element as HomeView;
                if (view is not null && view.ForceUpdate)
                {
                    UpdateControls();

                    foreach (var i in Enumerable.Range(0, NUMBER_OF_TABS))
                    {
                        var tab = tabLayout.GetTabAt(i);
                        this.UpdateTabColor(tab.Position, tab.IsSelected);
                        this.InitTab(tab.Position);
                    }

                    // Clearing the flag raises another ForceUpdate change, but with the value
                    // false the refresh is skipped, so it runs once per request.
                    view.ForceUpdate = false;
                }


            }

           
        }

        void TabLayout.IOnTabSelectedListener.OnTabUnselected(TabLayout.Tab tab)
        { 
            this.UpdateTabColor(tab.Position, false);
        }

        /// <summary>
        /// Tapping the current tab again returns the shown page's navigation stack to its root.
        /// </summary>
        async void TabLayout.IOnTabSelectedListener.OnTabReselected(TabLayout.Tab tab)
        {
            if (this._home.CurrentPage.Navigation.NavigationStack.Count > 0)
            {
                await this._home.CurrentPage.Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Stores the position for InitFirstTab, shows the selected icon, then pops the current
        /// page's stack to its root.
        /// </summary>
        async void TabLayout.IOnTabSelectedListener.OnTabSelected(TabLayout.Tab tab)
        {
            _tabPositionSelected = tab.Position;
            this.UpdateTabColor(tab.Position, true);

            if (this._home.CurrentPage.Navigation.NavigationStack.Count > 0)
            {
                await this._home.CurrentPage.Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Changes only the icon; a call made before UpdateControls has found the tab layout does
        /// nothing.
        /// </summary>
        private void UpdateTabColor(int position, bool isSelected)
        {
            if (tabLayout is not null)
            {
                LinearLayout tabStrip = (LinearLayout)((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(position);
                tabLayout.GetTabAt(position).SetIcon(CustomTabbedPage.GetIcon(position, isSelected));
            }
        }

        private void InitTab(int position)
        {
        }

        /// <summary>
        /// Scans the direct children only while either view is still unknown; once both are found,
        /// the scan is skipped.
        /// </summary>
        void UpdateControls()
        {
            if ((tabLayout is null) || (viewPager is null))
            {
                var childCount = this.ChildCount;
                for (int i = 0; i < childCount; i++)
                {
                    var child = this.GetChildAt(i);
                    if (child is TabLayout)
                    {
                        tabLayout = child as TabLayout;
                    }
                    else if (child is ViewPager)
                    {
                        viewPager = child as ViewPager;
                    }
                }
            }
        }

        /// <summary>
        /// Maps positions 0 to 3 to a selected or unselected drawable; any other position gets
        /// calendar_body whatever the state.
        /// </summary>
        private static int GetIcon(int position, bool isSelected)
        {
            switch (position)
            {
                case 0:
                    return isSelected ? Resource.Drawable.ic_map : Resource.Drawable.ic_map_foc;
                case 1:
                    return isSelected ? Resource.Drawable.ic_fiche_selected : Resource.Drawable.ic_fiche_unselected;
                case 2:
                    return isSelected ? Resource.Drawable.ic_liste_selected : Resource.Drawable.ic_liste_unselected;
                case 3:
                    return isSelected ? Resource.Drawable.ic_profil : Resource.Drawable.ic_profil_inactive;
                default:
                   return Resource.Drawable.calendar_body; 
            }
        }

        /// <summary>
        /// Needs the tab layout to be found and runs only once. With _tabPositionSelected at 0, tab
        /// 0 gets ic_map and tabs 1 to 3 get their unselected icons.
        /// </summary>
        private void InitFirstTab()
        {
            if (tabLayout is not null && !_initFirstTab)
            {
                this.UpdateTabColor(0, _tabPositionSelected == 0);
                this.UpdateTabColor(1, _tabPositionSelected == 1);
                this.UpdateTabColor(2, _tabPositionSelected == 2);
                this.UpdateTabColor(3, _tabPositionSelected == 3);
                _initFirstTab = true;
            }

        }
    }
}
