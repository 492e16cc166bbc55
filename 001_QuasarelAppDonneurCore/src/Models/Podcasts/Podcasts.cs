/*
 * Models podcast data read through Newtonsoft.Json: Podcast episodes, Show details, and a Show's
 * listening links wrapped in ShowLinksCollection. Members marked JsonIgnore are computed for
 * display: duration text, a localized publication line, and an AudioPlayerSource built lazily from
 * the episode's fields. ShowLink derives an icon file name and a display name from its Key.
 */
using System;
using System.Collections.ObjectModel;
using Quasarel.AppDonneur.Core.Extensions;
using Newtonsoft.Json;
using Quasarel.AppDonneur.Core.Resources;

namespace Quasarel.AppDonneur.Core.Models.Podcasts
{
    public class Podcast
    {
        /// <summary>
        /// Cache behind AudioPlayerSource; it stays null until that property is first read.
        /// </summary>
        AudioPlayerSource _audioPlayerSource;

        public string Id { get; set; }
        public string Show_id { get; set; }
        public string ShowName { get; set; }
        public string Type { get; set; }
        public string Season_id { get; set; }
        public string Name { get; set; }
        public string Public_id { get; set; }
        public string Guid { get; set; }
        public string Slug { get; set; }
        public string Description { get; set; }
        public string Html_description { get; set; }
        public string Privacy { get; set; }
        public string State { get; set; }
        public bool Is_explicit { get; set; }
        public bool Can_download { get; set; }
        public decimal Duration { get; set; }
        public string Image_url { get; set; }
        public string Audio_url { get; set; }
        public string Site_url { get; set; }
        public string Smartlink_url { get; set; }
        public string Waveform_url { get; set; }
        public long? Downloads_count { get; set; }
        public DateTime? Published_at { get; set; }
        public DateTime Created_at { get; set; }
        public DateTime Updated_at { get; set; }

        [JsonIgnore]
        public TimeSpan DurationTimeSpan { get => TimeSpan.FromSeconds((double)Duration); }

        [JsonIgnore]
        public string DurationString { get => DurationTimeSpan.ToMinutesSecondsString(); }

        /// <summary>
        /// A null Published_at is formatted as an empty string inside the Labels.PodcastPublishedOn
        /// pattern rather than throwing.
        /// </summary>
        [JsonIgnore]
        public string PublishedString { get => string.Format(Labels.PodcastPublishedOn, Published_at); }

        [JsonIgnore]
        public AudioPlayerSource AudioPlayerSource
        {
            get
            {
                // The source is built once on first read; later changes to Audio_url, Name,
                // ShowName, Duration or Image_url do not reach the cached instance.
                if (_audioPlayerSource == null)
                {
                    _audioPlayerSource = new AudioPlayerSource
                    {
                        Url = Audio_url,
                        Title = Name,
                        Album = ShowName,
                        Duration = DurationTimeSpan,
                        ImageUrl = Image_url
                    };
                }
                return _audioPlayerSource;
            }
        }
    }

    public class Show
    {
        public string Id { get; set; }
        public string Channel_id { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        public string Description { get; set; }
        public string Html_description { get; set; }
        public string Type { get; set; }
        public string Can_comment { get; set; }
        public string Image_url { get; set; }
        public string Site_url { get; set; }
        public string Smartlink_url { get; set; }
        public string Rss_link { get; set; }
        public string Podcasts_count { get; set; }
        public string Public_counts { get; set; }
        public string Downloads_count { get; set; }
        public string White_label { get; set; }
        public string Light_logo_url { get; set; }
        public string Dark_logo_url { get; set; }
        public string Favicon_url { get; set; }
        public string Logo_link { get; set; }
        public string Cover_page_url { get; set; }
        public string Cover_sl_url { get; set; }
        public string Subscribe { get; set; }

        /// <summary>
        /// Maps the JSON field listening_links onto Links; other members rely on Newtonsoft's
        /// default case-insensitive name matching, such as image_url to Image_url.
        /// </summary>
        [JsonProperty(PropertyName = "listening_links")]
        public ShowLinksCollection Links { get; set; }
    }

    public class ShowLink
    {
        public string Key { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// Builds an icon file name from the key, so "spotify" gives "ic_podcast_spotify.png".
        /// </summary>
        public string ImageSource { get => $"ic_podcast_{Key}.png"; }

        public string Name
        {
            get
            {
                // Matching is exact and case-sensitive; any other key, such as "foo", falls to the
                // default and shows Labels.Other followed by " : foo".
                switch (Key)
                {
                    case "itunes": return "iTunes";
                    case "spotify": return "Spotify";
                    case "deezer": return "Deezer";
                    case "podcast_addict": return "Podcast addict";
                    case "amazon": return "Amazon";
                    case "google_podcasts": return "Google Podcasts";
                    case "castbox": return "Castbox";
                    case "castro": return "Castro";
                    case "overcast": return "Overcast";
                    case "pocket_casts": return "Pocket Casts";
                    default: return $"{Labels.Other} : {Key}";
                }
            }
        }
    }

    public class ShowLinksCollection
    {
        /// <summary>
        /// Links deserializes from an object whose data member holds the list.
        /// </summary>
        public ObservableCollection<ShowLink> Data { get; set; }
    }
}
