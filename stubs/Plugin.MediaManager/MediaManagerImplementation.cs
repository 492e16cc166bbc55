// Stands in for Plugin.MediaManager (not served here): the player of the device, with no sound.
// The position runs on the clock while playing; an item of known duration finishes at its end,
// then the queue moves on to the next item or stops.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MediaManager
{
    internal class MediaManagerImplementation : IMediaManager
    {
        private readonly object _sync = new object();
        private readonly Stopwatch _clock = new Stopwatch();
        private TimeSpan _startPosition;
        private Timer _ticker;

        public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;
        public MediaQueue Queue { get; } = new MediaQueue();
        public TimeSpan Duration => Queue.Current?.Duration ?? TimeSpan.Zero;

        public TimeSpan Position
        {
            get
            {
                lock (_sync)
                {
                    var position = _startPosition + _clock.Elapsed;
                    return Duration > TimeSpan.Zero && position > Duration ? Duration : position;
                }
            }
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<MediaItemEventArgs> MediaItemChanged;
        public event EventHandler<MediaItemEventArgs> MediaItemFinished;

        public void Init()
        {
            _ticker = _ticker ?? new Timer(_ => Tick(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        public Task<IMediaItem> Play(string uri) => Play(new[] { uri });

        /// <summary>
        /// Items made from URIs keep a zero Duration, as nothing here opens the media, so they
        /// never finish by themselves and the queue never moves on from them, while the library's
        /// player takes the duration from the media it loads.
        /// </summary>
        public Task<IMediaItem> Play(IEnumerable<string> items) => PlayQueue(items.Select(uri => (IMediaItem)new MediaItem(uri)));

        public Task<IMediaItem> Play(IMediaItem mediaItem) => PlayQueue(new[] { mediaItem });

        public Task Play()
        {
            if (State == MediaPlayerState.Paused)
                Run(_startPosition);
            else if (State != MediaPlayerState.Playing && Queue.Current != null)
                Run(TimeSpan.Zero);
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            if (State == MediaPlayerState.Playing)
                Halt(Position, MediaPlayerState.Paused);
            return Task.CompletedTask;
        }

        public Task PlayPause() => State == MediaPlayerState.Playing ? Pause() : Play();

        public Task Stop()
        {
            Halt(TimeSpan.Zero, MediaPlayerState.Stopped);
            return Task.CompletedTask;
        }

        public Task<bool> PlayNext() => Task.FromResult(MoveTo(Queue.CurrentIndex + 1));

        public Task<bool> PlayPrevious() => Task.FromResult(MoveTo(Queue.CurrentIndex - 1));

        public Task SeekTo(TimeSpan position)
        {
            lock (_sync)
            {
                _startPosition = position;
                if (_clock.IsRunning)
                    _clock.Restart();
            }
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(position));
            return Task.CompletedTask;
        }

        private Task<IMediaItem> PlayQueue(IEnumerable<IMediaItem> items)
        {
            Queue.Clear();
            foreach (var item in items)
                Queue.Add(item);
            MoveTo(0);
            return Task.FromResult(Queue.Current);
        }

        private bool MoveTo(int index)
        {
            if (index < 0 || index >= Queue.Count)
                return false;
            Queue.CurrentIndex = index;
            MediaItemChanged?.Invoke(this, new MediaItemEventArgs(Queue.Current));
            Run(TimeSpan.Zero);
            return true;
        }

        private void Run(TimeSpan from)
        {
            Init();
            lock (_sync)
            {
                _startPosition = from;
                _clock.Restart();
            }
            // Playing is set at once, with no Loading or Buffering step between, unlike the
            // library's player, which goes through those states while it opens the media.
            SetState(MediaPlayerState.Playing);
        }

        private void Halt(TimeSpan at, MediaPlayerState state)
        {
            lock (_sync)
            {
                _clock.Reset();
                _startPosition = at;
            }
            SetState(state);
        }

        private void SetState(MediaPlayerState state)
        {
            if (State == state)
                return;
            State = state;
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
        }

        private void Tick()
        {
            if (State != MediaPlayerState.Playing)
                return;
            var position = Position;
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(position));
            if (Duration > TimeSpan.Zero && position >= Duration)
            {
                MediaItemFinished?.Invoke(this, new MediaItemEventArgs(Queue.Current));
                if (!MoveTo(Queue.CurrentIndex + 1))
                    Stop();
            }
        }
    }
}
