/*
 * Builds in code the row template for the subscribe list. Each row is a tappable vertical stack
 * holding a framed, bound image and an underlined, bound name label. The nested class keeps a back
 * reference to the view and forwards to its LoadDataTemplate, which creates new controls on every
 * call. Style and color come from static resources looked up by key.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class PodcastsListView : ViewBase<PodcastsListViewModel, RootViewControl>
    {
        private sealed class SubscribeItemTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// Must be set before LoadDataTemplate is called, or the forwarding call throws.
            /// </summary>
            internal PodcastsListView root;

            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }

        private object GetValueFromDictionary(string key) => GetStaticResource(key);

        object LoadDataTemplate()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The cell's own BindingContext is the list item, so the command is read from
            // lstSubscribe's BindingContext instead.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ShowLinkClickedCommand", source: lstSubscribe));
            // "." passes the tapped item itself to the command.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var image = new Image
            {
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            image.SetBinding(Image.SourceProperty, new Binding("ImageSource"));

            // The cast to Style throws if the resource holds another type.
            var label = new Label
            {
                Style = (Style)this.GetValueFromDictionary("LabelNormalBoldMidnightBlue"),
                TextDecorations = TextDecorations.Underline,
                VerticalOptions = LayoutOptions.Center,
            };
            label.SetBinding(Label.TextProperty, new Binding("Name"));

            return new ViewCell
            {
                View = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 25,
                    Margin = new Thickness(20, 10, 20, 0),
                    GestureRecognizers =
                    {
                        tapGestureRecognizer
                    },
                    Children =
                    {
                        new Frame
                        {
                            // The image is centered with zero padding, so its 40x40 size leaves a
                            // 10-unit gap on each side: (60 - 40) / 2 = 10.
                            HeightRequest = 60,
                            WidthRequest = 60,
                            BorderColor = (Color)this.GetValueFromDictionary("GreySeparator"),
                            CornerRadius = 5,
                            HasShadow = false,
                            Padding = new Thickness(0),
                            Margin = new Thickness(0),
                            Content = image
                        },
                        label,
                    },
                },
            };
        }
    }
}
