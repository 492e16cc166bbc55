// Stands in for Plugin.MediaManager (not served here): the entry point, the player interface,
// the media item, the queue, the player states and the event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        private static readonly Lazy<IMediaManager> Implementation = new Lazy<IMediaManager>(() => new MediaManagerImplementation());

        public static IMediaManager Current => Implementation.Value;
    }

    public enum MediaPlayerState { Stopped, Loading, Buffering, Playing, Paused, Failed }

    public interface IMediaItem
    {
        string MediaUri { get; set; }
        string Title { get; set; }
        string Album { get; set; }
        string ImageUri { get; set; }
        TimeSpan Duration { get; set; }
    }

    public class MediaItem : IMediaItem
    {
        public MediaItem() { }
        public MediaItem(string mediaUri) { MediaUri = mediaUri; }

        public string MediaUri { get; set; }
        public string Title { get; set; }
        public string Album { get; set; }
        public string ImageUri { get; set; }
        /// <summary>Zero when unknown: the item then plays until paused, stopped or skipped.</summary>
        public TimeSpan Duration { get; set; }
    }

    public class MediaQueue : ObservableCollection<IMediaItem>
    {
        public int CurrentIndex { get; set; } = -1;
        public IMediaItem Current => CurrentIndex >= 0 && CurrentIndex < Count ? this[CurrentIndex] : null;
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state) { State = state; }
        public MediaPlayerState State { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position) { Position = position; }
        public TimeSpan Position { get; }
    }

    public class MediaItemEventArgs : EventArgs
    {
        public MediaItemEventArgs(IMediaItem mediaItem) { MediaItem = mediaItem; }
        public IMediaItem MediaItem { get; }
    }

    public interface IMediaManager
    {
        void Init();
        MediaPlayerState State { get; }
        TimeSpan Position { get; }
        TimeSpan Duration { get; }
        MediaQueue Queue { get; }

        Task<IMediaItem> Play(string uri);
        Task<IMediaItem> Play(IMediaItem mediaItem);
        Task<IMediaItem> Play(IEnumerable<string> items);
        Task Play();
        Task Pause();
        Task PlayPause();
        Task Stop();
        Task<bool> PlayNext();
        Task<bool> PlayPrevious();
        Task SeekTo(TimeSpan position);

        event EventHandler<StateChangedEventArgs> StateChanged;
        event EventHandler<PositionChangedEventArgs> PositionChanged;
        event EventHandler<MediaItemEventArgs> MediaItemChanged;
        event EventHandler<MediaItemEventArgs> MediaItemFinished;
    }
}
