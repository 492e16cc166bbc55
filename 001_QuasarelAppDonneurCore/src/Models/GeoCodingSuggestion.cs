using Quasarel.AppDonneur.Core.Entities.Carto;
using Quasarel.AppDonneur.Core.Models.Ign;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// One entry of the map search suggestions: the text shown, the city and zip code searched,
    /// and the position to centre on.
    /// </summary>
    public class GeoCodingSuggestion
    {
        public GeoCodingSuggestion(Place place)
        {
            Label = $"{place.City} ({place.ZipCode})";
            City = place.City;
            ZipCode = place.ZipCode;
            Position = new Position(place.Latitude, place.Longitude);
        }

        public GeoCodingSuggestion(CartoInputSearchResultV3 result)
        {
            Label = $"{result.Nom} ({result.CodePostal})";
            City = result.Nom;
            ZipCode = result.CodePostal;
            Position = new Position(result.Lat, result.Lon);
        }

        public GeoCodingSuggestion(Feature feature)
        {
            Label = feature.Label;
            City = feature.City;
            ZipCode = feature.PostalCode;
            Position = feature.Geometry?.Position;
        }

        public string Label { get; }

        public string City { get; }

        public string ZipCode { get; }

        public Position? Position { get; }
    }
}
