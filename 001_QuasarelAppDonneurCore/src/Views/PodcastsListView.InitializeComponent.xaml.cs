/*
 * Builds the podcasts page in code as one grid whose children share a cell, later ones drawn on
 * top: the podcast list, a details overlay, a subscription-links overlay, the audio player and a
 * busy indicator. Bindings to the view model show or hide each layer.
 */
namespace Quasarel.AppDonneur.Core.Views
{
    using Quasarel.AppDonneur.Core.Controls;
    using Quasarel.AppDonneur.Core.Converters;
    using Quasarel.AppDonneur.Core.ViewModels;
    using Dorbetor.Prileno.Framework.Xamarin.Extensions;
    using Xamarin.Forms;

    public partial class PodcastsListView : Dorbetor.Prileno.Framework.Xamarin.Views.ViewBase<Quasarel.AppDonneur.Core.ViewModels.PodcastsListViewModel, Quasarel.AppDonneur.Core.Controls.RootViewControl>
    {
        private ListView lstPodcast;
        private ListView lstSubscribe;

        private void InitializeComponent()
        {
            var nullToVisibility = new NullToVisibilityConverter();
            var inverseBoolean = new InverseBooleanConverter();
            var resources = new ResourceDictionary();

            Xamarin.Forms.Internals.INameScope nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            lstPodcast = new ListView();
            nameScope.RegisterName("lstPodcast", lstPodcast);
            lstPodcast.StyleId = "lstPodcast";
            lstSubscribe = new ListView();
            nameScope.RegisterName("lstSubscribe", lstSubscribe);
            lstSubscribe.StyleId = "lstSubscribe";

            Resources = resources;
            resources.Add("NullToVisibility", nullToVisibility);
            resources.Add("InverseBoolean", inverseBoolean);
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.White;
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");

            var rootGrid = new Grid();

            // Podcasts list
            var podcastsGrid = new Grid { RowSpacing = 0d };
            lstPodcast.SetBinding(ListView.ItemsSourceProperty, new Binding("PodcastsList"));
            lstPodcast.SeparatorVisibility = SeparatorVisibility.None;
            lstPodcast.HasUnevenRows = true;

            var podcastsHeader = new StackLayout { Spacing = 20d, Padding = new Thickness(20d) };
            var podcastsTitle = new Label { Style = (Style)GetStaticResource("PageTitleStyle") };
            podcastsTitle.SetBinding(Label.TextProperty, new Binding("Title"));
            podcastsHeader.Children.Add(podcastsTitle);
            podcastsHeader.Children.Add(new BoxView { Style = (Style)GetStaticResource("BoxViewSeparator") });
            var subscribeButton = new ImageTextButton { Style = (Style)GetStaticResource("Stl.RedImageTextButton") };
            subscribeButton.Text = Translate("PodcastSubscribe");
            subscribeButton.HorizontalOptions = LayoutOptions.Center;
            subscribeButton.SetBinding(ImageTextButton.CommandProperty, new Binding("SubscribeCommand"));
            subscribeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Show", converter: nullToVisibility));
            subscribeButton.SetValue(ImageTextButton.ImageSourceProperty, "ic_subscribe_white.png");
            subscribeButton.WidthRequest = 120d;
            podcastsHeader.Children.Add(subscribeButton);
            lstPodcast.Header = podcastsHeader;

            var podcastDataTemplate = new DataTemplate();
            var podcastTemplate = new PodcastItemTemplate();
            podcastTemplate.parentValues = new object[] { podcastDataTemplate, lstPodcast, podcastsGrid, rootGrid, this };
            podcastTemplate.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)podcastDataTemplate).LoadTemplate = podcastTemplate.LoadDataTemplate;
            lstPodcast.ItemTemplate = podcastDataTemplate;
            lstPodcast.Footer = new ContentView { HeightRequest = 200d, VerticalOptions = LayoutOptions.Start };
            podcastsGrid.Children.Add(lstPodcast);
            rootGrid.Children.Add(podcastsGrid);

