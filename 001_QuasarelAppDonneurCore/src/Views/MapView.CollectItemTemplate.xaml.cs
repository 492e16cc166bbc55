/*
 * Builds in code the row view for one collect item in a map list. The row is a rounded, bordered
 * card that stacks four parts: a header line with the location and distance, a separator, the
 * available collect types, and an optional date row. Every binding path is relative to the
 * BindingContext that the list gives the returned cell. Colours, styles and fonts are fetched by
 * key from the application resources, so each key must exist and hold the type it is cast to.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
#pragma warning disable CC0022 // Should dispose object
namespace Quasarel.AppDonneur.Core.Views
{
    using Quasarel.AppDonneur.Core.Controls;
    using Quasarel.AppDonneur.Core.ViewModels;
    using Dorbetor.Prileno.Framework.Xamarin.Views;
    using Xamarin.Forms;

    public partial class MapView : ViewBase<MapViewModel, RootViewControl>
    {
        #region Private classes

        private sealed partial class CollectItemTemplate
        {
            /// <summary>
            /// Each call builds a new, separate tree of views, so no two rows share a control. The
            /// method returns a ViewCell that wraps the card.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The frame has zero padding, so the inner grid and controls set all the spacing.
                // Its margin has a top of 20 and no bottom, so consecutive cards end up 20 apart.
                var frame = new Frame
                {
                    BorderColor = (Color)Application.Current.Resources["GreySeparator"],
                    Padding = new Thickness(0),
                    Margin = new Thickness(20, 20, 20, 0),
                    CornerRadius = 15f,
                    HasShadow = false
                };

                // The star column takes whatever width is left for the location text. The Auto
                // column is only as wide as the distance text.
                var mainGrid = new Grid
                {
                    Padding = new Thickness(20, 20, 10, 10),
                    VerticalOptions = LayoutOptions.Start,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var citySpan = new Span { FontSize = 16, FontAttributes = FontAttributes.Bold, FontFamily = (string)Application.Current.Resources["QuasarelFontBold"] };
                citySpan.SetBinding(Span.TextProperty, "City");

                var descriptionSpan = new Span { FontSize = 10 };
                descriptionSpan.SetBinding(Span.TextProperty, "Description");

                // The four spans join into "City (Description)". For example, City "Lyon" and
                // Description "Hall" give "Lyon (Hall)". The brackets are fixed spans, so an empty
                // description still shows "Lyon ()".
                var locationLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelNormalMidnightBlue"],
                    VerticalOptions = LayoutOptions.Center,
                    FormattedText = new FormattedString
                    {
                        Spans = {
                            citySpan,
                            new Span(){Text = " (", FontSize = 10},
                            descriptionSpan,
                            new Span(){Text = ")", FontSize = 10},
                        }
                    }
                };

                // No column is set here, so the location label stays in column 0.
                mainGrid.Children.Add(locationLabel);

                var distanceLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)Application.Current.Resources["LabelSmallDonorRed"],
                    TextColor = (Color)Application.Current.Resources["DonorRed"],
                    Margin = new Thickness(0)
                };
                Grid.SetColumn(distanceLabel, 1);
                // The format rounds to two decimals and adds the unit. For example, a distance of
                // 3.456 is shown as "3.46 km".
                distanceLabel.SetBinding(Label.TextProperty, "Distance", stringFormat: "{0:0.00} km");

                mainGrid.Children.Add(distanceLabel);

                // The bottom padding of 20 matches the grid's top padding of 20, which frames the
                // card's content evenly.
                var collectTypeControl = new CollectTypeControl
                {
                    Padding = new Thickness(20, 10, 10, 20)
                };
                // Each of the four flags is bound separately to a boolean on the item, so the
                // control can show any combination of collect types.
                collectTypeControl.SetBinding(CollectTypeControl.IsFixedCollectProperty, "IsFixed");
                collectTypeControl.SetBinding(CollectTypeControl.IsBloodProperty, "GiveBlood");
                collectTypeControl.SetBinding(CollectTypeControl.IsPlasmaProperty, "GivePlasma");
                collectTypeControl.SetBinding(CollectTypeControl.IsPlateletProperty, "GivePlatelet");

                // The stack runs from top to bottom in this order. The date row is appended later,
                // so it always comes last.
                var contentStackLayout = new StackLayout
                {
                    Children =
                    {
                        mainGrid,

                        // ==============================
                        // Separator
                        // ==============================
                        new BoxView
                        {
                            Style = (Style)Application.Current.Resources["BoxViewSeparator"]
                        },

                        // ==============================
                        // Collect types available
                        // ==============================
                        collectTypeControl
                    }
                };

                var dateTimeLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)Application.Current.Resources["LabelExtraSmallMidnightBlue"]
                };
                // Binding paths are plain strings checked only at run time. This one must match
                // the view model's property name exactly, or the label stays empty.
                dateTimeLabel.SetBinding(Label.TextProperty, "DisplaybleDateTimeConcat");

                var dateLocationLabel = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(10,0,0,10),
                    Children = {
                        new FramedIconControl
                        {
                            // The badge is 20 by 20 and its image is 15 by 15. This leaves a
                            // 2.5-unit border of background colour on each side.
                            HeightRequest = 20,
                            WidthRequest = 20,
                            ImageSource = "ic_calendar_filled.png",
                            ImageHeightRequest = 15,
                            ImageWidthRequest = 15,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Start,
                            BackgroundColor = (Color)Application.Current.Resources["DonorLightBlue"],
                            BorderColor = (Color)Application.Current.Resources["DonorLightBlue"],
                            HasShadow = false,
                            CornerRadius = 7f,
                            Margin = new Thickness(0)
                        },
                        dateTimeLabel
                    }
                };
                // The binding hides the whole row, icon included, and a hidden child takes no
                // space in the stack. Items without a displayable date therefore give shorter
                // cards.
                dateLocationLabel.SetBinding(VisualElement.IsVisibleProperty, "HasDisplayableDateTime");

                contentStackLayout.Children.Add(dateLocationLabel);

                frame.Content = contentStackLayout;

                return new ViewCell { View = frame };
            }
        }

        #endregion Private classes
    }
}
