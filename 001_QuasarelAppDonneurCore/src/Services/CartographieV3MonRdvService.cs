/*
 * Looks up blood-collection places through a cartography web API and adds appointment data to
 * them. Each public method builds a query-string dictionary, sends it through the inherited Get
 * and maps the typed response to places, place groups, schedules, suggestions or a map span.
 * MergeSearch adds to search results by fetching appointment collects for their group codes from
 * the appointment service and copying the matching collect and status flags onto each place.
 * Lookups of a single place's sessions or weekly schedule go through an in-memory cache keyed by
 * place id and filter date range. The service reads the API base address and padding settings from
 * configuration and the must-upgrade service before building requests.
 */
using Autofac;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Entities.Carto;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Implements the place service on top of the web client base, which supplies Get and receives
    /// the authentication service.
    /// </summary>
    class CartographieV3MonRdvService : WebClientServiceBase, IPlaceService
    {
        /// <summary>
        /// Root of every action URI; each action name below is resolved against it with new
        /// Uri(baseUri, relative).
        /// </summary>
        private readonly Uri _baseUri;
        private readonly ICacheService _cacheService;
        private readonly IMonRDVService _monRDVService;
        private readonly ILog _log;
        private readonly IMustUpgradeService _mustUpgradeService;

        const string _searchByGroupLocationCode = "SamplingLocation/SearchByGroupLocationCode";
        private const string _collectSearchInSquareActionName = "SamplingCollection/SearchInSquare";
        private const string _searchByinputActionName = "city/searchbyinput";
        private const string _collectSearchSearchByFileNumberActionName = "SamplingCollection/SearchByFileNumber";
        private const string _getMapSquareActionName = "samplingCollection/getmapsquare";

        /// <summary>
        /// Cache key pattern: place id, then the filter start and end dates as yyyyMMdd, so one
        /// place with two different date ranges gets two entries.
        /// </summary>
        private const string _placeByIdCacheName = "cartoV3PlaceById_{0}_{1:yyyyMMdd}_{2:yyyyMMdd}";
        /// <summary>
        /// Pattern used to turn the filter's StartDate and EndDate into the MinDate and MaxDate
        /// query values.
        /// </summary>
        private const string _dateFormat = "yyyy-MM-ddTHH:mm:ssZ";

        public CartographieV3MonRdvService(IAuthentificationService authentificationService, ICacheService cacheService, IMustUpgradeService mustUpgradeService)
            : base(authentificationService)
        {
            _baseUri = new Uri(AppConfig.ApiCartoV3Url);

            _cacheService = cacheService;
            // The appointment service and logger come from the static application container, not
            // from constructor parameters, so the container must be built before this service is
            // created.
            _monRDVService = App.Container.Resolve<IMonRDVService>();
            _log = App.Container.Resolve<ILog>();
            _mustUpgradeService = mustUpgradeService;
        }

        /// <summary>
        /// Returns the sessions of a place in three steps: the place's own Collections if already
        /// loaded, otherwise the cached or freshly fetched copy when the place has an id, and
        /// otherwise an empty list, so callers never get null from this method.
        /// </summary>
        public async Task<IEnumerable<PlaceCollectDateTime>> GetCollectsByPlaceId(Filter filter, Place place)
        {
           
                // Local loader passed to the cache; it runs only on a cache miss and fetches the
                // place without its weekly schedule.
                async Task<Place> loader()
                {
                    return await GetPlaceByCodesOnline(filter, false, place);
                }

           
            string cacheKey = null;
            if (place.Collections != null)
            {
                return place.Collections;
            }
            if( place.Id != null)
            {
               // GetWeeklyScheduleByPlaceId uses its own key, so this entry always holds a Place
               // loaded without the weekly schedule.
               cacheKey = string.Format(_placeByIdCacheName, place.Id, filter?.StartDate.Date, filter.EndDate.Date);
               // On a miss the cache calls loader and keeps its result in memory under cacheKey; a
               // null place or one without Collections falls through to the empty list below.
               Place result = await _cacheService.GetOrFetchAsync(cacheKey, loader, CacheMode.InMemory);
                if (result?.Collections != null)
                {
                    return result?.Collections;
                }
                else
                {
                    cacheKey = null;
                    result = null;
                }
                
            }
            
            return new List<PlaceCollectDateTime>();
        }

        /// <summary>
        /// Asks the API for the map area to display around a center point for a view of the given
        /// size and donation types, and converts the answer to a Xamarin MapSpan.
        /// </summary>
        public async Task<MapSpan> GetMapSquare(Position center, double mapHeight, double mapWidth, string city = null, string zipCode = null, bool GiveBlood = true, bool GivePlasma = true, bool GivePlatelets = true)
        {
            Uri actionUri = new Uri(_baseUri, _getMapSquareActionName);
            // The must-upgrade information supplies the optional padding values added to the query
            // further down.
            MustUpgradeInfos infos = await _mustUpgradeService.GetMustUpgrade(false);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            { 
                { "CenterLatitude", center.Latitude.ToString(CultureInfo.InvariantCulture) },
                { "CenterLongitude", center.Longitude.ToString(CultureInfo.InvariantCulture) },            
                { "MapWidth", mapWidth.ToString(CultureInfo.InvariantCulture) },        
                { "MapHeight", mapHeight.ToString(CultureInfo.InvariantCulture) },
                { "GiveBlood", GiveBlood.ToString() },
                { "GivePlasma", GivePlasma.ToString() },
                { "GivePlatelets", GivePlatelets.ToString() },
            };

            // City and postcode are sent only when non-empty; otherwise the API works from the
            // center point alone.
            if (!string.IsNullOrEmpty(city))
            {
                parameters.Add("City", city);
            }

            if (!string.IsNullOrEmpty(zipCode))
            {
                parameters.Add("PostCode", zipCode);
            }
            // Padding and PaddingOneRes are taken from the must-upgrade information and are left
            // out when that information is null or the value is empty.
            if (!string.IsNullOrEmpty(infos?.CartoV3Padding))
            {
                parameters.Add("Padding", infos?.CartoV3Padding);
            }
            if (!string.IsNullOrEmpty(infos?.CartoV3PaddingOneRes))
            {
                parameters.Add("PaddingOneRes", infos?.CartoV3PaddingOneRes);
            }
            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            // The typed map-square response is turned into a MapSpan by its ToMapSpan extension.
            CartoMapSpanV3 result = await Get<CartoMapSpanV3>(actionBuilder.Uri.ToString(), false);

            return result.ToMapSpan();
        }

		/// <summary>
		/// Essaie de récupérer la collecte par id
		/// </summary>
		/// <param name="filter">Filtre pour conserver l'historique des collectes précédement sélectionnées dans la recherche"</param>
		/// <param name="placeId">l'id de la collecte</param>
		/// <exception cref="MustUpdateAppException">Système en maintenance.</exception>
		/// <exception cref="NotFoundApiClientException">L'API API_CARTO_PATH n'existe pas.</exception>
		/// <exception cref="BadRequestApiClientException">Paramètres invalides</exception>
		/// <exception cref="ServerErrorApiClientException">SQLException</exception>
		/// <returns>Une collecte.</returns>
		public async Task<Place> GetPlaceById(Filter filter, int placeId)
        {
            // Loads by file number with the weekly schedule flag set, which also sets
            // LocationsOnly, and bypasses the cache; FirstOrDefault yields null when no returned
            // place has this id.
            CartoPlacesResultV3 result = await GetPlaceByIdOnline(filter, true, placeId);
            return result.ConcatenatedPlaces.FirstOrDefault(p => p.Id == placeId);
        }

		/// <summary>
		/// Essaie de récupérer l'horaire de la collecte
		/// </summary>
		/// <param name="filter">Filtre pour conserver l'historique des collectes précédement sélectionnées dans la recherche"</param>
		/// <param name="place">la collecte</param>
		/// <returns>L'horaire d'une collecte.</returns>
		public async Task<IEnumerable<DaySchedule>> GetWeeklyScheduleByPlaceId(Filter filter, Place place)
        {
            // Same key format as GetCollectsByPlaceId with a suffix, so the Place loaded with the
            // weekly schedule is cached apart from the one loaded with sessions.
            string cacheKey = string.Format(_placeByIdCacheName, place.Id, filter.StartDate.Date, filter.EndDate.Date) + "_schedule";

            // Loader used on a cache miss; unlike the one in GetCollectsByPlaceId it asks the API
            // for the weekly schedule.
            Task<Place> loader()
            {
                return GetPlaceByCodesOnline(filter, true, place);
            }

            Place result = await _cacheService.GetOrFetchAsync(cacheKey, loader, CacheMode.InMemory);

            // A missing place or a place without a schedule both give an empty list rather than
            // null.
            if (result?.WeeklySchedule == null)
            {
                return new List<DaySchedule>();
            }

            return result?.WeeklySchedule;
        }

		/// <summary>
		/// Essaie de récupérer la collecte par les différents identifiants
		/// </summary>
		/// <param name="regionCode">code de la région</param>
		/// <param name="groupCode">code du group</param>
		/// <param name="lpCode">code du lp</param>
		/// <exception cref="MustUpdateAppException">Système en maintenance.</exception>
		/// <exception cref="NotFoundApiClientException">L'API API_CARTO_PATH n'existe pas.</exception>
		/// <exception cref="BadRequestApiClientException">Paramètres invalides</exception>
		/// <exception cref="ServerErrorApiClientException">SQLException</exception>
		/// <returns>Une collecte.</returns>
		public async Task<Place> SearchByGroupLocationCode(string regionCode, string groupCode, string lpCode)
        {
            // Looks a place up by its group and location codes, adds appointment data to it, and
            // returns the first match or null.
            Uri actionUri = new Uri(_baseUri, _searchByGroupLocationCode);

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                  { "SamplingLocationCode", lpCode },
                  { "GroupCode", groupCode },
            };

            // RegionCode is optional in the query; when empty the API is queried without it.
            if (!string.IsNullOrEmpty(regionCode))
            {
                parameters.Add("RegionCode", regionCode);
            }

            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            CartoPlacesResultV3 result = await Get<CartoPlacesResultV3>(actionBuilder.Uri.ToString(), false);

            // Results are narrowed to the requested group and location codes only; the region code
            // is not compared here.
            IEnumerable<Place> places = result.ConcatenatedPlaces.Where(p => p.GroupCode == groupCode && p.LpCode == lpCode);

            // MergeSearch changes the Place objects in place, so its return value is not needed;
            // the default filter sets the appointment date range.
            await MergeSearch(places, Filter.Default);

            return places.FirstOrDefault();
        }

		/// <summary>
		/// Essaie de récupérer la collecte par un périmètre
		/// </summary>
		/// <param name="filter">Filtre pour conserver l'historique des collectes précédement sélectionnées dans la recherche</param>
		/// <param name="searchLocation">Périmètre de recherche</param>
		/// <param name="userPosition">position de lutilisateur</param>
		/// <param name="hidePrivateCollects">Créneau non ouverts</param>
		/// <param name="hideNonPubliableCollects">créneau non publiables</param>
		/// <param name="limit">limite du nombre de résultats</param>
		/// <exception cref="MustUpdateAppException">Système en maintenance.</exception>
		/// <exception cref="NotFoundApiClientException">L'API API_CARTO_PATH n'existe pas.</exception>
		/// <exception cref="BadRequestApiClientException">Paramètres invalides</exception>
		/// <exception cref="ServerErrorApiClientException">SQLException</exception>
		/// <returns>Les collectes regroupées par code de groupe.</returns>
		public async Task<IEnumerable<PlacesGroup>> SearchInSquare(Filter filter, SearchArea searchLocation, Point userPosition, bool hidePrivateCollects = true, bool hideNonPubliableCollects = true, int limit = 0)
        {
            // locationsOnly is false here, so the API returns full collect data; the places then
            // get appointment data before being grouped.
            IEnumerable<Place> result = await CollectSearchInSquare(filter, searchLocation, userPosition, false, hidePrivateCollects, hideNonPubliableCollects, limit);
            await MergeSearch(result, filter);
            // Groups the places by group code into PlacesGroup entries for the caller.
            return result.MergeByGroupCode();
        }
		/// <summary>
		/// Essaie de récupérer la liste des propositions pour l'autocomplétions
		/// </summary>
		/// <param name="textToSearch">Mots envoyé pour la recherche</param>
		/// <param name="userPosition">position de l'utilisateur</param>
		/// <exception cref="MustUpdateAppException">Système en maintenance.</exception>
		/// <exception cref="NotFoundApiClientException">L'API API_CARTO_PATH n'existe pas.</exception>
		/// <exception cref="BadRequestApiClientException">Paramètres invalides</exception>
		/// <exception cref="ServerErrorApiClientException">SQLException</exception>
		/// <returns>La liste des propositions.</returns>
		public async Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(string textToSearch, Point userPosition)
        {
            // Autocomplete query sends only the typed text; the userPosition argument is not used
            // in the request.
            Uri actionUri = new Uri(_baseUri, _searchByinputActionName);
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "searchString", textToSearch },
            };

            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            IEnumerable<CartoInputSearchResultV3> result = await Get<IEnumerable<CartoInputSearchResultV3>>(actionBuilder.Uri.ToString(), false);

            // Each raw API suggestion is wrapped in a GeoCodingSuggestion; the projection is lazy
            // and runs when the caller enumerates.
            return result.Select(r => new GeoCodingSuggestion(r));
        }

		/// <summary>
		/// Essaie de récupérer un Place par votre Favorite Place
		/// </summary>
		/// <param name="place">collecte favorite</param>
		/// <exception cref="MustUpdateAppException">Système en maintenance.</exception>
		/// <exception cref="NotFoundApiClientException">L'API API_CARTO_PATH n'existe pas.</exception>
		/// <exception cref="BadRequestApiClientException">Paramètres invalides</exception>
		/// <exception cref="ServerErrorApiClientException">SQLException</exception>
		public async Task<Place> GetByFavortePlaceAsync(FavoritePlace place) 
        {

            // Three strategies are tried in order. When the favorite has all codes, a name and
            // non-zero coordinates, a Place is built locally from it with no search request, and
            // only appointment data is fetched.
            if (!string.IsNullOrEmpty(place.RegionCode) && !string.IsNullOrEmpty(place.GroupCode) && !string.IsNullOrEmpty (place.LpCode) && !string.IsNullOrEmpty(place.Name) && place.Latitude != 0 && place.Longitude != 0)
            {
                // A one-item list is used because MergeSearch works on a sequence and changes its
                // items in place.
                var list = new List<Place>() { new Place(place) };
                await MergeSearch(list,Filter.Default);
                return list.FirstOrDefault();
            }
            //point
            if (place.Latitude != 0 && place.Longitude != 0)
            {
                // The box spans 0.00001 degrees each way, so latitude 48.85 gives a north-east
                // latitude of 48.85001 and a south-west latitude of 48.84999. Private and
                // non-publishable collects are included so a saved favorite is still found, and
                // limit 1 asks for a single result.
                var placeSearchInSquare = await this.SearchInSquare(Filter.Default, new SearchArea(new Point(place.Latitude + 0.00001 , place.Longitude+ 0.00001), new Point(place.Latitude - 0.00001, place.Longitude - 0.00001)), new Point(0,0), hideNonPubliableCollects: false, hidePrivateCollects: false,limit:1 );
                // Takes the first place of the first group; each null-conditional step returns
                // null when nothing was found.
                return placeSearchInSquare.FirstOrDefault()?.PlacesList?.FirstOrDefault();
                
            }
            // Without coordinates, the group and location codes are the last way to find the
            // place; the region code may be empty here.
            if (!string.IsNullOrEmpty(place.GroupCode) && !string.IsNullOrEmpty(place.LpCode))
            {
                var placeGroupCode = await this.SearchByGroupLocationCode(place.RegionCode,place.GroupCode,place.LpCode );
                return placeGroupCode;
            }
            // A favorite with neither usable coordinates nor both codes cannot be resolved.
            return null;
        }

        /// <summary>
        /// Builds and sends the square search request, then marks each returned place with its
        /// first session that has an appointment.
        /// </summary>
        private async Task<IEnumerable<Place>> CollectSearchInSquare(Filter filter, SearchArea searchArea, Point userPosition, bool locationsOnly = false, bool hidePrivateCollects = true, bool hideNonPubliableCollects = true, int limit = 0)
        {
            Uri actionUri = new Uri(_baseUri, _collectSearchInSquareActionName);
            string minDate = filter.StartDate.ToString(_dateFormat);
            string maxDate = filter.EndDate.ToString(_dateFormat);

            Dictionary<string, string> parameters = new Dictionary<string, string>                                   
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
                { "GiveBlood", filter.GiveBlood.ToString() },
                { "GivePlasma", filter.GivePlasma.ToString() },
                { "GivePlatelets", filter.GivePlatelet.ToString() },
                { "HideNonPubliableCollects" , hideNonPubliableCollects.ToString()},
            };

            // HideNonPubliableCollects is already in the dictionary, so this assignment overwrites
            // the key with the same value rather than adding a duplicate, which would throw.
            if (!hideNonPubliableCollects)
            {
                parameters["HideNonPubliableCollects"] = hideNonPubliableCollects.ToString();
            }
            // HidePrivateCollects is sent only when false; when true the parameter is left out of
            // the query.
            if (!hidePrivateCollects)
            {
                parameters.Add("HidePrivateCollects", hidePrivateCollects.ToString());
            }
            // LocationsOnly is sent only when requested; every caller in this class passes false.
            if (locationsOnly)
            {
                parameters.Add("LocationsOnly", locationsOnly.ToString());
            }
            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            var result = await Get<CartoPlacesResultV3>(actionBuilder.Uri.ToString(), false);
            var places = result.ConcatenatedPlaces;
            // A place whose sessions include one with an appointment gets a Collect built from the
            // first such session; MergeSearch may later replace it with an appointment-service
            // collect.
            foreach (Place place in places)
            {
                if (place.Collections != null && place.Collections.Any(c => c.HasAppointment))
                {
                    place.RdvCollectQUASAREL = new Collect(place.Collections.FirstOrDefault(c => c.HasAppointment), place);
                }
            }
            return places;
        }

        private async Task<Place> GetPlaceByCodesOnline(Filter filter, bool loadWeeklySchedule, Place place)
        {
            // A place without an id is looked up with file number 0.
            CartoPlacesResultV3 result = await GetPlaceByIdOnline(filter, loadWeeklySchedule, place.Id.GetValueOrDefault());

            // The file-number search can return several places, so the one whose region, group and
            // location codes all equal the requested place's is chosen, or null if none do.
            return result.ConcatenatedPlaces.FirstOrDefault(p => p.RegionCode == place.RegionCode
                && p.GroupCode == place.GroupCode && p.LpCode == place.LpCode);
        }

        /// <summary>
        /// Shared request for looking up a place by file number; the user position is fixed at 0,0
        /// and hidden or non-publishable collects are included.
        /// </summary>
        private async Task<CartoPlacesResultV3> GetPlaceByIdOnline(Filter filter, bool loadWeeklySchedule, int placeId)
        {
            Uri actionUri = new Uri(_baseUri, _collectSearchSearchByFileNumberActionName);
            string minDate = filter.StartDate.ToString(_dateFormat);
            string maxDate = filter.EndDate.ToString(_dateFormat);

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                                
                { "MinDate", minDate },
                { "MaxDate", maxDate },
                { "UserLatitude", "0" },
                { "UserLongitude", "0" },
                { "FileNumber", placeId.ToString() },
                { "ShowWeeklySchedule", loadWeeklySchedule.ToString() },
                { "LocationsOnly", loadWeeklySchedule.ToString() },
                  { "HidePrivateCollects" , false.ToString()},
                { "HideNonPubliableCollects" , false.ToString()},
            };

            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);
           
            CartoPlacesResultV3 result = await Get<CartoPlacesResultV3>(actionBuilder.Uri.ToString(), false);
            return result;

        }

        /// <summary>
        /// Fetches appointment collects for the distinct group codes of the given places and writes
        /// the matching collect and status flags onto those places, returning the same sequence it
        /// received.
        /// </summary>
        private async Task<IEnumerable<Place>> MergeSearch(IEnumerable<Place> collectList, Filter filter)
        {

            // Starts empty so that, for a null or empty input, the loops below do nothing and the
            // input is returned unchanged.
            IEnumerable<Collect> rdvList = new List<Collect>();
            if (collectList != null && collectList.Any())
            {
                try
                {
                    // Distinct group codes of the places, so each code is requested only once.
                    IEnumerable<string> groupCodes = collectList.GroupBy(c => c.GroupCode).Select(c => c.Key);

                    rdvList = await _monRDVService.GetCollectsByGroupCodes(groupCodes, filter.StartDate, filter.EndDate, false);
                }
                catch (Exception e)
                {
                    _log.Log(LogLevel.Error, null, e);
                    return collectList;
                }
            }
            // An rdv rewrites the three flag groups only on places with the same region, group and
            // location codes, so for each place the last matching entry in rdvList sets
            // IsPrivatePlaceVisible, IsPlanningUnAccessible and DatesMauvaises.
            foreach (Collect rdv in rdvList)
            {
                foreach (Place place in collectList)
                {
                    // The current time is read again for each pair, and the checks below compare
                    // against it.
                    DateTime now = DateTime.Now;
                    // A collect becomes the place's appointment collect only if it has a group
                    // code, all three codes match, it is not hidden, it is published or has no
                    // publication flag, its online date has passed and its offline date is not
                    // before today.
                    if (!string.IsNullOrEmpty(rdv.GroupCode) && rdv.GroupCode == place.GroupCode
                        && rdv.LpCode == place.LpCode && rdv.RegionCode == place.RegionCode
                        && !rdv.IsHidden && (!rdv.IsPublishedOnline.HasValue || rdv.IsPublishedOnline.Value)
                        && rdv.OnlineDate.ToLocalTime() <= now && rdv.OfflineDate.ToLocalTime() >= now.Date)
                    {
                        place.RdvCollectQUASAREL = rdv;
                    }
                    // Collects for other places change none of the three flags below.
                    if (rdv.GroupCode != place.GroupCode || rdv.LpCode != place.LpCode || rdv.RegionCode != place.RegionCode)
                    {
                        continue;
                    }
                    if (rdv.IsHidden)
                    {
                        place.IsPrivatePlaceVisible = true;
                    }
                    else
                    {
                        place.IsPrivatePlaceVisible = false;
                    }
                    // The planning counts as not yet reachable when a visible collect has no
                    // publication flag and its online date is still in the future.
                    if (!string.IsNullOrEmpty(rdv.GroupCode) && !rdv.IsHidden && !rdv.IsPublishedOnline.HasValue && rdv.OnlineDate.ToLocalTime() > now)
                    {
                        place.IsPlanningUnAccessible = true;
                    }
                    else
                    {
                        place.IsPlanningUnAccessible = false;
                    }
                    // Unlike the check above, which compares the offline date with today's date,
                    // this compares it with the current time. With an offline time of 08:00 today
                    // and a current time of 14:00, the collect is still taken as the appointment
                    // collect but DatesMauvaises is set.
                    if (!string.IsNullOrEmpty(rdv.GroupCode) && !rdv.IsHidden && rdv.OfflineDate.ToLocalTime() < now)
                    {
                        place.DatesMauvaises = true;
                        // The message shows the offline date as day/month/year, with the invariant
                        // culture so the separators are always slashes.
                        place.DatesMauvaisesLibelle = Labels.ErreurStartDateCollecteMessage + " " + rdv.OfflineDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        place.DatesMauvaises = false;
                        place.DatesMauvaisesLibelle = "";
                    }
                }
            }
            // The returned sequence is the input itself, so callers may ignore the return value
            // and keep using their own reference.
            return collectList;
        }
    }
}
