/*
 * Wraps a CustomSearchBar and a cancel Button in a horizontal row. It forwards the bar's text,
 * search command and font size through bindings whose source is this view. The inner bar's focus
 * and text events are re-raised with this control as the sender, so listeners attach to the
 * wrapper rather than to the inner bar.
 */
using System;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Resources;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// A search bar followed by a cancel button shown while IsCancelVisible; the cancel button
    /// takes the focus off the bar and raises CancelButtonClicked.
    /// </summary>
    public class CustomCancelSearchBar : ContentView
    {
        /// <summary>
        /// TwoWay here and in the inner binding, so typed text flows out to whatever is bound to
        /// Text.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomCancelSearchBar), null, BindingMode.TwoWay);

        public static readonly BindableProperty SearchCommandProperty = BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(CustomCancelSearchBar));

        public static readonly BindableProperty IsCancelVisibleProperty = BindableProperty.Create(nameof(IsCancelVisible), typeof(bool), typeof(CustomCancelSearchBar), false);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomCancelSearchBar), 14d);

        public readonly CustomSearchBar searchBar;

        public CustomCancelSearchBar()
        {
            searchBar = new CustomSearchBar { HorizontalOptions = LayoutOptions.FillAndExpand };
            searchBar.SetBinding(SearchBar.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            searchBar.SetBinding(SearchBar.SearchCommandProperty, new Binding(nameof(SearchCommand), source: this));
            searchBar.SetBinding(SearchBar.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            searchBar.Focused += (s, e) => SearchBarFocused?.Invoke(this, e);
            searchBar.Unfocused += (s, e) => SearchBarUnfocused?.Invoke(this, e);
            searchBar.TextChanged += (s, e) => TextChanged?.Invoke(this, e);

            var cancelButton = new Button { Text = Labels.Cancel, BackgroundColor = Color.Transparent, Padding = 0 };
            cancelButton.SetBinding(IsVisibleProperty, new Binding(nameof(IsCancelVisible), source: this));
            cancelButton.SetBinding(Button.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            // Unfocuses the bar before raising CancelButtonClicked, so handlers run after focus
            // has already gone; Text is not cleared here.
            cancelButton.Clicked += (s, e) =>
            {
                searchBar.Unfocus();
                CancelButtonClicked?.Invoke(this, EventArgs.Empty);
            };

            // Puts 5 units of spacing between the bar, which expands to fill the row, and the
            // cancel button.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5, Children = { searchBar, cancelButton } };
        }

        public event EventHandler<FocusEventArgs> SearchBarFocused;

        public event EventHandler<FocusEventArgs> SearchBarUnfocused;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler CancelButtonClicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }

        public bool IsCancelVisible { get => (bool)GetValue(IsCancelVisibleProperty); set => SetValue(IsCancelVisibleProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        /// <summary>
        /// These three pass straight through to the inner bar; because they are plain properties,
        /// they can be set but not bound.
        /// </summary>
        public string Placeholder { get => searchBar.Placeholder; set => searchBar.Placeholder = value; }

        public Color PlaceholderColor { get => searchBar.PlaceholderColor; set => searchBar.PlaceholderColor = value; }

        public string FontFamily { get => searchBar.FontFamily; set => searchBar.FontFamily = value; }

        /// <summary>
        /// Hides VisualElement.Unfocus with new, so the inner bar loses focus only when the call is
        /// made through a CustomCancelSearchBar reference. A call through a base-type reference
        /// runs the base method instead.
        /// </summary>
        public new void Unfocus() => searchBar.Unfocus();
    }
}
