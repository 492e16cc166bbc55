/*
 * Builds the list cell for one podcast item in code: a white rounded frame holding a fixed
 * 100-unit image column and a details column with play and pause buttons, the name, and a duration
 * and publish line. Item values bind through the cell's inherited binding context. Commands
 * instead bind through the BindingContext of the element named "lstPodcast". Both that element and
 * every style, color and converter key are looked up through parentValues, so it must be assigned
 * before LoadDataTemplate runs.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class PodcastsListView : ViewBase<PodcastsListViewModel, RootViewControl>
    {
        private sealed partial class PodcastItemTemplate
        {
            /// <summary>
            /// Searched front to back by FindResource and FindByName, so earlier entries take
            /// precedence; entries that are not a VisualElement or BindableObject are skipped.
            /// </summary>
            internal object[] parentValues;
            internal PodcastsListView root;

            internal object LoadDataTemplate()
            {
                // The commands sit on the list's view model, not on the item, so the bindings
                // below use this element as their source and reach the commands through its
                // BindingContext.
                var podcastList = FindByName("lstPodcast");

                var cell = new ViewCell();

                var frame = new Frame
                {
                    Style = (Style)FindResource("FrameStyleBase"),
                    BackgroundColor = Color.White,
                    BorderColor = (Color)FindResource("GreySeparator"),
                    IsClippedToBounds = true,
                    Margin = new Thickness(20, 20, 20, 0),
                    CornerRadius = 10f,
                    Padding = new Thickness(0)
                };

                var tap = new TapGestureRecognizer();
                // Tapping anywhere on the frame runs the list's PodcastClickedCommand.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PodcastClickedCommand", source: podcastList));
                // The "." path passes the item bound to this cell as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    ColumnSpacing = 10
                };
                // The fixed width matches the 100-unit image request, and the star column gives
                // the details all remaining width after the 10-unit column spacing.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var image = new Image
                {
                    WidthRequest = 100,
                    HeightRequest = 100,
                    Aspect = Aspect.AspectFit
                };
                Grid.SetColumn(image, 0);
                image.SetBinding(Image.SourceProperty, "Image_url");
                grid.Children.Add(image);

                var details = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 10
                };
                Grid.SetColumn(details, 1);

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10
                };

                // No row or column definitions are added, so both buttons share the single cell
                // and overlap. Their opposite IsVisible bindings keep just one of them showing at
                // a time.
                var buttons = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };

                var playButton = new FramedPathControl
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    BackgroundColor = (Color)FindResource("DonorRed"),
                    HorizontalOptions = LayoutOptions.Center
                };
                playButton.SetBinding(FramedPathControl.ClickedCommandProperty, new Binding("BindingContext.PodcastPlayCommand", source: podcastList));
                playButton.SetBinding(FramedPathControl.ClickedCommandParameterProperty, new Binding("."));
                playButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("AudioPlayerSource.IsPlaying", converter: (IValueConverter)FindResource("InverseBoolean")));
                playButton.SetValue(FramedPathControl.PathFillProperty, Color.White);
                playButton.SetValue(FramedPathControl.PathStrokeProperty, Color.White);
                playButton.SetValue(FramedPathControl.PathScaleProperty, 0.5);
                // A radius of 20 is half the 40-unit width and height requested above.
                playButton.SetValue(Frame.CornerRadiusProperty, 20f);
                // The path string is parsed with invariant culture for each cell built, so decimal
                // points are read the same under every device locale.
                playButton.SetValue(FramedPathControl.PathDataProperty, new PathGeometryConverter().ConvertFromInvariantString("M0,0L22.652,15.996998 0,31.999996z"));
                playButton.SetValue(FramedPathControl.PathTranslationXProperty, 2d);
                buttons.Children.Add(playButton);

                var pauseButton = new FramedPathControl
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    BackgroundColor = (Color)FindResource("DonorRed"),
                    HorizontalOptions = LayoutOptions.Center
                };
                pauseButton.SetBinding(FramedPathControl.ClickedCommandProperty, new Binding("BindingContext.PodcastPauseCommand", source: podcastList));
                // Pause is bound without a converter, so it is the mirror image of the play
                // button's visibility.
                pauseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("AudioPlayerSource.IsPlaying"));
                pauseButton.SetValue(FramedPathControl.PathFillProperty, Color.White);
                pauseButton.SetValue(FramedPathControl.PathStrokeProperty, Color.White);
                pauseButton.SetValue(FramedPathControl.PathScaleProperty, 0.5);
                pauseButton.SetValue(Frame.CornerRadiusProperty, 20f);
                pauseButton.SetValue(FramedPathControl.PathDataProperty, new PathGeometryConverter().ConvertFromInvariantString("M17.94,0L29.150001,0 29.150001,32 17.94,32z M0,0L11.210002,0 11.210002,32 0,32z"));
                buttons.Children.Add(pauseButton);

                header.Children.Add(buttons);

                var nameLabel = new Label
                {
                    Style = (Style)FindResource("LabelMediumMidnightBlue"),
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                header.Children.Add(nameLabel);

                details.Children.Add(header);

                var infoLabel = new Label
                {
                    Style = (Style)FindResource("LabelNormalGrey")
                };
                // Three spans produce a single line reading duration, a literal " | " separator,
                // then the published text. Only the outer two spans update from bindings.
                var info = new FormattedString();
                var duration = new Span();
                duration.SetBinding(Span.TextProperty, "DurationString");
                info.Spans.Add(duration);
                info.Spans.Add(new Span { Text = " | " });
                var published = new Span();
                published.SetBinding(Span.TextProperty, "PublishedString");
                info.Spans.Add(published);
                infoLabel.FormattedText = info;
                details.Children.Add(infoLabel);

                grid.Children.Add(details);

                frame.Content = grid;
                cell.View = frame;
                // The cell is returned as object, and its view carries the whole tree built above.
                return cell;
            }

            /// <summary>
            /// Returns the value from the first parentValues element whose own Resources contain
            /// the key. Only when none match does it fall back to the application dictionary, whose
            /// indexer throws for an absent key.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Checks the name scope attached to each parent in order and returns the first match.
            /// Parents with no scope are passed over, and null is returned when no scope holds the
            /// name.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable && NameScope.GetNameScope(bindable) is INameScope scope)
                    {
                        var found = scope.FindByName(name);
                        // A scope that lacks the name does not end the search; the loop moves on
                        // to the next parent.
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

                return null;
            }
        }
    }
}
