/*
 * Binds a media-player bar to an AudioPlayerSource. The source's OnPlay, OnPause and OnPlayPause
 * events drive the device player, and the player's StateChanged and PositionChanged events flow
 * back, marshalled to the main thread, into the source's IsPlaying and IsPaused flags and into the
 * slider and time code. Title, album and every color reach the child views through bindings whose
 * source is the control itself, so setting a property on the control restyles them at once.
 * OnSourceChanged attaches handlers to a new Source and detaches them from the old one, so only
 * the current source drives playback.
 */
using System;
using System.Windows.Input;
using MediaManager;
using Quasarel.AppDonneur.Core.Converters;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// Player bar for an AudioPlayerSource: plays it through the device media manager when the
    /// source asks (Play/Pause), keeps its IsPlaying/IsPaused in step with the player, and shows
    /// title, album, position and the previous, play/pause, next and stop buttons.
    /// </summary>
    public class AudioPlayerControl : ContentView
    {
        /// <summary>
        /// Changing this rewires the source events through OnSourceChanged, and setting it to null
        /// stops playback.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(AudioPlayerSource), typeof(AudioPlayerControl),
            propertyChanged: OnSourceChanged);

        /// <summary>
        /// Read only when Source changes; when true, the new source starts playing at once.
        /// </summary>
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AudioPlayerControl), false);

        public static readonly BindableProperty PreviousClickedCommandProperty = BindableProperty.Create(nameof(PreviousClickedCommand), typeof(ICommand), typeof(AudioPlayerControl));

        public static readonly BindableProperty NextClickedCommandProperty = BindableProperty.Create(nameof(NextClickedCommand), typeof(ICommand), typeof(AudioPlayerControl));

        public static readonly BindableProperty OnStopCommandProperty = BindableProperty.Create(nameof(OnStopCommand), typeof(ICommand), typeof(AudioPlayerControl));

        /// <summary>
        /// Each color defaults to Color.Default, which leaves the platform's own color in place.
        /// </summary>
        public static readonly BindableProperty PlayerBackgroundColorProperty = ColorProperty(nameof(PlayerBackgroundColor));
        public static readonly BindableProperty ButtonsBackgroundColorProperty = ColorProperty(nameof(ButtonsBackgroundColor));
        public static readonly BindableProperty ButtonsImageColorProperty = ColorProperty(nameof(ButtonsImageColor));
        public static readonly BindableProperty TimeCodeTextColorProperty = ColorProperty(nameof(TimeCodeTextColor));
        public static readonly BindableProperty TitleTextColorProperty = ColorProperty(nameof(TitleTextColor));
        public static readonly BindableProperty AlbumTextColorProperty = ColorProperty(nameof(AlbumTextColor));
        public static readonly BindableProperty SliderMinimumTrackColorProperty = ColorProperty(nameof(SliderMinimumTrackColor));
        public static readonly BindableProperty SliderMaximumTrackColorProperty = ColorProperty(nameof(SliderMaximumTrackColor));
        public static readonly BindableProperty SliderThumbColorProperty = ColorProperty(nameof(SliderThumbColor));

        /// <summary>
        /// CrossMediaManager.Current is the plugin's single player, so all instances of this
        /// control drive and listen to the same playback.
        /// </summary>
        private readonly IMediaManager _player = CrossMediaManager.Current;
        /// <summary>
        /// Holds seconds once a duration is known; the initial maximum of 1 gives the slider a
        /// non-empty range before then.
        /// </summary>
        private readonly Slider _slider = new Slider { Maximum = 1 };
        private readonly Label _timeCode = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center };
        /// <summary>
        /// True while the user drags the thumb, so position updates stop moving the slider under
        /// the finger.
        /// </summary>
        private bool _isDragging;

        public AudioPlayerControl()
        {
            var title = Bound(new Label { FontAttributes = FontAttributes.Bold }, Label.TextColorProperty, nameof(TitleTextColor));
            title.SetBinding(Label.TextProperty, new Binding("Source.Title", source: this));
            var album = Bound(new Label { FontSize = 12 }, Label.TextColorProperty, nameof(AlbumTextColor));
            album.SetBinding(Label.TextProperty, new Binding("Source.Album", source: this));
            Bound(_timeCode, Label.TextColorProperty, nameof(TimeCodeTextColor));
            Bound(_slider, Slider.MinimumTrackColorProperty, nameof(SliderMinimumTrackColor));
            Bound(_slider, Slider.MaximumTrackColorProperty, nameof(SliderMaximumTrackColor));
            Bound(_slider, Slider.ThumbColorProperty, nameof(SliderThumbColor));
            _slider.DragStarted += (s, e) => _isDragging = true;
            // Seeks only when the drag ends, reading the slider value as seconds; a thumb left at
            // 90 seeks to 1:30.
            _slider.DragCompleted += async (s, e) =>
            {
                _isDragging = false;
                await _player.SeekTo(TimeSpan.FromSeconds(_slider.Value));
            };

            // Play shows while the source is not playing and pause while it is, so exactly one of
            // the two is visible at a time.
            var play = PlayerButton("Lecture", "M0,0L22.652,15.996998 0,31.999996z", () => Source?.Play());
            play.SetBinding(IsVisibleProperty, new Binding("Source.IsPlaying", converter: new InverseBooleanConverter(), source: this));
            var pause = PlayerButton("Pause", "M17.94,0L29.150001,0 29.150001,32 17.94,32z M0,0L11.210002,0 11.210002,32 0,32z", () => Source?.Pause());
            pause.SetBinding(IsVisibleProperty, new Binding("Source.IsPlaying", source: this));
            var buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 15,
                Children =
                {
                    PlayerButton("Précédent", "M0,0L4,0 4,32 0,32z M4,16L26,0 26,32z", () => PreviousClickedCommand?.Execute(null)),
                    play,
                    pause,
                    PlayerButton("Suivant", "M0,0L22,16 0,32z M22,0L26,0 26,32 22,32z", () => NextClickedCommand?.Execute(null)),
                    PlayerButton("Arrêt", "M0,0L28,0 28,28 0,28z", Stop)
                }
            };

            var layout = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 5,
                Children = { title, album, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new ContentView { Content = _slider, HorizontalOptions = LayoutOptions.FillAndExpand }, _timeCode } }, buttons }
            };
            Bound(layout, BackgroundColorProperty, nameof(PlayerBackgroundColor));
            Content = layout;

            // The player may raise these events off the UI thread. Both handlers change views and
            // Source properties, so they run on the main thread.
            _player.StateChanged += (s, e) => Device.BeginInvokeOnMainThread(() => OnStateChanged(e.State));
            _player.PositionChanged += (s, e) => Device.BeginInvokeOnMainThread(() => OnPositionChanged(e.Position));
        }

        public AudioPlayerSource Source { get => (AudioPlayerSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public ICommand PreviousClickedCommand { get => (ICommand)GetValue(PreviousClickedCommandProperty); set => SetValue(PreviousClickedCommandProperty, value); }
        public ICommand NextClickedCommand { get => (ICommand)GetValue(NextClickedCommandProperty); set => SetValue(NextClickedCommandProperty, value); }
        public ICommand OnStopCommand { get => (ICommand)GetValue(OnStopCommandProperty); set => SetValue(OnStopCommandProperty, value); }
        public Color PlayerBackgroundColor { get => (Color)GetValue(PlayerBackgroundColorProperty); set => SetValue(PlayerBackgroundColorProperty, value); }
        public Color ButtonsBackgroundColor { get => (Color)GetValue(ButtonsBackgroundColorProperty); set => SetValue(ButtonsBackgroundColorProperty, value); }
        public Color ButtonsImageColor { get => (Color)GetValue(ButtonsImageColorProperty); set => SetValue(ButtonsImageColorProperty, value); }
        public Color TimeCodeTextColor { get => (Color)GetValue(TimeCodeTextColorProperty); set => SetValue(TimeCodeTextColorProperty, value); }
        public Color TitleTextColor { get => (Color)GetValue(TitleTextColorProperty); set => SetValue(TitleTextColorProperty, value); }
        public Color AlbumTextColor { get => (Color)GetValue(AlbumTextColorProperty); set => SetValue(AlbumTextColorProperty, value); }
        public Color SliderMinimumTrackColor { get => (Color)GetValue(SliderMinimumTrackColorProperty); set => SetValue(SliderMinimumTrackColorProperty, value); }
        public Color SliderMaximumTrackColor { get => (Color)GetValue(SliderMaximumTrackColorProperty); set => SetValue(SliderMaximumTrackColorProperty, value); }
        public Color SliderThumbColor { get => (Color)GetValue(SliderThumbColorProperty); set => SetValue(SliderThumbColorProperty, value); }

        private static BindableProperty ColorProperty(string name) => BindableProperty.Create(name, typeof(Color), typeof(AudioPlayerControl), Color.Default);

        /// <summary>
        /// Binds a property of a child view to a property of this control by path and returns the
        /// view, so creating and binding fit in one expression.
        /// </summary>
        private T Bound<T>(T view, BindableProperty property, string path) where T : BindableObject
        {
            view.SetBinding(property, new Binding(path, source: this));
            return view;
        }

        /// <summary>
        /// Builds a round 40x40 button (the corner radius is half the size) whose icon is the
        /// parsed path geometry drawn at half scale. Its colors follow ButtonsBackgroundColor and
        /// ButtonsImageColor.
        /// </summary>
        private FramedPathControl PlayerButton(string name, string pathData, Action onClick)
        {
            var button = new FramedPathControl
            {
                AutomationId = name,
                HeightRequest = 40,
                WidthRequest = 40,
                CornerRadius = 20,
                HasShadow = false,
                PathScale = 0.5,
                PathData = (Geometry)new PathGeometryConverter().ConvertFromInvariantString(pathData),
                ClickedCommand = new Command(onClick)
            };
            Bound(button, BackgroundColorProperty, nameof(ButtonsBackgroundColor));
            Bound(button, FramedPathControl.PathFillProperty, nameof(ButtonsImageColor));
            return button;
        }

        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (AudioPlayerControl)bindable;
            // The old source stops controlling the player, and its flags are cleared so they no
            // longer claim it is playing or paused.
            if (oldValue is AudioPlayerSource oldSource)
            {
                oldSource.OnPlay -= control.Source_OnPlay;
                oldSource.OnPause -= control.Source_OnPause;
                oldSource.OnPlayPause -= control.Source_OnPlayPause;
                oldSource.IsPlaying = oldSource.IsPaused = false;
            }
            if (newValue is AudioPlayerSource source)
            {
                source.OnPlay += control.Source_OnPlay;
                source.OnPause += control.Source_OnPause;
                source.OnPlayPause += control.Source_OnPlayPause;
                // This comes after the subscriptions, so any event raised by Play reaches this
                // control.
                if (control.AutoPlay)
                    source.Play();
            }
            else
            {
                // Only a null source stops the player; swapping one source for another leaves the
                // current item playing until the new source asks to play.
                control._player.Stop();
            }
        }

        /// <summary>
        /// Loads the sender's URL as a new media item with its title, album and image; a missing
        /// duration is sent as zero.
        /// </summary>
        private async void Source_OnPlay(object sender, EventArgs e)
        {
            var source = (AudioPlayerSource)sender;
            await _player.Play(new MediaItem(source.Url)
            {
                Title = source.Title,
                Album = source.Album,
                ImageUri = source.ImageUrl,
                Duration = source.Duration ?? TimeSpan.Zero
            });
            // Replacing a playing item keeps the player in Playing, so no state change tells it.
            OnStateChanged(_player.State);
        }

        private async void Source_OnPause(object sender, EventArgs e) => await _player.Pause();

        /// <summary>
        /// Resumes the current item by calling Play with no argument, instead of loading the source
        /// again.
        /// </summary>
        private async void Source_OnPlayPause(object sender, EventArgs e) => await _player.Play();

        /// <summary>
        /// Stops the player, then runs OnStopCommand with the current Source as its parameter;
        /// CanExecute is not checked.
        /// </summary>
        private async void Stop()
        {
            await _player.Stop();
            OnStopCommand?.Execute(Source);
        }

        /// <summary>
        /// With no source there are no flags to update. Any state other than Playing or Paused,
        /// such as buffering or stopped, leaves both flags false, and Stopped also resets the time
        /// code and slider to zero.
        /// </summary>
        private void OnStateChanged(MediaPlayerState state)
        {
            if (Source == null)
                return;
            Source.IsPlaying = state == MediaPlayerState.Playing;
            Source.IsPaused = state == MediaPlayerState.Paused;
            if (state == MediaPlayerState.Stopped)
                OnPositionChanged(TimeSpan.Zero);
        }

        /// <summary>
        /// The time code updates even during a drag, but the slider is left alone until the drag
        /// ends.
        /// </summary>
        private void OnPositionChanged(TimeSpan position)
        {
            var duration = _player.Duration;
            _timeCode.Text = $"{position.ToMinutesSecondsString()} / {duration.ToMinutesSecondsString()}";
            if (_isDragging)
                return;
            // Maximum is at least 1, so an unknown duration of zero still gives a valid range. It
            // is set before Value so the new value is not clamped to the old maximum. For example,
            // a duration of 185 s with a position of 200 s gives Maximum 185 and Value 185, and a
            // duration of 0 with a position of 3 s gives Maximum 1 and Value 1.
            _slider.Maximum = Math.Max(1, duration.TotalSeconds);
            _slider.Value = Math.Min(position.TotalSeconds, _slider.Maximum);
        }
    }
}