            // Podcast details
            var detailsGrid = new Grid { RowSpacing = 0d };
            detailsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDetailsVisible"));
            detailsGrid.BackgroundColor = Color.White;
            var detailsScroll = new ScrollView();
            var detailsStack = new StackLayout { Padding = new Thickness(20d), Spacing = 20d };

            var detailsTitle = new Label { Style = (Style)GetStaticResource("PageTitleStyle") };
            detailsTitle.SetBinding(Label.TextProperty, new Binding("SelectedDetailsPodcast.Name"));
            detailsStack.Children.Add(detailsTitle);
            detailsStack.Children.Add(new BoxView { Style = (Style)GetStaticResource("BoxViewSeparator") });

            var playPauseGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            var playButton = new ImageTextButton { Style = (Style)GetStaticResource("Stl.RedImageTextButton") };
            playButton.Text = Translate("PodcastListen");
            playButton.HorizontalOptions = LayoutOptions.Center;
            playButton.SetBinding(ImageTextButton.CommandProperty, new Binding("DetailPodcastPlayCommand"));
            playButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedDetailsPodcast.AudioPlayerSource.IsPlaying", converter: inverseBoolean));
            playButton.SetValue(ImageTextButton.ImageSourceProperty, "ic_play_white.png");
            playButton.WidthRequest = 120d;
            playPauseGrid.Children.Add(playButton);

            var pauseButton = new ImageTextButton { Style = (Style)GetStaticResource("Stl.RedImageTextButton") };
            pauseButton.Text = Translate("PodcastPause");
            pauseButton.HorizontalOptions = LayoutOptions.Center;
            pauseButton.SetBinding(ImageTextButton.CommandProperty, new Binding("PodcastPauseCommand"));
            pauseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedDetailsPodcast.AudioPlayerSource.IsPlaying"));
            pauseButton.SetValue(ImageTextButton.ImageSourceProperty, "ic_pause_white.png");
            pauseButton.WidthRequest = 120d;
            playPauseGrid.Children.Add(pauseButton);
            detailsStack.Children.Add(playPauseGrid);

