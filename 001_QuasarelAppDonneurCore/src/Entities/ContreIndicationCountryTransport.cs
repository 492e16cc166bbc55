/*
 * Holds one country read from JSON: its name under "nom_pays" and its "region" object read as
 * string-to-string pairs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Entities
{
    public class ContreIndicationCountryTransport
    {
        [JsonProperty(PropertyName = "nom_pays")]
        public string CountryName { get; set; }

        [JsonProperty(PropertyName = "region")]
        public Dictionary<string, string> RegionsDictionary { get; set; }
    }
}
