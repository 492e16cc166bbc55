/*
 * Finds donation places: it searches a SearchArea into PlacesGroup results and lists a place's
 * collect times and weekly schedule. Places are looked up by id, group codes or favorite, and a
 * MapSpan is computed for the map.
 */
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IPlaceService
    {
        /// <summary>Search <see cref="Place"/> into the filtering <paramref name="searchLocation"/>, and hide colleset with hidePrivateCollects (use local param otherwise)</summary>
        Task<IEnumerable<PlacesGroup>> SearchInSquare(Filter filter, SearchArea searchLocation, Point userPosition, bool hidePrivateCollects = true, bool hideNonPubliableCollects = true, int limit = 0);

        Task<IEnumerable<PlaceCollectDateTime>> GetCollectsByPlaceId(Filter filter, Place place);

        Task<Place> GetPlaceById(Filter filter, int placeId);

        Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(string textToSearch, Point userPosition);

        Task<IEnumerable<DaySchedule>> GetWeeklyScheduleByPlaceId(Filter filter, Place place);

        Task<Place> SearchByGroupLocationCode(string regionCode, string groupCode, string lpCode);

        /// <summary>
        /// city and zipCode are optional; the three donation-kind flags all default to true.
        /// </summary>
        Task<MapSpan> GetMapSquare(Position center, double mapHeight, double mapWidth, string city = null, string zipCode = null, bool giveBlood = true, bool givePlasma = true, bool givePlatelet = true);

        Task<Place> GetByFavortePlaceAsync(FavoritePlace place);
    }
};
