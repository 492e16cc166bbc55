/*
 * Queries a cartography web API for donation places, their collections, weekly schedules, map
 * bounds and city suggestions. Each request resolves a relative action name against a configured
 * base URI, adds query parameters through SetQuery, and calls the inherited Get with IsSecure
 * false before mapping the response. Lookups of a single place by id go from GetPlaceByCodesOnline
 * to GetPlaceByIdOnline, and two public methods keep the result in an in-memory cache keyed by
 * place id and filter date range. Resolving a favorite place tries three routes in order: building
 * it locally from stored fields, searching a tiny square around its coordinates, then searching by
 * its group and location codes.
 */
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Entities.Carto;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Implements IPlaceService on top of WebClientServiceBase, which supplies the Get helper used
    /// by every request.
    /// </summary>
    public class CartographieV3Service : WebClientServiceBase, IPlaceService
    {
        /// <summary>
        /// Relative action paths; each is resolved against _baseUri when a request is built.
        /// </summary>
        private const string _searchByGroupLocationCode = "SamplingLocation/SearchByGroupLocationCode";
        private const string _collectSearchInSquareActionName = "SamplingCollection/SearchInSquare";
        private const string _searchByinputActionName = "city/searchbyinput";
        private const string _collectSearchSearchByFileNumberActionName = "SamplingCollection/SearchByFileNumber";
        private const string _getMapSquareActionName = "samplingCollection/getmapsquare";
        /// <summary>
        /// Cache key built from the place id and the start and end dates as yyyyMMdd, so the same
        /// place requested over two different ranges is cached twice.
        /// </summary>
        private const string _placeByIdCacheName = "cartoV3PlaceById_{0}_{1:yyyyMMdd}_{2:yyyyMMdd}";
        /// <summary>
        /// The T and Z are not format specifiers here and are copied as literal characters around
        /// the formatted date and time.
        /// </summary>
        private const string _dateFormat = "yyyy-MM-ddTHH:mm:ssZ";
        private readonly Uri _baseUri;
        /// <summary>
        /// Shared by GetCollectsByPlaceId and GetWeeklyScheduleByPlaceId, which store entries under
        /// different keys.
        /// </summary>
        private readonly ICacheService _cacheService;
        /// <summary>
        /// Supplies the optional padding values sent with the map square request.
        /// </summary>
        private readonly IMustUpgradeService _mustUpgradeService;

        public CartographieV3Service(IAuthentificationService authentificationService, ICacheService cacheService, IMustUpgradeService mustUpgradeService) : base(authentificationService)
        {
            // Action names are resolved with Uri(base, relative), so the last path segment of this
            // URL is kept only if it ends with a slash.
            _baseUri = new Uri(Configuration.Config.AppConfig.ApiCartoV3Url);
            _cacheService = cacheService;
            _mustUpgradeService = mustUpgradeService;
        }

        /// <summary>
        /// Returns the place's collections, from the place itself, the cache or the API, and
        /// returns an empty list rather than null when none are found.
        /// </summary>
        public async Task<IEnumerable<PlaceCollectDateTime>> GetCollectsByPlaceId(
            Filter filter,
            Place place
        )
        {
            // A place that already carries collections is answered without any cache or network
            // access.
            if (place.Collections != null)
            {
                return place.Collections;
            }

            // Without an id no lookup is possible, so the method falls through to the empty list.
            if (place.Id.HasValue)
            {
                var placeCacheName = string.Format(_placeByIdCacheName, place.Id, filter?.StartDate.Date, filter.EndDate.Date);
                // This entry is fetched without the weekly schedule, while
                // GetWeeklyScheduleByPlaceId stores its own entry, with the schedule, under a
                // separate key in the in-memory cache.
                var placeFromCache = await _cacheService
                        .GetOrFetchAsync<Place>(placeCacheName,
                            async () => await GetPlaceByCodesOnline(filter, false, place),
                            CacheMode.InMemory);
                // The fetch yields null when no returned place matches the region, group and
                // location codes, which also ends in the empty list.
                if (placeFromCache?.Collections != null)
                {
                    return placeFromCache?.Collections;
                }
            }
            return new List<PlaceCollectDateTime>();
        }

        /// <summary>
        /// Asks the API for the map region to show for a center point and view size, optionally
        /// narrowed by city and postcode.
        /// </summary>
        public async Task<MapSpan> GetMapSquare(
            Position center,
            double mapHeight,
            double mapWidth,
            string city = null,
            string zipCode = null,
            bool GiveBlood = true,
            bool GivePlasma = true,
            bool GivePlatelets = true
        )
        {
            var actionUri = new Uri(_baseUri, _getMapSquareActionName);
            // The upgrade information is read before the query is built because it may supply
            // padding values.
            MustUpgradeInfos infos = await _mustUpgradeService.GetMustUpgrade(false);
            // Invariant culture keeps a dot as the decimal separator, so 48.85 is sent as "48.85"
            // and not "48,85" on a French-culture device.
            var parameters = new Dictionary<string, string>
            {
                { "CenterLatitude", center.Latitude.ToString(CultureInfo.InvariantCulture) },
                { "CenterLongitude", center.Longitude.ToString(CultureInfo.InvariantCulture) },
                { "MapWidth", mapWidth.ToString(CultureInfo.InvariantCulture) },
                { "MapHeight", mapHeight.ToString(CultureInfo.InvariantCulture) },
            };
            if (!string.IsNullOrEmpty(city))
            {
                parameters.Add("City", city);
            }

            if (!string.IsNullOrEmpty(zipCode))
            {
                parameters.Add("PostCode", zipCode);
            }

            // Padding parameters are added only when the upgrade information holds a non-empty
            // value.
            if(!string.IsNullOrEmpty(infos?.CartoV3Padding))
            {
                parameters.Add("Padding", infos?.CartoV3Padding);
            }

            if (!string.IsNullOrEmpty(infos?.CartoV3PaddingOneRes))
            {
                parameters.Add("PaddingOneRes", infos?.CartoV3PaddingOneRes);
            }

            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            CartoMapSpanV3 result = await Get<CartoMapSpanV3>(actionBuilder.Uri.ToString(),
                IsSecure: false);
            // The API's span model is converted to a Xamarin.Forms.Maps MapSpan for the caller.
            return result.ToMapSpan();
        }

        public async Task<Place> GetPlaceById(Filter filter, int placeId)
        {
            // The place id is sent as the file number with the weekly schedule requested, and the
            // first returned place with the same Id is picked, or null.
            CartoPlacesResultV3 result = await GetPlaceByIdOnline(filter, true, placeId);
            return result.ConcatenatedPlaces.FirstOrDefault(p => p.Id == placeId);
        }

        public async Task<IEnumerable<DaySchedule>> GetWeeklyScheduleByPlaceId(Filter filter, Place place)
        {
            // The "_schedule" suffix keeps this entry apart from the one stored by
            // GetCollectsByPlaceId for the same place and dates.
            string cacheKey = string.Format(_placeByIdCacheName, place.Id, filter.StartDate.Date, filter.EndDate.Date) + "_schedule";
            // A key distinct from the one GetCollectsByPlaceId uses is taken, so the place cached
            // here always carries the weekly schedule.
            Place result = await _cacheService.GetOrFetchAsync<Place>(cacheKey, async () => await GetPlaceByCodesOnline(filter, true, place), CacheMode.InMemory);
            // A missing place or schedule yields an empty list rather than null.
            if (result?.WeeklySchedule == null)
            {
                return new List<DaySchedule>();
            }
            return result?.WeeklySchedule;
        }

        public async Task<Place> SearchByGroupLocationCode(string regionCode, string groupCode, string lpCode)
        {
            var actionUri = new Uri(_baseUri, _searchByGroupLocationCode);
            var parameters = new Dictionary<string, string>
            {
                { "SamplingLocationCode", lpCode },
                { "GroupCode", groupCode }
            };
            // The region code is optional and left out of the query when empty.
            if (!string.IsNullOrEmpty(regionCode))
            {
                parameters.Add("RegionCode", regionCode);
            }
            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            CartoPlacesResultV3 result = await Get<CartoPlacesResultV3>(actionBuilder.Uri.ToString(),
                IsSecure: false);
            // The response is filtered on both group and location code, so a place sharing only
            // one of them is not returned.
            return result.ConcatenatedPlaces.FirstOrDefault(p => p.GroupCode == groupCode && p.LpCode == lpCode);
        }

        public async Task<IEnumerable<PlacesGroup>> SearchInSquare(Filter filter, SearchArea searchLocation, Point userPosition, bool hidePrivateCollects = true, bool hideNonPubliableCollects = true, int limit = 0)
        {
            // Requests full places rather than locations only, then merges the places into groups
            // by group code.
            IEnumerable<Place> result = await CollectSearchInSquare(filter, searchLocation, userPosition, false, hidePrivateCollects, hideNonPubliableCollects, limit);
            return result.MergeByGroupCode();
        }

        public async Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(string textToSearch, Point userPosition)
        {
            var actionUri = new Uri(_baseUri, _searchByinputActionName);

            var parameters = new Dictionary<string, string>
            {
                { "searchString", textToSearch }
            };

            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            IEnumerable<CartoInputSearchResultV3> result =
               await Get<IEnumerable<CartoInputSearchResultV3>>(actionBuilder.Uri.ToString(),
                   IsSecure: false);

            // Select is lazy, so each enumeration of the returned sequence builds new
            // GeoCodingSuggestion objects.
            return result.Select(r => new GeoCodingSuggestion(r));
        }

        public async Task<Place> GetByFavortePlaceAsync(FavoritePlace place)
        {
            IEnumerable<PlacesGroup> placesGroups;
            // With all codes, a name and non-zero coordinates the place is built locally and no
            // request is made; a coordinate of exactly zero counts as missing.
            if (!string.IsNullOrEmpty(place.RegionCode) &&
                !string.IsNullOrEmpty(place.GroupCode) &&
                !string.IsNullOrEmpty(place.LpCode) &&
                !string.IsNullOrEmpty(place.Name) &&
                place.Latitude != 0 &&
                place.Longitude != 0)
            {
                var newPlace = new Place(place);
                return newPlace;
            }
            else if (place.Latitude != 0 && place.Longitude != 0)
            {
                // Searches a square 0.00001 degrees each way around the stored point, so latitude
                // 45.0 gives a north-east corner at 45.00001 and a south-west corner at 44.99999,
                // with private and non-publishable collects shown and one result at most.
                placesGroups = await SearchInSquare(
                    Filter.Default,
                    new SearchArea(new Point(place.Latitude + 0.00001, place.Longitude + 0.00001),
                        new Point(place.Latitude - 0.00001, place.Longitude - 0.00001)),
                    new Point(0, 0),
                    hidePrivateCollects: false,
                    hideNonPubliableCollects: false,
                    limit: 1);
                // Takes the first place of the first group, or null when the square returned
                // nothing.
                return placesGroups.FirstOrDefault()?.PlacesList?.FirstOrDefault();
            }
            else if (!string.IsNullOrEmpty(place.GroupCode) && !string.IsNullOrEmpty(place.LpCode))
            {
                // The fallback needs only group and location codes; the region code is passed even
                // when empty and is then omitted from the query.
                var placeWanted =
                    await SearchByGroupLocationCode(place.RegionCode, place.GroupCode, place.LpCode);
                return placeWanted;
            }
            // No coordinates and no codes leave nothing to search with.
            return null;
        }

        /// <summary>
        /// Shared worker behind SearchInSquare, sending the area, user position, date range and
        /// visibility flags to the search-in-square action.
        /// </summary>
        private async Task<IEnumerable<Place>> CollectSearchInSquare(Filter filter,
            SearchArea searchArea,
            Point userPosition,
            bool locationsOnly = false,
            bool hidePrivateCollects = true,
            bool hideNonPubliableCollects = true,
            int limit = 0)
        {
            var actionUri = new Uri(_baseUri, _collectSearchInSquareActionName);
            var minDate = filter.StartDate.ToString(_dateFormat);
            var maxDate = filter.EndDate.ToString(_dateFormat);

            // HideNonPubliableCollects is always present, and a limit of 0 is sent as "0".
            var parameters = new Dictionary<string, string>
            {
                { "NorthEastLatitude", searchArea.NorthEast.LatitudeInvariant },
                { "NorthEastLongitude", searchArea.NorthEast.LongitudeInvariant },
                { "SouthWestLatitude", searchArea.SouthWest.LatitudeInvariant },
                { "SouthWestLongitude", searchArea.SouthWest.LongitudeInvariant },
                { "Limit", limit.ToString() },
                { "UserLatitude", userPosition.LatitudeInvariant },
                { "UserLongitude", userPosition.LongitudeInvariant },
                { "MinDate", minDate },
                { "MaxDate", maxDate },
                { "HideNonPubliableCollects", hideNonPubliableCollects.ToString() }
            };
            // Donation types are sent only when at least one is turned off, and then only the
            // enabled ones appear; with blood and plasma on and platelets off the query gets
            // GiveBlood=True and GivePlasma=True but no GivePlatelets.
            if (!filter.GiveBlood || !filter.GivePlasma || !filter.GivePlatelet)
            {
                if (filter.GiveBlood)
                {
                    parameters.Add("GiveBlood", filter.GiveBlood.ToString());
                }
                if (filter.GivePlasma)
                {
                    parameters.Add("GivePlasma", filter.GivePlasma.ToString());
                }
                if (filter.GivePlatelet)
                {
                    parameters.Add("GivePlatelets", filter.GivePlatelet.ToString());
                }
            }
            if (!hideNonPubliableCollects)
            {
                // The indexer is used because the key was already added above; Add would throw on
                // the duplicate key.
                parameters["HideNonPubliableCollects"] = hideNonPubliableCollects.ToString();
            }
            // HidePrivateCollects is added only when false, so "False" is the only value it ever
            // carries.
            if (!hidePrivateCollects)
            {
                parameters.Add("HidePrivateCollects", hidePrivateCollects.ToString());
            }
            // LocationsOnly is likewise sent only when true.
            if (locationsOnly)
            {
                parameters.Add("LocationsOnly", locationsOnly.ToString());
            }
            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            CartoPlacesResultV3 result = await Get<CartoPlacesResultV3>(actionBuilder.Uri.ToString(),
                IsSecure: false);
            IEnumerable<Place> places = result.ConcatenatedPlaces;
            // Each place with a collection that takes appointments gets a Collect built from the
            // first such collection and the place itself.
            foreach (Place place in places)
            {
                if (place.Collections != null && place.Collections.Any(c => c.HasAppointment))
                {
                    place.RdvCollectQUASAREL = new Collect(place.Collections.FirstOrDefault(c => c.HasAppointment), place);
                }
            }
            return places;
        }
        /// <summary>
        /// Fetches a place by id and picks the returned entry whose region, group and location
        /// codes all equal the given place's.
        /// </summary>
        private async Task<Place> GetPlaceByCodesOnline(Filter filter, bool loadWeeklySchedule, Place place)
        {
            // A place without an id is looked up with id 0.
            CartoPlacesResultV3 result = await GetPlaceByIdOnline(filter, loadWeeklySchedule, place.Id.GetValueOrDefault());
            return result.ConcatenatedPlaces.FirstOrDefault(p => p.RegionCode == place.RegionCode && p.GroupCode == place.GroupCode && p.LpCode == place.LpCode);
        }
        private async Task<CartoPlacesResultV3> GetPlaceByIdOnline(Filter filter, bool loadWeeklySchedule, int placeId)
        {
            var actionUri = new Uri(_baseUri, _collectSearchSearchByFileNumberActionName);

            var minDate = filter.StartDate.ToString(_dateFormat);
            var maxDate = filter.EndDate.ToString(_dateFormat);

            // The user position is fixed at 0,0, LocationsOnly follows loadWeeklySchedule, and
            // private and non-publishable collects are always included.
            var parameters = new Dictionary<string, string>
            {
                { "MinDate", minDate },
                { "MaxDate", maxDate },
                { "UserLatitude", "0" },
                { "UserLongitude", "0" },
                { "FileNumber", placeId.ToString() },
                { "ShowWeeklySchedule", loadWeeklySchedule.ToString() },
                { "LocationsOnly", loadWeeklySchedule.ToString()},
                { "HidePrivateCollects", false.ToString()},
                { "HideNonPubliableCollects", false.ToString()}
            };
            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            CartoPlacesResultV3 result = await Get<CartoPlacesResultV3>(actionBuilder.Uri.ToString(), false);
            return result;
        }
    }
}
