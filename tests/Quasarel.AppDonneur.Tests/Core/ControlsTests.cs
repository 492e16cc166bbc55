using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using MediaManager;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.TextDevice;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Core
{
    public class ControlsTests
    {
        // Donor-card photo: the validated photo is the part under the crop frame of the asked ratio.
        [Theory]
        [InlineData(1f, 200, 200)]
        [InlineData(0.5f, 100, 200)]
        public void PhotoCropperGivesTheFramedPart(float ratio, int width, int height)
        {
            using (var photo = new SKBitmap(400, 200))
            using (var image = SKImage.FromBitmap(photo))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
            using (var cropped = SKBitmap.Decode(new PhotoCropperCanvasView(data.ToArray(), ratio).GetCroppedBytesAsync().Result))
            {
                Assert.Equal((width, height), (cropped.Width, cropped.Height));
            }
        }

        // Podcasts: the player plays the selected podcast and its play/pause state follows the player.
        [Fact]
        public void AudioPlayerPlaysAndPausesTheSource()
        {
            Platform.Init();
            var source = new AudioPlayerSource { Url = "https://example.org/episode.mp3", Duration = TimeSpan.FromMinutes(5) };
            UiThread.Run(() => new AudioPlayerControl { AutoPlay = true, Source = source });
            Assert.Equal("https://example.org/episode.mp3", CrossMediaManager.Current.Queue.Current.MediaUri);
            Assert.True(source.IsPlaying);

            UiThread.Run(source.Pause);
            SpinWait.SpinUntil(() => source.IsPaused, 2000);
            Assert.Equal(MediaPlayerState.Paused, CrossMediaManager.Current.State);
            Assert.False(source.IsPlaying);
        }

        // Map: a place picked in the list selects its pin, closing it unselects; a camera move is told.
        [Fact]
        public void MapSelectsThePinOfTheSelectedItem()
        {
            var map = new CustomMap();
            var place = new object();
            map.Pins.Add(new CustomPin { BindingContext = place });
            var events = "";
            map.OnPinSelected += (s, e) => events += e.Pin.BindingContext == place && e.IsProgramatical ? "selected " : "?";
            map.OnPinUnselected += (s, e) => events += e.Pin.BindingContext == place ? "unselected " : "?";
            map.CameraMoved += (s, e) => events += "moved";

            map.SelectedItem = place;
            map.SelectedItem = null;
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(45.75, 4.85), Distance.FromKilometers(1)));

            Assert.Equal("selected unselected moved", events);
        }

        // FAQ and news lists: one view per item, kept in step with the list; the news table is capped
        // and a tapped item goes to the command.
        [Fact]
        public void ItemsControlsShowTheItems()
        {
            var items = new ObservableCollection<string> { "a", "b" };
            var list = new ItemsControl { ItemTemplate = new DataTemplate(typeof(Label)), ItemsSource = items };
            items.Add("c");
            Assert.Equal(new object[] { "a", "b", "c" }, list.Children.Select(v => v.BindingContext));

            object tapped = null;
            var table = new TableItemsControl { MaxItems = 2, ItemTemplate = new DataTemplate(typeof(Label)), ItemCommand = new Command<object>(o => tapped = o), ItemsSource = items };
            Assert.Equal(2, table.Children.Count);
            ((TapGestureRecognizer)table.Children[1].GestureRecognizers[0]).Command.Execute(null);
            Assert.Equal("b", tapped);
        }
    }
}
