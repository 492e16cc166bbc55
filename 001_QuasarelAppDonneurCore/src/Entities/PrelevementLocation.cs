/*
 * Extends Location with the details of a donation site, so one JSON object fills both the
 * inherited place keys and the site keys below. Each of these has its own JSON name: the
 * donation-type flags, the phone and mail contacts, the display text in plain and HTML form, the
 * donation and collection types, and the metro, tram, bus and parking notes.
 */
using Quasarel.AppDonneur.Core.Converters;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Entities
{
    public class PrelevementLocation : Location
    {
        /// <summary>
        /// The three donation flags are read through IntToBooleanJsonConverter instead of the
        /// default boolean handling. That converter decides how the payload's "sang", "plasma" and
        /// "plaquettes" values become true or false.
        /// </summary>
        [JsonProperty(PropertyName = "sang")]
        [JsonConverter(typeof(IntToBooleanJsonConverter))]
        public bool EstSang { get; set; }

        [JsonProperty(PropertyName = "plasma")]
        [JsonConverter(typeof(IntToBooleanJsonConverter))]
        public bool EstPlasma { get; set; }

        [JsonProperty(PropertyName = "plaquettes")]
        [JsonConverter(typeof(IntToBooleanJsonConverter))]
        public bool EstPlaquettes { get; set; }

        [JsonProperty(PropertyName = "num_tel")]
        public string NumeroTelephone { get; set; }

        [JsonProperty(PropertyName = "adr_mail")]
        public string AdresseMail { get; set; }

        [JsonProperty(PropertyName = "icon")] public string Icone { get; set; }

        [JsonProperty(PropertyName = "text")] public string Texte { get; set; }

        [JsonProperty(PropertyName = "text_html")]
        public string TexteHtml { get; set; }

        [JsonProperty(PropertyName = "type_don")]
        public string TypeDon { get; set; }

        [JsonProperty(PropertyName = "type_collecte")]
        public string TypeCollecte { get; set; }

        [JsonProperty(PropertyName = "metro")] public string InfoMetro { get; set; }

        [JsonProperty(PropertyName = "tram")] public string InfoTram { get; set; }

        [JsonProperty(PropertyName = "bus")] public string InfoBus { get; set; }

        [JsonProperty(PropertyName = "parking")]
        public string InfoParking { get; set; }

        [JsonProperty(PropertyName = "type_info")]
        public string TypeInfo { get; set; }

        [JsonProperty(PropertyName = "valinfo")]
        public string ValeurInfo { get; set; }
    }
}
