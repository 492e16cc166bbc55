/*
 * Builds the row template for the map page's autocomplete suggestion list, where each row is a
 * tappable StackLayout holding a label bound to the suggestion's Label property. A tap forwards
 * the whole suggestion item to a command taken from AutoCompleteListView's binding context. Styles
 * are looked up in the page resources first, then in the application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Dorbetor.Prileno.Framework.Xamarin.Views;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class MapView : ViewBase<ViewModels.MapViewModel, Controls.RootViewControl>
    {
        private DataTemplate CreateAutoCompleteSuggestionTemplate()
        {
            return new DataTemplate(() =>
            {
                var suggestionLayout = new StackLayout { VerticalOptions = LayoutOptions.Start };

                var suggestionTap = new TapGestureRecognizer();
                // The command is bound through AutoCompleteListView's BindingContext because each
                // row's own context is the suggestion item, not the view model.
                suggestionTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.AutoCompleteSuggestionTappedCommand", source: AutoCompleteListView));
                // Binding "." makes the tapped suggestion object itself the command parameter.
                suggestionTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                suggestionLayout.GestureRecognizers.Add(suggestionTap);

                var suggestionLabel = new Label
                {
                    Margin = new Thickness(20),
                    Style = FindStyle("LabelNormalMidnightBlue"),
                    VerticalOptions = LayoutOptions.Center
                };
                suggestionLabel.SetBinding(Label.TextProperty, "Label");
                suggestionLayout.Children.Add(suggestionLabel);

                return new ViewCell { View = suggestionLayout };
            });
        }

        private Style FindStyle(string key)
        {
            // A style defined on the page overrides the application-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var pageStyle))
                return (Style)pageStyle;
            return (Style)Application.Current.Resources[key];
        }
    }
}
