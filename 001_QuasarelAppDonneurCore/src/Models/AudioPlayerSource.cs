/*
 * Describes one audio item for a player and turns Play and Pause requests into events. IsPlaying
 * and IsPaused raise change notifications through SetProperty. The class never sets these flags
 * itself, so event handlers must update them, or repeated calls keep raising the same event.
 */
using System;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Quasarel.AppDonneur.Core.Models
{
    public class AudioPlayerSource : NotifyPropertyChangedBase
    {
        public string Url { get; set; }

        public string Title { get; set; }

        public string Album { get; set; }

        public TimeSpan? Duration { get; set; }

        public string ImageUrl { get; set; }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set { SetProperty( ref _isPlaying, value); }
        }

        private bool _isPaused;
        public bool IsPaused
        {
            get { return _isPaused; }
            set { SetProperty(ref _isPaused, value); }
        }

        public event EventHandler OnPlay;

        public event EventHandler OnPause;

        public event EventHandler OnPlayPause;

        /// <summary>
        /// Raises OnPause only while IsPlaying is true.
        /// </summary>
        public void Pause()
        {
            if (IsPlaying)
            {
                OnPause?.Invoke(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Not playing and not paused raises OnPlay to start. Paused but not playing raises
        /// OnPlayPause to resume. Already playing raises nothing.
        /// </summary>
        public void Play()
        {
            if (!IsPlaying && !IsPaused)
            {
                OnPlay?.Invoke(this, System.EventArgs.Empty);
            }
            else if (!IsPlaying)
            {
                OnPlayPause?.Invoke(this, System.EventArgs.Empty);
            }
        }
    }
}
