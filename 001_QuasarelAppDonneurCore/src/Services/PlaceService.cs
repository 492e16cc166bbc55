/*
 * Chooses between two map and collection-site back ends and forwards every call to the chosen one.
 * GetCurrentAsync asks the must-upgrade service which map version applies, builds the matching
 * implementation and caches it in _current. Every public method awaits that selection first, then
 * delegates with its arguments unchanged. The choice is made on the first call and kept for the
 * life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Autofac;
using Newtonsoft.Json;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Exceptions;
using Xamarin.Forms.Maps;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Quasarel.AppDonneur.Core.Entities.WebDonneur;

namespace Quasarel.AppDonneur.Core.Services
{
    public class PlaceService : IPlaceService
    {
        private readonly IAuthentificationService _authentificationService;
        private readonly ICacheService _cacheService;
        private readonly ILogProvider _logProvider;
        private readonly IIgnLook4Service _ignLook4Service;
        private readonly IMustUpgradeService _mustUpgradeService;
        /// <summary>
        /// Holds the selected implementation, and is null until the first call to GetCurrentAsync.
        /// </summary>
        private IPlaceService _current;
        public PlaceService(IAuthentificationService authentificationService, ICacheService cacheService, IIgnLook4Service ignLook4Service, ILogProvider logProvider, IMustUpgradeService mustUpgradeService)
        {
            _authentificationService = authentificationService;
            _cacheService = cacheService;
            _logProvider = logProvider;
            _ignLook4Service = ignLook4Service;
            _mustUpgradeService = mustUpgradeService;
        }

        public async Task<IPlaceService> GetCurrentAsync()
        {
            if (_current == null)
            {
                // The version is read through a service resolved from App.Container rather than
                // the injected _mustUpgradeService. The V3 implementation receives the injected
                // one.
                var infos = await App.Container.Resolve<IMustUpgradeService>().GetMustUpgrade(false);
                // Only the exact string "3" selects the V3 service. Any other value, including
                // null, falls back to V2, which takes the log provider and IGN look-up service
                // instead of the must-upgrade service.
                if (infos.CartoVersion == "3")
                {
                    _current = new CartographieV3MonRdvService(_authentificationService, _cacheService, _mustUpgradeService);
                }
                else
                {
                    _current = new CartographieV2Service(_authentificationService, _cacheService, _logProvider, _ignLook4Service);
                }
            }
            return _current;
        }

        public async Task<IEnumerable<PlaceCollectDateTime>> GetCollectsByPlaceId(Filter filter, Place place)
        {
            // Each delegating method awaits twice: first for the implementation, then for its own
            // result.
            return await (await GetCurrentAsync()).GetCollectsByPlaceId(filter, place);

        }

        public async Task<MapSpan> GetMapSquare(Position center, double mapHeight, double mapWidth, string city = null, string zipCode = null)
        {
            // This overload passes true for GiveBlood, GivePlasma and GivePlatelets.
            return await (await GetCurrentAsync()).GetMapSquare(center, mapHeight, mapWidth, city, zipCode, true, true, true);
        }

        public async Task<MapSpan> GetMapSquare(Position center, double mapHeight, double mapWidth, string city = null, string zipCode = null, bool GiveBlood = true, bool GivePlasma = true, bool GivePlatelets = true)
        {
            return await (await GetCurrentAsync()).GetMapSquare(center, mapHeight, mapWidth, city, zipCode, GiveBlood, GivePlasma, GivePlatelets);
        }

        public async Task<Place> GetPlaceById(Filter filter, int placeId)
        {

            return await (await GetCurrentAsync()).GetPlaceById(filter, placeId);
        }


        public async Task<IEnumerable<DaySchedule>> GetWeeklyScheduleByPlaceId(Filter filter, Place place)
        {
            return await (await GetCurrentAsync()).GetWeeklyScheduleByPlaceId(filter, place);

        }

        public async Task<Place> SearchByGroupLocationCode(string regionCode, string groupCode, string lpCode)
        {
            return await (await GetCurrentAsync()).SearchByGroupLocationCode(regionCode, groupCode, lpCode);
        }

        public async Task<IEnumerable<PlacesGroup>> SearchInSquare(Filter filter, SearchArea searchLocation, Point userPosition, bool hidePrivateCollects = true, bool hideNonPubliableCollects = true, int limit = 0)
        {
            // limit and the two hide flags are passed through as given. Their defaults (0, true,
            // true) are applied at this layer when the caller omits them.
            return await (await GetCurrentAsync()).SearchInSquare(filter, searchLocation, userPosition, hidePrivateCollects, hideNonPubliableCollects, limit);
        }

        public async Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(string textToSearch, Point userPosition)
        {
            return await (await GetCurrentAsync()).SuggestAutoComplete(textToSearch, userPosition);

        }

        /// <summary>
        /// Resolves a saved favourite to a Place through whichever back end was selected.
        /// </summary>
        public async Task<Place> GetByFavortePlaceAsync(FavoritePlace place)
        {
            return await (await GetCurrentAsync()).GetByFavortePlaceAsync(place);
        }

    }
}