            var detailsImage = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 200d,
                HeightRequest = 200d
            };
            Grid.SetColumn(detailsImage, 0);
            detailsImage.SetBinding(Image.SourceProperty, new Binding("SelectedDetailsPodcast.Image_url"));
            detailsImage.Aspect = Aspect.AspectFit;
            detailsStack.Children.Add(detailsImage);

            var detailsDescription = new Label();
            Grid.SetRow(detailsDescription, 1);
            detailsDescription.SetBinding(Label.TextProperty, new Binding("SelectedDetailsPodcast.Description"));
            detailsDescription.Style = (Style)GetStaticResource("LabelNormalMidnightBlue");
            detailsStack.Children.Add(detailsDescription);
            detailsStack.Children.Add(new ContentView { HeightRequest = 200d, VerticalOptions = LayoutOptions.Start });

            detailsScroll.Content = detailsStack;
            detailsGrid.Children.Add(detailsScroll);
            rootGrid.Children.Add(detailsGrid);

            // Subscription links
            var subscribeGrid = new Grid { RowSpacing = 0d };
            subscribeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSubscribeVisible"));
            subscribeGrid.BackgroundColor = Color.White;
            lstSubscribe.SetBinding(ListView.ItemsSourceProperty, new Binding("Show.Links.Data"));
            lstSubscribe.HasUnevenRows = true;
            lstSubscribe.SeparatorVisibility = SeparatorVisibility.None;

            var subscribeHeader = new StackLayout { Spacing = 20d, Padding = new Thickness(20d, 20d, 20d, 0d) };
            var subscribeTitle = new Label { Style = (Style)GetStaticResource("PageTitleStyle") };
            subscribeTitle.Text = Translate("PodcastSubscribe");
            subscribeHeader.Children.Add(subscribeTitle);
            subscribeHeader.Children.Add(new BoxView { Style = (Style)GetStaticResource("BoxViewSeparator") });
            var showImage = new Image();
            showImage.SetBinding(Image.SourceProperty, new Binding("Show.Image_url"));
            showImage.HeightRequest = 150d;
            showImage.WidthRequest = 150d;
            showImage.VerticalOptions = LayoutOptions.Center;
            showImage.HorizontalOptions = LayoutOptions.Center;
            subscribeHeader.Children.Add(showImage);
            var showName = new Label { Style = (Style)GetStaticResource("LabelMediumMidnightBlue") };
            showName.SetBinding(Label.TextProperty, new Binding("Show.Name"));
            showName.VerticalOptions = LayoutOptions.Start;
            showName.HorizontalTextAlignment = TextAlignment.Center;
            subscribeHeader.Children.Add(showName);
            lstSubscribe.Header = subscribeHeader;

            var subscribeDataTemplate = new DataTemplate();
            var subscribeTemplate = new SubscribeItemTemplate();
            subscribeTemplate.parentValues = new object[] { subscribeDataTemplate, lstSubscribe, subscribeGrid, rootGrid, this };
            subscribeTemplate.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)subscribeDataTemplate).LoadTemplate = subscribeTemplate.LoadDataTemplate;
            lstSubscribe.ItemTemplate = subscribeDataTemplate;
            lstSubscribe.Footer = new ContentView { HeightRequest = 200d, VerticalOptions = LayoutOptions.Start };
            subscribeGrid.Children.Add(lstSubscribe);
            rootGrid.Children.Add(subscribeGrid);

            // Audio player
            var audioPlayer = new AudioPlayerControl();
            audioPlayer.SetBinding(AudioPlayerControl.SourceProperty, new Binding("SelectedPodcast.AudioPlayerSource"));
            audioPlayer.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedPodcast", converter: nullToVisibility));
            audioPlayer.SetBinding(AudioPlayerControl.PreviousClickedCommandProperty, new Binding("PreviousPodcastCommand"));
            audioPlayer.SetBinding(AudioPlayerControl.NextClickedCommandProperty, new Binding("NextPodcastCommand"));
            audioPlayer.SetBinding(AudioPlayerControl.OnStopCommandProperty, new Binding("OnStopCommand"));
            audioPlayer.PlayerBackgroundColor = (Color)GetStaticResource("DonorBlue");
            audioPlayer.SliderMinimumTrackColor = (Color)GetStaticResource("DonorRed");
            audioPlayer.SliderThumbColor = (Color)GetStaticResource("DonorRed");
            audioPlayer.SetValue(AudioPlayerControl.ButtonsBackgroundColorProperty, Color.White);
            audioPlayer.SetValue(AudioPlayerControl.ButtonsImageColorProperty, Color.Black);
            audioPlayer.SetValue(AudioPlayerControl.TimeCodeTextColorProperty, Color.White);
            audioPlayer.SetValue(AudioPlayerControl.TitleTextColorProperty, Color.White);
            audioPlayer.SetValue(AudioPlayerControl.AlbumTextColorProperty, Color.White);
            audioPlayer.VerticalOptions = LayoutOptions.End;
            audioPlayer.SetValue(AudioPlayerControl.AutoPlayProperty, true);
            audioPlayer.TranslationY = Device.RuntimePlatform == Device.Android ? 0.5d : 0d;
            var sliderMaximumTrackColor = Device.RuntimePlatform == Device.Android
                ? (Color)GetStaticResource("DonorRed")
                : (Color)GetStaticResource("DonorSemiLightRed");
            audioPlayer.SetValue(AudioPlayerControl.SliderMaximumTrackColorProperty, sliderMaximumTrackColor);
            rootGrid.Children.Add(audioPlayer);

            var busyIndicator = new BusyIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            rootGrid.Children.Add(busyIndicator);

            SetValue(Dorbetor.Prileno.Framework.Xamarin.Views.ViewBase<PodcastsListViewModel, RootViewControl>.ContentProperty, rootGrid);
        }

        private object GetStaticResource(string key)
        {
            // The page's own dictionary is checked first, so the two converters added in
            // InitializeComponent are found there. Every other key falls back to the application
            // resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            return (string)((Xamarin.Forms.Xaml.IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
