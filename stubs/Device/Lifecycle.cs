// Stands in for what the Android renderers of Xamarin.Forms do to pages as they come and go on screen: the page shown
// appears and the page it hides disappears (main page set, push and pop, tab change), which Forms alone does not do.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Quasarel.TextDevice
{
    public static class Lifecycle
    {
        static readonly FieldInfo appeared = typeof(Page).GetField("_hasAppeared", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly HashSet<Element> tracked = new HashSet<Element>();

        static bool Shown(Page page) => page != null && (bool)appeared.GetValue(page);

        /// <summary>Loads the app as LoadApplication does: it becomes the current app and its main page is shown.</summary>
        public static void Load(Application app)
        {
            Application.Current = app;
            app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage) || app.MainPage == null) return;
                TrackTree(app.MainPage);
                app.MainPage.SendAppearing();
            };
            app.DescendantAdded += (s, e) => Track(e.Element);
        }

        static void TrackTree(Element element)
        {
            Track(element);
            foreach (var child in ((IElementController)element).LogicalChildren) TrackTree(child);
        }

        static void Track(Element element)
        {
            if (!tracked.Add(element)) return;
            switch (element)
            {
                case NavigationPage navigation:
                    navigation.Pushed += (s, e) =>
                    {
                        var stack = navigation.Navigation.NavigationStack;
                        if (!Shown(navigation) || stack.Count < 2) return;
                        stack[stack.Count - 2].SendDisappearing();
                        e.Page.SendAppearing();
                    };
                    void Back(Page gone)
                    {
                        if (!Shown(navigation)) return;
                        gone.SendDisappearing();
                        navigation.CurrentPage.SendAppearing();
                    }
                    navigation.Popped += (s, e) => Back(e.Page);
                    navigation.PoppedToRoot += (s, e) => Back(((PoppedToRootEventArgs)e).PoppedPages.Last());
                    break;
                case MultiPage<Page> tabs:
                    Page current = tabs.CurrentPage;
                    tabs.CurrentPageChanged += (s, e) =>
                    {
                        if (Shown(tabs) && current != tabs.CurrentPage)
                        {
                            current?.SendDisappearing();
                            tabs.CurrentPage?.SendAppearing();
                        }
                        current = tabs.CurrentPage;
                    };
                    break;
            }
        }
    }
}
