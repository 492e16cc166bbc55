/*
 * Queries a remote collection-site API under a configured base address and turns its answers into
 * places, place groups, weekly schedules and autocomplete suggestions. Each search builds a
 * query-string dictionary through one of the ConvertSearchToDictonary overloads and sends it with
 * GetPointsCoreAsync or GetPointCoreAsync, which log any exception and return an empty list or
 * null instead of throwing. Area and text searches then pass through MergeSearch, which asks the
 * appointment service for sessions sharing the found group codes, copies session state onto the
 * matching places and groups them by group code. Lookups by place id are cached in memory, keyed
 * by id and filter dates. Appointment-only searches are forwarded directly to the appointment
 * service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Autofac;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using static Quasarel.AppDonneur.Core.Models.Donation;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Newtonsoft.Json;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Location = Quasarel.AppDonneur.Core.Entities.Location;
using SearchLocation = Quasarel.AppDonneur.Core.Entities.SearchLocation;
using SearchArea = Quasarel.AppDonneur.Core.Entities.SearchArea;
using Point = Quasarel.AppDonneur.Core.Entities.Point;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Every online request goes through the inherited Get or GetRawString; the authentication
    /// service is only handed to the base constructor.
    /// </summary>
    public class CartographieV2Service : WebClientServiceBase, IPlaceService
    {
        /// <summary>
        /// Action paths are relative and are resolved against _baseUri with new Uri(base,
        /// relative), so the base must end with a slash. A base ending in /api/ gives .../api/Ping,
        /// while one ending in /api without the slash gives .../Ping.
        /// </summary>
        private const string _pingActionName = "Ping";
        private const string _searchInSquareActionName = "SamplingLocation/SearchInSquare";
        private const string _searchNearPointActionName = "SamplingLocation/SearchNearPoint";
        private const string _searchByCityNameActionName = "SamplingLocation/SearchByCityName";
        private const string _searchByZipCodeActionName = "SamplingLocation/SearchByPostCode";
        /// <summary>
        /// Used by SearchByGroupLocationCode, which builds its own query string instead of using
        /// the shared helpers.
        /// </summary>
        private const string _searchByGroupLocationCode = "SamplingLocation/SearchByGroupLocationCode";

        /// <summary>
        /// SamplingCollection endpoints back the collect searches, autocomplete and the lookup by
        /// id; each answer is deserialized as Place objects.
        /// </summary>
        private const string _collectSearchInSquareActionName = "SamplingCollection/SearchInSquare";
        private const string _collectSearchNearPointActionName = "SamplingCollection/SearchNearPoint";
        private const string _collectSearchByCityNameActionName = "SamplingCollection/SearchByCityName";
        private const string _collectSearchByZipCodeActionName = "SamplingCollection/SearchByPostCode";
        /// <summary>
        /// The lookup by id sends the place id under the FileNumber parameter to this endpoint.
        /// </summary>
        private const string _collectSearchSearchByFileNumberActionName =
            "SamplingCollection/SearchByFileNumber";

        /// <summary>
        /// Format for the by-id cache keys: {0} is the place id, and {1} and {2} are the filter
        /// start and end dates as yyyyMMdd. Place 42 gives cartoV2PlaceById_42_ followed by two
        /// eight-digit stamps. Only the day is kept, so filters on the same days but at different
        /// times share an entry.
        /// </summary>
        private const string _placeByIdCacheName = "cartoV2PlaceById_{0}_{1:yyyyMMdd}_{2:yyyyMMdd}";

        /// <summary>
        /// T and Z are copied as literal characters, so a date is not converted to UTC before
        /// sending. A local 14:30 is written as ...T14:30:00Z.
        /// </summary>
        private const string _dateFormat = "yyyy-MM-ddTHH:mm:ssZ";

        private readonly Uri _baseUri;
        private readonly IDataValidatorService _dataValidatorService;
        private readonly IMonRDVService _monRDVService;
        private readonly ICacheService _cacheService;
        private readonly IIgnLook4Service _ignLook4Service;
        private readonly ILog _log;

        public CartographieV2Service(IAuthentificationService authentificationService,
                                     ICacheService cacheService,
                                     ILogProvider logProvider,
                                     IIgnLook4Service ignLook4Service) : base(authentificationService)
        {
            // new Uri throws here if the configured value is not an absolute URI, so the service
            // cannot be built without a valid address.
            _baseUri = new Uri(Config.AppConfig.ApiCartoV2Url);
            // These two services come from the global container and are not injected, so
            // App.Container must already be built with both registered before this constructor
            // runs. Otherwise Resolve throws.
            _dataValidatorService = App.Container.Resolve<IDataValidatorService>();
            _monRDVService = App.Container.Resolve<IMonRDVService>();
            _cacheService = cacheService;
            _log = logProvider.GetLogFor<CartographieV2Service>();
            _ignLook4Service = ignLook4Service;
        }

        /// <summary>
        /// Always searches collections rather than bare locations (locationsOnly false), then
        /// enriches and groups the places through MergeSearch.
        /// </summary>
        public async Task<IEnumerable<PlacesGroup>> SearchInSquare(
            Filter filter,
            SearchArea searchLocation,
            Point userPosition,
            bool hidePrivateCollects = true,
            bool hideNonPubliableCollects = true,
            int limit = 0)
        {
            return await MergeSearch(( ) =>
                CollectSearchInSquare(filter, searchLocation, userPosition, false, hidePrivateCollects, hideNonPubliableCollects, limit), filter);
        }

        /// <summary>
        /// Text shorter than two characters, or null, returns an empty list without any request.
        /// Otherwise IsZipCode picks the postcode or the city-name endpoint. Both searches send
        /// true for the two hide flags and not the caller's values.
        /// </summary>
        public async Task<IEnumerable<PlacesGroup>> SearchByText(string text,
                                                                 Filter filter,
                                                                 Point userPosition,
                                                                 bool hidePrivateCollects = true,
                                                                 bool hideNonPubliableCollects = true,
                                                                 int limit = 0)
        {
            if (string.IsNullOrEmpty(text) == false &&
                text.Length >= 2)
            {
                if (_dataValidatorService.IsZipCode(text))
                {
                    return await MergeSearch(( ) =>
                        CollectSearchByZipcode(filter, text, userPosition, false, true, true, limit), filter);
                }

                return await MergeSearch(( ) =>
                    CollectSearchByCityName(filter, text, userPosition, false, true, true, limit), filter);
            }

            return new List<PlacesGroup>();
        }

        /// <summary>
        /// Suggestions use the overload without a filter, so no dates or donation types are sent.
        /// The limit is fixed at 8 and locationsOnly is true.
        /// </summary>
        public async Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(
            string textToSearch,
            Point userPosition)
        {
            if (string.IsNullOrEmpty(textToSearch) == false &&
                textToSearch.Length >= 2)
            {
                // The text is sent as PostCode when it validates as a zipcode, and as CityName
                // otherwise.
                IEnumerable<Place> result;
                if (_dataValidatorService.IsZipCode(textToSearch))
                {
                    var parameters = ConvertSearchToDictonary(textToSearch, false, userPosition, true, true, true, 8);
                    result = await GetPointsCoreAsync<Place>(_collectSearchByZipCodeActionName, parameters);
                }
                else
                {
                    var parameters = ConvertSearchToDictonary(textToSearch, true, userPosition, true, true, true, 8);
                    result = await GetPointsCoreAsync<Place>(_collectSearchByCityNameActionName, parameters);
                }

                // Select is deferred: Any below and every later enumeration build new
                // GeoCodingSuggestion objects from the same places.
                var suggestions = result.Select(p => new GeoCodingSuggestion(p));

                // The IGN lookup runs only when the collection API returned nothing. Because
                // GetPointsCoreAsync turns errors into an empty list, a failed request also leads
                // to the IGN fallback.
                if (suggestions.Any() == false)
                {
                    suggestions = suggestions.Concat(await _ignLook4Service.SuggestAutoComplete(textToSearch));
                }

                return suggestions;
            }

            return new List<GeoCodingSuggestion>();
        }

        /// <summary>
        /// Loads the place without its weekly schedule and returns only its collections. The result
        /// is null when the online lookup failed and produced a null place.
        /// </summary>
        public async Task<IEnumerable<PlaceCollectDateTime>> GetCollectsByPlaceId(Filter filter, Place place)
        {
            // The key uses the same format as the weekly schedule lookup plus a suffix, so this
            // lookup, which loads no weekly schedule, keeps its own entry.
            string cacheKey = string.Format(_placeByIdCacheName,
                                            place.Id.GetValueOrDefault(), filter?.StartDate.Date, filter.EndDate.Date) + "_collects";
            // The online lookup is handed to the cache service as the fetch for this key in
            // InMemory mode.
            var cachedPlace = await _cacheService.GetOrFetchAsync(cacheKey, async ( ) =>
                                                                      await GetPlaceByIdOnline(filter, false, place.Id.GetValueOrDefault()),
                                                                  CacheMode.InMemory);
            // The null-conditional yields null rather than an empty list when no place came back.
            return cachedPlace?.Collections;
        }

        /// <summary>
        /// Bypasses the cache and always asks the server, with the weekly schedule included.
        /// </summary>
        public Task<Place> GetPlaceById(Filter filter, int placeId)
        {
            return GetPlaceByIdOnline(filter, true, placeId);
        }

        /// <summary>
        /// Uses the key without the _collects suffix, so its entry holds a place loaded with the
        /// weekly schedule and is kept apart from the one filled by GetCollectsByPlaceId. Both
        /// filter and place must be non-null here.
        /// </summary>
        public async Task<IEnumerable<DaySchedule>> GetWeeklyScheduleByPlaceId(Filter filter, Place place)
        {
            string cacheKey = string.Format(_placeByIdCacheName,
                                            place.Id.GetValueOrDefault(), filter.StartDate.Date, filter.EndDate.Date);
            var result = await _cacheService.GetOrFetchAsync(cacheKey,
                                                       async ( ) => await GetPlaceByIdOnline(filter, true, place.Id.GetValueOrDefault()), CacheMode.InMemory);
            // Null when no place came back, not an empty schedule.
            return result?.WeeklySchedule;
        }

        /// <summary>
        /// Unlike the collect searches, this call is not wrapped in a try block, so any exception
        /// from Get reaches the caller.
        /// </summary>
        public Task<Place> SearchByGroupLocationCode(string regionCode, string groupCode, string lpCode)
        {
            var uri = new Uri(_baseUri, _searchByGroupLocationCode);

            var builder = new UriBuilder(uri);
            // Starting from the parsed, empty query lets the two codes be added with URL encoding
            // applied by ToString on the returned collection.
            var query = HttpUtility.ParseQueryString(builder.Query);
            query["SamplingLocationCode"] = lpCode;
            query["GroupCode"] = groupCode;
            builder.Query = query.ToString();
            var url = builder.ToString();
            return Get<Place>(url);
        }

        public async Task<IEnumerable<Collect>> RdvSearchInSquare(
            SearchArea searchLocation,
            Filter filter)
        {
            // The service takes north-west and south-east corners, so they are rebuilt from the
            // north-east and south-west ones. NE (48.9, 2.5) and SW (48.8, 2.2) give NW (48.9,
            // 2.2) and SE (48.8, 2.5).
            var northWest = new Point(searchLocation.NorthEast.Latitude, searchLocation.SouthWest.Longitude);
            var southEast = new Point(searchLocation.SouthWest.Latitude, searchLocation.NorthEast.Longitude);

            // One entry for each donation type ticked in the filter; with none ticked, an empty
            // list is passed.
            var type = new List<EDonationType>(3);
            if (filter.GiveBlood)
            {
                type.Add(EDonationType.Sang);
            }
            if (filter.GivePlasma)
            {
                type.Add(EDonationType.Plasma);
            }
            if (filter.GivePlatelet)
            {
                type.Add(EDonationType.Plaquettes);
            }

            // Exceptions from the appointment service are not caught here.
            var collects = await _monRDVService.GetCollects(northWest,
                                                            southEast,
                                                            filter.StartDate,
                                                            filter.EndDate,
                                                            type);
            return collects;
        }

        /// <summary>
        /// Forwards straight to the appointment service, with no length or format check on the
        /// code.
        /// </summary>
        public async Task<IEnumerable<Collect>> RdvSearchByZipCode(string zipCode)
        {
            var collects = await _monRDVService.SearchByZipcode(zipCode);
            return collects;
        }

        /// <summary>
        /// Forwards straight to the appointment service; exceptions reach the caller.
        /// </summary>
        public async Task<IEnumerable<Collect>> RdvSearchByCityName(string cityName)
        {
            var collects = await _monRDVService.SearchByCityName(cityName);
            return collects;
        }

        /// <summary>
        /// Public building block behind SearchInSquare. A failed request gives an empty list, which
        /// callers cannot tell apart from an area with no results.
        /// </summary>
        public async Task<IEnumerable<Place>> CollectSearchInSquare(
            Filter filter,
            SearchArea searchArea,
            Point userPosition,
            bool locationsOnly = false,
            bool hidePrivateCollects = true,
            bool hideNonPubliableCollects = true,
            int limit = 0)
        {
            var result = await GetPointsCoreAsync<Place>(
                             _collectSearchInSquareActionName,
                             ConvertSearchToDictonary(filter,
                                                      searchArea,
                                                      userPosition,
                                                      locationsOnly,
                                                      hidePrivateCollects,
                                                      hideNonPubliableCollects,
                                                      limit));

            return result;
        }

        /// <summary>
        /// Sends the search centre and its AreaDelta (as the Diameter parameters) instead of two
        /// corners.
        /// </summary>
        public async Task<IEnumerable<Place>> CollectSearchNearPoint(
            Filter filter,
            SearchLocation searchLocation,
            Point userPosition,
            bool locationsOnly = false,
            bool hidePrivateCollects = true,
            bool hideNonPubliableCollects = true,
            int limit = 0)
        {
            var result = await GetPointsCoreAsync<Place>(
                             _collectSearchNearPointActionName,
                             ConvertSearchToDictonary(filter,
                                                      searchLocation,
                                                      userPosition,
                                                      locationsOnly,
                                                      hidePrivateCollects,
                                                      hideNonPubliableCollects,
                                                      limit));

            return result;
        }

        /// <summary>
        /// isCityName true makes the dictionary carry the text under CityName.
        /// </summary>
        public async Task<IEnumerable<Place>> CollectSearchByCityName(
            Filter filter,
            string text,
            Point userPosition,
            bool locationsOnly = false,
            bool hidePrivateCollects = true,
            bool hideNonPubliableCollects = true,
            int limit = 0)
        {
            var parameters = ConvertSearchToDictonary(filter,
                                                      text,
                                                      true,
                                                      userPosition,
                                                      locationsOnly,
                                                      hidePrivateCollects,
                                                      hideNonPubliableCollects,
                                                      limit);

            var result = await GetPointsCoreAsync<Place>(_collectSearchByCityNameActionName, parameters);

            return result;
        }

        /// <summary>
        /// isCityName false makes the dictionary carry the text under PostCode.
        /// </summary>
        public async Task<IEnumerable<Place>> CollectSearchByZipcode(
            Filter filter,
            string text,
            Point userPosition,
            bool locationsOnly = false,
            bool hidePrivateCollects = true,
            bool hideNonPubliableCollects = true,
            int limit = 0)
        {
            var parameters = ConvertSearchToDictonary(filter,
                                                      text,
                                                      false,
                                                      userPosition,
                                                      locationsOnly,
                                                      hidePrivateCollects,
                                                      hideNonPubliableCollects,
                                                      limit);

            var result = await GetPointsCoreAsync<Place>(_collectSearchByZipCodeActionName, parameters);

            return result;
        }

        /// <summary>
        /// Returns true when the request completes without an exception, whatever the body says,
        /// and false on any exception, including a bad address or an HTTP failure raised by
        /// GetRawString.
        /// </summary>
        public async Task<bool> Ping()
        {
            try
            {
                var actionUri = new Uri(_baseUri, _pingActionName);
                string result = await this.GetRawString(actionUri.ToString());

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A newly constructed Point stands for the user position, because lookups by id carry no
        /// user location. A failed request yields null.
        /// </summary>
        private async Task<Place> GetPlaceByIdOnline(Filter filter, bool loadWeeklySchedule, int placeId)
        {
            var userPosition = new Point();
            var result = await GetPointCoreAsync<Place>(_collectSearchSearchByFileNumberActionName,
                                                        ConvertSearchToDictonary(filter, loadWeeklySchedule, userPosition, placeId));
            return result;
        }

        /// <summary>
        /// Resolves the action against the base address and adds the parameters as the query string
        /// through the SetQuery extension. Any exception is logged without a message and becomes an
        /// empty sequence, so list searches never throw to their callers.
        /// </summary>
        private async Task<IEnumerable<T>> GetPointsCoreAsync<T>(string actionName,
                                                           IDictionary<string,
                                                               string> parameters)
            where T : class
        {
            var actionUri = new Uri(_baseUri, actionName);
            var builder = new UriBuilder(actionUri).SetQuery(parameters);

            try
            {
                return await Get<IEnumerable<T>>(builder.Uri.ToString());
            }
            catch (Exception e)
            {
                _log.Log(LogLevel.Error, null, e);
                return Enumerable.Empty<T>();
            }
        }

        /// <summary>
        /// Single-object counterpart of GetPointsCoreAsync: the same URL building and logging, but
        /// it returns null on failure.
        /// </summary>
        private async Task<T> GetPointCoreAsync<T>(string actionName,
                                             IDictionary<string,
                                                 string> parameters)
            where T : class
        {
            var actionUri = new Uri(_baseUri, actionName);
            var builder = new UriBuilder(actionUri).SetQuery(parameters);

            try
            {
                return await Get<T>(builder.Uri.ToString());
            }
            catch (Exception e)
            {
                _log.Log(LogLevel.Error, null, e);
                return null;
            }
        }

        /// <summary>
        /// Overload used by SuggestAutoComplete. It carries the text, limit, user position and
        /// flags, but no dates or donation types. bool.ToString writes True or False, and a limit
        /// of 8 is sent as "8".
        /// </summary>
        private static IDictionary<string, string> ConvertSearchToDictonary(
            string text,
            bool isCityName,
            Point userPosition,
            bool locationsOnly,
            bool hidePrivateCollects,
            bool hideNonPubliableCollects,
            int limit)
        {
            // isCityName picks the key name, so exactly one of CityName or PostCode is present.
            return new Dictionary<string, string>
            {
                {
                    isCityName ? "CityName" : "PostCode", text
                },
                {
                    "Limit", limit.ToString()
                },
                {
                    "UserLatitude", userPosition.LatitudeInvariant
                },
                {
                    "UserLongitude", userPosition.LongitudeInvariant
                },
                {
                    "LocationsOnly", locationsOnly.ToString()
                },
                {
                    "HidePrivateCollects", hidePrivateCollects.ToString()
                },
                {
                    "HideNonPubliableCollects", hideNonPubliableCollects.ToString()
                }
            };
        }

        /// <summary>
        /// Area overload: the two corners, user position, date range, donation types and visibility
        /// flags. A filter with only GiveBlood ticked sends GiveBlood=True, GivePlasma=False and
        /// GivePlatelets=False.
        /// </summary>
        private static IDictionary<string, string> ConvertSearchToDictonary(Filter filter,
                                                                            SearchArea searchArea,
                                                                            Point userPosition,
                                                                            bool locationsOnly,
                                                                            bool hidePrivateCollects,
                                                                            bool hideNonPubliableCollects,
                                                                            int limit)
        {
            // filter must be non-null; both dates use _dateFormat, so neither is converted to UTC.
            string startDateString = filter.StartDate.ToString(_dateFormat);
            string endDateString = filter.EndDate.ToString(_dateFormat);

            return new Dictionary<string, string>
            {
                {
                    "NorthEastLatitude", searchArea.NorthEast.LatitudeInvariant
                },
                {
                    "NorthEastLongitude", searchArea.NorthEast.LongitudeInvariant
                },
                {
                    "SouthWestLatitude", searchArea.SouthWest.LatitudeInvariant
                },
                {
                    "SouthWestLongitude", searchArea.SouthWest.LongitudeInvariant
                },
                {
                    "Limit", limit.ToString()
                },
                {
                    "UserLatitude", userPosition.LatitudeInvariant
                },
                {
                    "UserLongitude", userPosition.LongitudeInvariant
                },
                {
                    "MinDate", startDateString
                },
                {
                    "MaxDate", endDateString
                },
                {
                    "GiveBlood", filter.GiveBlood.ToString()
                },
                {
                    "GivePlasma", filter.GivePlasma.ToString()
                },
                {
                    "GivePlatelets", filter.GivePlatelet.ToString()
                },
                {
                    "LocationsOnly", locationsOnly.ToString()
                },
                {
                    "HidePrivateCollects", hidePrivateCollects.ToString()
                },
                {
                    "HideNonPubliableCollects", hideNonPubliableCollects.ToString()
                }
            };
        }

        /// <summary>
        /// Near-point overload: the centre comes from Location and the extents from AreaDelta, sent
        /// under the Diameter names. The remaining keys match the area overload.
        /// </summary>
        private static IDictionary<string,
            string> ConvertSearchToDictonary(Filter filter,
                                             SearchLocation searchLocation,
                                             Point userPosition,
                                             bool locationsOnly,
                                             bool hidePrivateCollects,
                                             bool hideNonPubliableCollects,
                                             int limit)
        {
            // Same date handling as the area overload: no conversion, and a literal Z suffix.
            string startDateString = filter.StartDate.ToString(_dateFormat);
            string endDateString = filter.EndDate.ToString(_dateFormat);

            return new Dictionary<string, string>
            {
                {
                    "CenterLatitude", searchLocation.Location.LatitudeInvariant
                },
                {
                    "CenterLongitude", searchLocation.Location.LongitudeInvariant
                },
                {
                    "DiameterLatitude", searchLocation.AreaDelta.LatitudeInvariant
                },
                {
                    "DiameterLongitude", searchLocation.AreaDelta.LongitudeInvariant
                },
                {
                    "Limit", limit.ToString()
                },
                {
                    "UserLatitude", userPosition.LatitudeInvariant
                },
                {
                    "UserLongitude", userPosition.LongitudeInvariant
                },
                {
                    "MinDate", startDateString
                },
                {
                    "MaxDate", endDateString
                },
                {
                    "GiveBlood", filter.GiveBlood.ToString()
                },
                {
                    "GivePlasma", filter.GivePlasma.ToString()
                },
                {
                    "GivePlatelets", filter.GivePlatelet.ToString()
                },
                {
                    "LocationsOnly", locationsOnly.ToString()
                },
                {
                    "HidePrivateCollects", hidePrivateCollects.ToString()
                },
                {
                    "HideNonPubliableCollects", hideNonPubliableCollects.ToString()
                }
            };
        }

        /// <summary>
        /// Text overload for collect searches. It matches the one used by autocomplete but adds
        /// MinDate, MaxDate and the three donation-type flags from the filter.
        /// </summary>
        private static IDictionary<string, string> ConvertSearchToDictonary(
            Filter filter,
            string text,
            bool isCityName,
            Point userPosition,
            bool locationsOnly,
            bool hidePrivateCollects,
            bool hideNonPubliableCollects,
            int limit)
        {
            string startDateString = filter.StartDate.ToString(_dateFormat);
            string endDateString = filter.EndDate.ToString(_dateFormat);

            return new Dictionary<string, string>
            {
                {
                    isCityName ? "CityName" : "PostCode", text
                },
                {
                    "Limit", limit.ToString()
                },
                {
                    "UserLatitude", userPosition.LatitudeInvariant
                },
                {
                    "UserLongitude", userPosition.LongitudeInvariant
                },
                {
                    "MinDate", startDateString
                },
                {
                    "MaxDate", endDateString
                },
                {
                    "GiveBlood", filter.GiveBlood.ToString()
                },
                {
                    "GivePlasma", filter.GivePlasma.ToString()
                },
                {
                    "GivePlatelets", filter.GivePlatelet.ToString()
                },
                {
                    "LocationsOnly", locationsOnly.ToString()
                },
                {
                    "HidePrivateCollects", hidePrivateCollects.ToString()
                },
                {
                    "HideNonPubliableCollects", hideNonPubliableCollects.ToString()
                }
            };
        }

        /// <summary>
        /// By-id overload: no limit key is sent.
        /// </summary>
        private static IDictionary<string, string> ConvertSearchToDictonary(Filter filter,
                                                                            bool loadWeeklySchedule,
                                                                            Point userPosition,
                                                                            int placeId)
        {
            string startDateString = filter.StartDate.ToString(_dateFormat);
            string endDateString = filter.EndDate.ToString(_dateFormat);

            // LocationsOnly mirrors loadWeeklySchedule, so the schedule lookup sends True and the
            // collections lookup sends False. Both hide flags are always sent as False.
            return new Dictionary<string, string>
            {
                {
                    "MinDate", startDateString
                },
                {
                    "MaxDate", endDateString
                },
                {
                    "UserLatitude", userPosition.LatitudeInvariant
                },
                {
                    "UserLongitude", userPosition.LongitudeInvariant
                },
                {
                    "FileNumber", placeId.ToString()
                },
                {
                    "ShowWeeklySchedule", loadWeeklySchedule.ToString()
                },
                {
                    "LocationsOnly", loadWeeklySchedule.ToString()
                },
                {
                    "HidePrivateCollects", false.ToString()
                },
                {
                    "HideNonPubliableCollects", false.ToString()
                }
            };
        }

        /// <summary>
        /// Runs the collect search first. Then it fetches appointment sessions for the distinct
        /// group codes found, between the filter dates, and copies session state onto each place
        /// whose group, LP and region codes all match. Last, it groups the places by group code.
        /// When several sessions match one place, each matching session overwrites the three flags,
        /// so the last one in rdvList decides them. RdvCollectQUASAREL keeps the last matching
        /// session that also passed the visibility test.
        /// </summary>
        private async Task<IEnumerable<PlacesGroup>> MergeSearch(Func<Task<IEnumerable<Place>>> collectSearch, Filter filter)
        {
            var collectList = await collectSearch();
            IEnumerable<Collect> rdvList = new List<Collect>();
            // With no places, no appointment request is made and rdvList stays empty, so the loops
            // below do nothing.
            if (collectList != null && collectList.Any())
            {
                try
                {
                    // GroupBy followed by Key gives each group code once, in first-seen order,
                    // including a null code if one is present.
                    var groupCodes = collectList.GroupBy(c => c.GroupCode).Select(c => c.Key);
                    rdvList = await _monRDVService.GetCollectsByGroupCodes(groupCodes,
                                                                            filter.StartDate,
                                                                            filter.EndDate,
                                                                            false);
                }
                catch (Exception ex)
                {
                    // If the appointment lookup fails, the places are still grouped and returned,
                    // only without session data or flags.
                    _log.Log(LogLevel.Error, null, ex);
                    return collectList.MergeByGroupCode();
                }
            }

            foreach (var rdv in rdvList)
            {
                foreach (var place in collectList)
                {
                    // Read again for each pair, so all date tests compare against the current
                    // local time.
                    var now = DateTime.Now;
                    // Sessions without a group code never match. All three codes must be equal for
                    // a session to touch a place.
                    if (string.IsNullOrEmpty(rdv.GroupCode) || rdv.GroupCode != place.GroupCode
                        || rdv.LpCode != place.LpCode || rdv.RegionCode != place.RegionCode)
                    {
                        continue;
                    }
                    // A session whose codes match is linked only when it is not hidden, it is
                    // published or unset, its online date has passed, and its
                    // offline date is not before today. An offline date earlier today still counts
                    // because the check compares against midnight.
                    if (!rdv.IsHidden && (!rdv.IsPublishedOnline.HasValue || rdv.IsPublishedOnline.Value)
                        && rdv.OnlineDate.ToLocalTime() <= now
                        && rdv.OfflineDate.ToLocalTime() >= now.Date)
                    {
                        place.RdvCollectQUASAREL = rdv;
                    }

                    // This flag is written only from sessions whose codes match the site.
                    if (rdv.IsHidden)
                    {
                        place.IsPrivatePlaceVisible = true;
                    }
                    else
                    {
                        place.IsPrivatePlaceVisible = false;
                    }

                    // Marks planning as unreachable when a visible session has no publication flag
                    // and goes online in the future. For example, IsPublishedOnline null with an
                    // online date tomorrow sets it.
                    if (!rdv.IsHidden
                        && !rdv.IsPublishedOnline.HasValue && rdv.OnlineDate.ToLocalTime() > now)
                    {
                        place.IsPlanningUnAccessible = true;
                    }
                    else
                    {
                        place.IsPlanningUnAccessible = false;
                    }

                    // Compared against the current time, not midnight. An offline date of 08:00
                    // today, checked at 10:00, passes the link test above (08:00 >= 00:00) and
                    // still raises DatesMauvaises here (08:00 < 10:00).
                    if (!rdv.IsHidden
                        && rdv.OfflineDate.ToLocalTime() < now)
                    {
                        place.DatesMauvaises = true;
                        // The label appends the offline date as dd/MM/yyyy with the invariant
                        // culture, taken from the stored value without the ToLocalTime used in the
                        // comparisons.
                        place.DatesMauvaisesLibelle = Resources.Labels.ErreurStartDateCollecteMessage + " " + rdv.OfflineDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        place.DatesMauvaises = false;
                        // Reset to an empty label so a later matching session clears any message
                        // set by an earlier one.
                        place.DatesMauvaisesLibelle = "";
                    }
                }
            }

            // Grouping happens after all flags are set, so each grouped place carries its final
            // session state.
            var collectListGrouped = collectList.MergeByGroupCode();

            return collectListGrouped;
        }

        /// <summary>
        /// Variant that takes the session search as a delegate. It links every session whose three
        /// codes match, with no visibility or date test, and sets only RdvCollectQUASAREL. A
        /// failing session search falls back to grouping the places unchanged.
        /// </summary>
        [Obsolete("Fonction pour débugger, utiliser l'autre fonction MergeSearch()")]
        private async Task<IEnumerable<PlacesGroup>> MergeSearch(
            Func<Task<IEnumerable<Collect>>> rdvSearch,
            Func<Task<IEnumerable<Place>>> collectSearch,
            Filter filter)
        {
            // Exceptions from the collect search are not caught, unlike those from the session
            // search below.
            var collectList = await collectSearch();
            IEnumerable<Collect> rdvList = new List<Collect>();
            try
            {
                rdvList = await rdvSearch();
            }
            catch (Exception ex)
            {
                _log.Log(LogLevel.Error, null, ex);
                return collectList.MergeByGroupCode();
            }

            foreach (var rdv in rdvList)
            {
                foreach (var place in collectList)
                {
                    if (!string.IsNullOrEmpty(rdv.GroupCode) && rdv.GroupCode == place.GroupCode
                        && rdv.LpCode == place.LpCode && rdv.RegionCode == place.RegionCode)
                    {
                        place.RdvCollectQUASAREL = rdv;
                    }
                }
            }

            var collectListGrouped = collectList.MergeByGroupCode();

            return collectListGrouped;
        }
        
        /// <summary>
        /// Builds a span with a 5 km radius around the given centre and returns it as an already
        /// completed task, with no network call.
        /// </summary>
        public Task<Xamarin.Forms.Maps.MapSpan> GetMapSquare(
            Xamarin.Forms.Maps.Position center,
            double mapHeight,
            double mapWidth,
            string city = null,
            string zipCode = null,
            bool GiveBlood = true,
            bool GivePlasma = true,
            bool GivePlatelets = true
        )
        {
            var result = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(center, Xamarin.Forms.Maps.Distance.FromKilometers(5));

            return Task.FromResult(result);
        }

        /// <summary>
        /// Looks up a favourite by its group and LP codes; null is passed as the region code.
        /// </summary>
        public async Task<Place> GetByFavortePlaceAsync(FavoritePlace place) => await SearchByGroupLocationCode(null, place.GroupCode, place.LpCode);
    }
}
