// Stands in for the Android screen: shows the current page of the app as text, one line per thing a user sees
// (title, texts, buttons, fields with their values, list items, tabs, the popup on top) and knows what a touch on each does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Quasarel.TextDevice
{
    /// <summary>One line of the screen, or one part of a list item's line.</summary>
    public sealed class Spot
    {
        public string Text;
        public string Shown;
        public Element Element;
        public Action Touch;
        public int Layer;
        public bool SameLine;
    }

    public static class TextScreen
    {
        /// <summary>The popups shown over the page, bottom first (the host hands the popup stack here).</summary>
        public static Func<IReadOnlyList<Page>> Popups = () => Array.Empty<Page>();

        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>The page under the popups: modal on top, else the current page of the navigation, tabs and flyout.</summary>
        public static Page CurrentPage()
        {
            Page page = Application.Current?.MainPage;
            page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage n: page = n.CurrentPage; break;
                    case TabbedPage t: page = t.CurrentPage; break;
                    case CarouselPage c: page = c.CurrentPage; break;
                    case MasterDetailPage m: page = m.IsPresented ? m.Master : m.Detail; break;
                    case FlyoutPage f: page = f.IsPresented ? f.Flyout : f.Detail; break;
                    default: return page;
                }
            }
        }

        static Page Inner(Page page)
        {
            switch (page)
            {
                case NavigationPage n: return n.CurrentPage;
                case TabbedPage t: return t.CurrentPage;
                case CarouselPage c: return c.CurrentPage;
                case MasterDetailPage m: return m.IsPresented ? m.Master : m.Detail;
                case FlyoutPage f: return f.IsPresented ? f.Flyout : f.Detail;
                default: return null;
            }
        }

        static List<Page> attached = new List<Page>();

        /// <summary>As Android's page renderers do when pages go on or off the window: the pages shown, from the root to the
        /// current one, appear; those no longer shown disappear (innermost first).</summary>
        public static void Attach()
        {
            var shown = new List<Page>();
            Page page = Application.Current?.MainPage;
            for (page = page?.Navigation.ModalStack.LastOrDefault() ?? page; page != null; page = Inner(page)) shown.Add(page);
            foreach (Page gone in attached.Except(shown).Reverse()) gone.SendDisappearing();
            foreach (Page p in shown) p.SendAppearing();
            attached = shown;
        }

        /// <summary>Everything on the screen; the popups' spots have higher layers.</summary>
        public static List<Spot> Spots()
        {
            var spots = new List<Spot>();
            Page root = Application.Current?.MainPage;
            if (root == null) return spots;
            AddPage(spots, root.Navigation.ModalStack.LastOrDefault() ?? root, 0, true);
            int layer = 0;
            foreach (Page popup in Popups())
            {
                spots.Add(new Spot { Shown = "---- popup ----", Layer = ++layer });
                AddPage(spots, popup, layer, true);
            }
            return spots;
        }

        public static string Render()
        {
            var text = new StringBuilder();
            foreach (Spot spot in Spots())
            {
                if (spot.SameLine) text.Append(" | ");
                else if (text.Length > 0) text.AppendLine();
                text.Append(spot.Shown ?? spot.Text);
            }
            return text.Length == 0 ? "(écran vide)" : text.ToString();
        }

        static void AddPage(List<Spot> spots, Page page, int layer, bool withTitle)
        {
            switch (page)
            {
                case NavigationPage n:
                    Page current = n.CurrentPage;
                    if (NavigationPage.GetHasNavigationBar(current))
                    {
                        Add(spots, layer, null, (n.StackDepth > 1 && NavigationPage.GetHasBackButton(current) ? "< " : "") + "# " + current.Title, current.Title, null);
                        if (NavigationPage.GetTitleView(current) is View titleView) Walk(spots, titleView, layer, null);
                    }
                    AddPage(spots, current, layer, false);
                    return;
                case TabbedPage t:
                    AddPage(spots, t.CurrentPage, layer, withTitle);
                    foreach (Page tab in t.Children)
                        Add(spots, layer, tab, tab == t.CurrentPage ? "onglet: *" + tab.Title + "*" : "onglet: " + tab.Title, tab.Title, () => t.CurrentPage = tab);
                    return;
                case MultiPage<Page> multi:
                    AddPage(spots, multi.CurrentPage, layer, withTitle);
                    return;
                case MasterDetailPage m:
                    AddPage(spots, m.Detail, layer, withTitle);
                    if (m.IsPresented) AddPage(spots, m.Master, layer, true);
                    return;
                case FlyoutPage f:
                    AddPage(spots, f.Detail, layer, withTitle);
                    if (f.IsPresented) AddPage(spots, f.Flyout, layer, true);
                    return;
            }
            if (withTitle && !string.IsNullOrEmpty(page.Title)) Add(spots, layer, page, "# " + page.Title, page.Title, null);
            foreach (ToolbarItem item in page.ToolbarItems)
                Add(spots, layer, item, "[" + item.Text + "]", item.Text, () => ((IMenuItemController)item).Activate());
            if (page.IsBusy) Add(spots, layer, page, "(occupé)", null, null);
            foreach (Element child in ((IElementController)page).LogicalChildren) Walk(spots, child, layer, null);
        }

        static void Walk(List<Spot> spots, Element element, int layer, Action outer)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            Action touch = OwnTouch(element) ?? outer;
            switch (element)
            {
                case Label label:
                    string text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text)) Add(spots, layer, label, text, text, touch);
                    if (label.FormattedText != null)
                        foreach (Span span in label.FormattedText.Spans)
                            foreach (TapGestureRecognizer tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                                Add(spots, layer, span, "  lien: " + span.Text, span.Text, () => tap.SendTapped(label));
                    return;
                case Button button:
                    Add(spots, layer, button, "[" + (Chosen(button) ? "*" + button.Text + "*" : button.Text) + "]" + (button.IsEnabled ? "" : " (inactif)"), button.Text, touch);
                    return;
                case Entry entry:
                    Add(spots, layer, entry, Field(entry.Placeholder ?? entry.StyleId, entry.IsPassword ? new string('•', (entry.Text ?? "").Length) : entry.Text), entry.Placeholder, touch);
                    return;
                case InputView input:
                    Add(spots, layer, input, Field(input.Placeholder ?? input.StyleId, input.Text), input.Placeholder, touch);
                    return;
                case Picker picker:
                    Add(spots, layer, picker, Field(picker.Title ?? picker.StyleId, picker.SelectedIndex < 0 ? "" : picker.Items[picker.SelectedIndex]) + " v", picker.Title, touch);
                    return;
                case DatePicker date:
                    Add(spots, layer, date, Field(date.StyleId, date.Date.ToString(date.Format ?? "d")) + " v", date.StyleId, touch);
                    return;
                case TimePicker time:
                    Add(spots, layer, time, Field(time.StyleId, DateTime.Today.Add(time.Time).ToString(time.Format ?? "t")) + " v", time.StyleId, touch);
                    return;
                case Switch toggle:
                    // Named by the label before it in its row (as the phone's screen reader does), else by its x:Name.
                    Add(spots, layer, toggle, toggle.IsToggled ? "(oui)" : "(non)", (toggle.Parent as Layout<View>)?.Children.TakeWhile(v => v != toggle).OfType<Label>().LastOrDefault()?.Text ?? spots.LastOrDefault()?.Text ?? toggle.StyleId, touch);
                    return;
                case CheckBox check:
                    Add(spots, layer, check, check.IsChecked ? "[x]" : "[ ]", check.StyleId, touch);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Add(spots, layer, busy, "(chargement...)", null, null);
                    return;
                case WebView web:
                    string content = web.Source is UrlWebViewSource url ? url.Url : Regex.Replace((web.Source as HtmlWebViewSource)?.Html ?? "", "<[^>]*>|\\s+", " ").Trim();
                    // A web view's page is not drawn here. A URL source shows only its address,
                    // and an HTML source shows its text with tags and runs of whitespace turned to
                    // single spaces, cut to 300 characters. Android's web view renders the page
                    // itself.
                    Add(spots, layer, web, "[web] " + (content.Length > 300 ? content.Substring(0, 300) + "..." : content), content, touch);
                    return;
                case ListView list:
                    AddList(spots, list, layer);
                    return;
                case ItemsView items:
                    AddItems(spots, items, layer);
                    return;
            }
            if (touch != outer && element is View && !(element is Layout) && !(element is ContentView))
            {
                string name = element.StyleId ?? element.AutomationId ?? ImageFile(element) ?? element.GetType().Name;
                Add(spots, layer, element, "[" + name + "]", name, touch);
            }
            int before = spots.Count;
            foreach (Element child in ((IElementController)element).LogicalChildren) Walk(spots, child, layer, touch);
            // A tappable frame or layout showing no text (an icon button): shown by its name or its icon.
            if (touch != outer && element is Layout && spots.Count == before)
            {
                string name = element.StyleId ?? element.AutomationId ?? ImageFile(element) ?? element.GetType().Name;
                Add(spots, layer, element, "[" + name + "]", name, touch);
            }
        }

        /// <summary>An item of a bindable list drawn filled while another item of it is drawn outlined (transparent): the
        /// chosen one, shown as a selected tab is.</summary>
        static bool Chosen(Button button) => button.Parent is Layout<View> list && BindableLayout.GetItemsSource(list) != null
            && button.BackgroundColor.A > 0 && list.Children.OfType<Button>().Any(b => b.BackgroundColor.A == 0);

        static string ImageFile(Element element) => (((element as Image)?.Source ?? (element as ImageButton)?.Source) as FileImageSource)?.File
            ?? ((IElementController)element).LogicalChildren.Select(ImageFile).FirstOrDefault(f => f != null);

        static string Field(string name, string value) => (name ?? "champ") + ": [" + value + "]";

        static Action OwnTouch(Element element)
        {
            if (element is VisualElement visual && !visual.IsEnabled) return null;
            switch (element)
            {
                case IButtonController button when element is Button || element is ImageButton:
                    return () => { button.SendPressed(); button.SendReleased(); button.SendClicked(); };
                case Switch toggle: return () => toggle.IsToggled = !toggle.IsToggled;
                case CheckBox check: return () => check.IsChecked = !check.IsChecked;
                case RadioButton radio: return () => radio.IsChecked = true;
                case View view:
                    TapGestureRecognizer tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    return tap == null ? (Action)null : () => tap.SendTapped(view);
            }
            return null;
        }

        static void AddList(List<Spot> spots, ListView list, int layer)
        {
            // Every row is listed, including its header and footer, whatever the scroll position.
            // Android's list view lays out only the rows that fit on the screen.
            if (list.Header is View header) Walk(spots, header, layer, null);
            ITemplatedItemsList<Cell> cells = list.TemplatedItems;
            if (!list.IsGroupingEnabled)
                for (int i = 0; i < cells.Count; i++)
                {
                    int index = i;
                    AddCell(spots, cells[i], layer, () => list.NotifyRowTapped(index, null));
                }
            else
                for (int g = 0; g < cells.Count; g++)
                {
                    ITemplatedItemsList<Cell> group = cells.GetGroup(g);
                    if (group.HeaderContent != null) AddCell(spots, group.HeaderContent, layer, null);
                    for (int i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, index = i;
                        AddCell(spots, group[i], layer, () => list.NotifyRowTapped(groupIndex, index, null));
                    }
                }
            if (list.Footer is View footer) Walk(spots, footer, layer, null);
        }

        static void AddCell(List<Spot> spots, Cell cell, int layer, Action tap)
        {
            Action touch = cell.IsEnabled ? tap : null;
            int start = spots.Count;
            switch (cell)
            {
                case ViewCell view: Walk(spots, view.View, layer, touch); break;
                case TextCell text: Add(spots, layer, cell, text.Text + (string.IsNullOrEmpty(text.Detail) ? "" : " | " + text.Detail), text.Text, touch); break;
                case SwitchCell toggle: Add(spots, layer, cell, toggle.Text + (toggle.On ? " (oui)" : " (non)"), toggle.Text, () => toggle.On = !toggle.On); break;
                case EntryCell entry: Add(spots, layer, cell, Field(entry.Label, entry.Text), entry.Label, touch); break;
            }
            Item(spots, start);
        }

        static void AddItems(List<Spot> spots, ItemsView items, int layer)
        {
            var structured = items as StructuredItemsView;
            if (structured?.Header is View header) Walk(spots, header, layer, null);
            bool grouped = (items as GroupableItemsView)?.IsGrouped == true;
            int count = 0;
            // Every item of the source is listed regardless of scrolling, unlike Android's
            // collection view, which creates views only for the items in view.
            foreach (object item in items.ItemsSource ?? Array.Empty<object>())
            {
                count++;
                if (grouped)
                {
                    AddItem(spots, items, item, (items as GroupableItemsView).GroupHeaderTemplate, layer, null);
                    foreach (object child in item as IEnumerable ?? Array.Empty<object>())
                        AddItem(spots, items, child, items.ItemTemplate, layer, Select(items, child));
                }
                else AddItem(spots, items, item, items.ItemTemplate, layer, Select(items, item));
            }
            if (count == 0 && items.EmptyView is string empty) Add(spots, layer, items, empty, empty, null);
            else if (count == 0 && items.EmptyView is View emptyView) Walk(spots, emptyView, layer, null);
            if (structured?.Footer is View footer) Walk(spots, footer, layer, null);
        }

        static Action Select(ItemsView items, object item)
        {
            if (!(items is SelectableItemsView selectable) || !items.IsEnabled) return null;
            switch (selectable.SelectionMode)
            {
                case SelectionMode.Single: return () => selectable.SelectedItem = item;
                case SelectionMode.Multiple: return () => { if (!selectable.SelectedItems.Remove(item)) selectable.SelectedItems.Add(item); };
                default: return null;
            }
        }

        static void AddItem(List<Spot> spots, ItemsView items, object item, DataTemplate template, int layer, Action touch)
        {
            int start = spots.Count;
            if (template == null) Add(spots, layer, items, item?.ToString(), item?.ToString(), touch);
            else
            {
                Dictionary<object, View> views = itemViews.GetOrCreateValue(items);
                if (item == null || !views.TryGetValue(item, out View view))
                {
                    view = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : template).CreateContent() as View;
                    if (view == null) return;
                    view.BindingContext = item;
                    view.Parent = items;
                    if (item != null) views[item] = view;
                }
                Walk(spots, view, layer, touch);
            }
            Item(spots, start);
        }

        /// <summary>Shows a list item's spots on one line, after a bullet.</summary>
        static void Item(List<Spot> spots, int start)
        {
            for (int i = start; i < spots.Count; i++)
            {
                spots[i].Shown = i == start ? "* " + spots[i].Shown : spots[i].Shown.TrimStart();
                spots[i].SameLine = i > start;
            }
        }

        static void Add(List<Spot> spots, int layer, Element element, string shown, string text, Action touch)
            => spots.Add(new Spot { Layer = layer, Element = element, Shown = shown, Text = text, Touch = touch });
    }
}
