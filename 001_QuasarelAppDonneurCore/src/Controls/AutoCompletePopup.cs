/*
 * Turns a Frame into a tap-to-pick field. The selected value appears in _selectedView in one of
 * three ways: through SelectedItemTemplate, as its ToString text, or as the hint label when
 * nothing is chosen. A tap pushes a SearchListPopupView holding the IStringQueryableItem entries
 * of ItemsSource. The popup's callback writes the pick back into SelectedItem, whose change
 * handler redraws the field and raises SelectedItemChanged.
 */
using System;
using System.Collections;
using System.Linq;
using Quasarel.AppDonneur.Core.Interfaces;
using Quasarel.AppDonneur.Core.Views.PopupsViews;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// A combo box: shows SelectedItem through SelectedItemTemplate, or HintText when nothing is
    /// selected. A tap opens the search list popup over ItemsSource, filtered by the typed text;
    /// the picked item becomes SelectedItem. An empty list shows EmptyListMessage instead.
    /// </summary>
    public class AutoCompletePopup : Frame
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(AutoCompletePopup));

        /// <summary>
        /// TwoWay, so a pick made in the popup reaches the bound view model. The handler runs only
        /// when the value actually changes, so picking the current item again raises nothing.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(AutoCompletePopup), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((AutoCompletePopup)b).OnSelectedItemChanged());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(AutoCompletePopup));

        /// <summary>
        /// A new template redraws the current selection with it.
        /// </summary>
        public static readonly BindableProperty SelectedItemTemplateProperty = BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(AutoCompletePopup),
            propertyChanged: (b, o, n) => ((AutoCompletePopup)b).ShowSelectedItem());

        public static readonly BindableProperty HintTextProperty = BindableProperty.Create(nameof(HintText), typeof(string), typeof(AutoCompletePopup));

        public static readonly BindableProperty HintLabelStyleProperty = BindableProperty.Create(nameof(HintLabelStyle), typeof(Style), typeof(AutoCompletePopup));

        public static readonly BindableProperty EmptyListMessageProperty = BindableProperty.Create(nameof(EmptyListMessage), typeof(string), typeof(AutoCompletePopup));

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(AutoCompletePopup));

        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(AutoCompletePopup), false);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(AutoCompletePopup), 14d);

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(AutoCompletePopup));

        /// <summary>
        /// Container whose content switches between the hint label and the view for the selected
        /// item.
        /// </summary>
        private readonly ContentView _selectedView = new ContentView { VerticalOptions = LayoutOptions.Center };
        /// <summary>
        /// Created once and reused, so its bindings to HintText, HintLabelStyle, FontSize and
        /// FontFamily survive each swap.
        /// </summary>
        private readonly Label _hintLabel = new Label { VerticalOptions = LayoutOptions.Center };

        public AutoCompletePopup()
        {
            _hintLabel.SetBinding(Label.TextProperty, new Binding(nameof(HintText), source: this));
            _hintLabel.SetBinding(StyleProperty, new Binding(nameof(HintLabelStyle), source: this));
            _hintLabel.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            _hintLabel.SetBinding(Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
            var icon = new Image { WidthRequest = 15, HeightRequest = 15, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            // Two columns: the selection fills the star-sized first one, and the icon keeps its
            // own width in the second.
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } } };
            grid.Children.Add(_selectedView, 0, 0);
            grid.Children.Add(icon, 1, 0);
            Content = grid;
            // Shows the hint before any item is selected, since no property change has run yet.
            ShowSelectedItem();
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OpenPopup) });
        }

        public event EventHandler SelectedItemChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public DataTemplate SelectedItemTemplate { get => (DataTemplate)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }

        public string HintText { get => (string)GetValue(HintTextProperty); set => SetValue(HintTextProperty, value); }

        public Style HintLabelStyle { get => (Style)GetValue(HintLabelStyleProperty); set => SetValue(HintLabelStyleProperty, value); }

        public string EmptyListMessage { get => (string)GetValue(EmptyListMessageProperty); set => SetValue(EmptyListMessageProperty, value); }

        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }

        private void OnSelectedItemChanged()
        {
            ShowSelectedItem();
            // Raised after the view is redrawn, so handlers see the new selection already on
            // screen.
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Covers three cases. With no item it shows the hint; with an item but no template it
        /// shows a plain label of the item's ToString, which does not take FontSize or FontFamily.
        /// Otherwise each call creates a fresh view from the template, with the item as its
        /// BindingContext.
        /// </summary>
        private void ShowSelectedItem()
        {
            if (SelectedItem == null || SelectedItemTemplate == null)
            {
                _selectedView.Content = SelectedItem == null ? _hintLabel : new Label { Text = SelectedItem.ToString() };
                return;
            }
            var view = (View)SelectedItemTemplate.CreateContent();
            view.BindingContext = SelectedItem;
            _selectedView.Content = view;
        }

        private async void OpenPopup()
        {
            // A disabled control ignores taps.
            if (!IsEnabled)
                return;
            // The popup shows EmptyListMessage when it gets no list.
            var items = ItemsSource?.OfType<IStringQueryableItem>().ToList();
            // Only items that implement IStringQueryableItem are passed on, so other entries in
            // ItemsSource never appear, and an empty result is turned into null. A null pick from
            // the callback leaves SelectedItem as it was.
            await PopupNavigation.Instance.PushAsync(new SearchListPopupView(items?.Count > 0 ? items : null, ItemTemplate, HasUnevenRows, item =>
            {
                if (item != null)
                    SelectedItem = item;
            }, EmptyListMessage));
        }
    }
}
