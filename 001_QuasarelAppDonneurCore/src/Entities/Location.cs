/*
 * Maps a place record read from JSON. JsonProperty attributes turn short snake_case keys such as
 * "lat", "gr_code" and "lp_ad1" into readable property names.
 */
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Entities
{
    public class Location
    {
        [JsonProperty(PropertyName = "lat")] public double Latitude { get; set; }

        [JsonProperty(PropertyName = "lon")] public double Longitude { get; set; }

        [JsonProperty(PropertyName = "region")]
        public string CodeRegion { get; set; }

        [JsonProperty(PropertyName = "gr_code")]
        public string CodeGroupement { get; set; }

        [JsonProperty(PropertyName = "lp_code")]
        public string CodeLieu { get; set; }

        [JsonProperty(PropertyName = "region_name")]
        public string NomRegion { get; set; }

        /// <summary>
        /// Distance is taken as given in the payload. Nothing here computes it from Latitude and
        /// Longitude.
        /// </summary>
        [JsonProperty(PropertyName = "distance")]
        public double Distance { get; set; }

        [JsonProperty(PropertyName = "ville")] public string Ville { get; set; }

        /// <summary>
        /// The address is split over three lines, each kept as its own string.
        /// </summary>
        [JsonProperty(PropertyName = "lp_ad1")]
        public string Adresse1 { get; set; }

        [JsonProperty(PropertyName = "lp_ad2")]
        public string Adresse2 { get; set; }

        [JsonProperty(PropertyName = "lp_ad3")]
        public string Adresse3 { get; set; }
    }
}
