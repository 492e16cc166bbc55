/*
 * Builds the quiz travel screen's templates in code: a list-cell and a closed-item template for
 * countries and for regions, plus a card template for each travel answer. Each template is a
 * DataTemplate factory, so its views are created per item and its bindings resolve against that
 * item's binding context at runtime. A path the item lacks leaves the property at its default
 * instead of throwing. Fonts and styles come from FindStaticResource, which checks the page's
 * resources before the application's.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class QuizTravelView : ViewBase<QuizTravelViewModel, RootViewControl>
    {
        /// <summary>
        /// Wraps the row in a ViewCell with a fixed 40-unit height, because a cell-based list
        /// expects Cell items; the item template below returns a bare view instead.
        /// </summary>
        private DataTemplate CreateCountryCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontFamily = (string)FindStaticResource("QuasarelFont"),
                    FontSize = 14d,
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, new Binding("CountryName"));

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(5d)
                };
                stack.Children.Add(label);

                return new ViewCell
                {
                    Height = 40d,
                    View = stack
                };
            });
        }

        /// <summary>
        /// Binds the same CountryName path but uses a named style rather than only a font family.
        /// The explicit FontSize of 14 takes precedence over any size the style sets.
        /// </summary>
        private DataTemplate CreateCountryItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Style = (Style)FindStaticResource("LabelNormalBoldMidnightBlue"),
                    FontSize = 14d
                };
                label.SetBinding(Label.TextProperty, new Binding("CountryName"));

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(5d)
                };
                stack.Children.Add(label);

                return stack;
            });
        }

        /// <summary>
        /// Differs from the country cell only in the RegionName path and the padding. The padding
        /// is 5 on top and bottom and 0 at the sides, so the text sits flush with the cell's left
        /// edge.
        /// </summary>
        private DataTemplate CreateRegionCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontFamily = (string)FindStaticResource("QuasarelFont"),
                    FontSize = 14d,
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, new Binding("RegionName"));

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0d, 5d, 0d, 5d)
                };
                stack.Children.Add(label);

                return new ViewCell
                {
                    Height = 40d,
                    View = stack
                };
            });
        }

        /// <summary>
        /// Selected region, shown in the closed combo box.
        /// </summary>
        private DataTemplate CreateRegionItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Style = (Style)FindStaticResource("LabelNormalBoldMidnightBlue"),
                    FontSize = 14d
                };
                // Like the country item template, this returns a StackLayout rather than a
                // ViewCell.
                label.SetBinding(Label.TextProperty, new Binding("RegionName"));

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(5d)
                };
                stack.Children.Add(label);

                return stack;
            });
        }

        /// <summary>
        /// One travel answer: eligibility icon, place and return date on the eligibility colours.
        /// </summary>
        private DataTemplate CreateAnswerItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new Image
                {
                    WidthRequest = 24d,
                    HeightRequest = 24d,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit
                };
                // The icon sits in column 0 by default, centred in the fixed 60-unit column
                // defined below.
                image.SetBinding(Image.SourceProperty, new Binding("EligibiltyImageSource"));

                var placeLabel = new Label { Style = (Style)FindStaticResource("LabelNormalBold") };
                placeLabel.SetBinding(Label.TextProperty, new Binding("PlaceString"));
                // Both labels bind EligibiltyTextColor, so their text colour changes together with
                // the frame background bound further down.
                placeLabel.SetBinding(Label.TextColorProperty, new Binding("EligibiltyTextColor"));

                var returnDateLabel = new Label { Style = (Style)FindStaticResource("LabelNormal") };
                returnDateLabel.SetBinding(Label.TextProperty, new Binding("ReturnDateString"));
                returnDateLabel.SetBinding(Label.TextColorProperty, new Binding("EligibiltyTextColor"));

                var texts = new StackLayout();
                texts.Children.Add(placeLabel);
                texts.Children.Add(returnDateLabel);
                // Column 1 is the star column, so the text takes all the width left after the
                // 60-unit icon column.
                Grid.SetColumn(texts, 1);

                // The padding is 0 on the left, because the icon column already provides that
                // spacing, and 20 on the other three sides.
                var grid = new Grid { Margin = new Thickness(0d), Padding = new Thickness(0d, 20d, 20d, 20d) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(image);
                grid.Children.Add(texts);

                // The Frame supplies the 10-unit rounded corners and a 30-unit horizontal inset. A
                // transparent border and no shadow leave the bound background colour as the only
                // visible edge.
                var frame = new Frame
                {
                    BorderColor = Color.Transparent,
                    HasShadow = false,
                    IsClippedToBounds = false,
                    Padding = new Thickness(0d),
                    Margin = new Thickness(30d, 0d),
                    CornerRadius = 10f,
                    Content = grid
                };
                frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("EligibiltyBackgroundColor"));

                return frame;
            });
        }

        /// <summary>
        /// Returns the page resource when the key is found there, otherwise the application
        /// resource, otherwise null. Callers cast the result: a null becomes an unset font or
        /// style, while a value of the wrong type throws InvalidCastException at the cast.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Application.Current is checked first, so the lookup returns null instead of throwing
            // when no application is current.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
