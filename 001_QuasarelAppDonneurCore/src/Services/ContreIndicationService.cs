/*
 * Serves country, region and contraindication lists from the platform API through the cache
 * service. Each public method asks GetOrFetchAsync for a cache key and passes a private Online
 * method that performs the request on a miss. Countries and the full country-to-regions map are
 * each stored under one fixed key, while contraindication lists get one key per country or region
 * code. The region method loads the whole map and then picks the requested country from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;

namespace Quasarel.AppDonneur.Core.Services
{
    #region ContreIndicationService

    public class ContreIndicationService : WebClientServiceBase, IContreIndicationService
    {
        private const string _getContraindicationActionName = "content-load/sejour_etranger";
        private const string _getContactActionName = "content-load/contact_page";
        /// <summary>
        /// Action names are resolved against the base URI with standard Uri rules, so they replace
        /// the last path segment of the base unless it ends with a slash.
        /// </summary>
        private const string _getCountryListActionName = "liste-pays";
        private const string _getRegionListActionName = "liste-regions-par-pays";
        private const string _getContreIndicationListActionName = "liste-contre-indication";

        private const string _countryRegionsListCacheKey = "contreIndicationListePaysRegions";
        private const string _countryListCacheKey = "contreIndicationCountryList";
        /// <summary>
        /// Format pattern for per-code keys; the code "FR" gives "contreIndicationsList_FR".
        /// </summary>
        private const string _contreIndicationsListCacheKey = "contreIndicationsList_{0}";

        #region Fields
        private readonly Uri _baseUri;

        /// <summary>
        /// Cache service.
        /// </summary>
        private readonly ICacheService _cacheService;
        #endregion
        #region Constructors

        public ContreIndicationService(IAuthentificationService authentificationService,  ICacheService cacheService) : base(authentificationService)
        {
            _baseUri = new Uri(AppConfig.ApiEzPlateform);
            _cacheService = cacheService;
        }

        #endregion

        #region Methods

        public async Task<IEnumerable<ContreIndicationCountry>> GetCountryListAsync()
        {
            var resultDictionary = await _cacheService.GetOrFetchAsync(_countryListCacheKey, GetCountryListOnlineAsync);
            // Select is lazy, so a new ContreIndicationCountry is built from each key and value
            // pair every time the result is enumerated.
            var result = resultDictionary.Select(c => new ContreIndicationCountry(c.Key, c.Value));
            return result;
        }

        

        public async Task<IEnumerable<ContreIndicationRegion>> GetCountryRegionListAsync(string countryCode)
        {
            // The map for all countries is fetched and cached in one piece, so after the first
            // call any country code is served from the same cached entry.
            var resultTransport = await _cacheService.GetOrFetchAsync(_countryRegionsListCacheKey, GetCountryRegionListOnlineAsync);
            // An unknown code, or a country without a region dictionary, gives an empty list
            // rather than null.
            if(resultTransport != null && resultTransport.Any(c => c.Key == countryCode))
            {
                var countryTransnportSelected = resultTransport.FirstOrDefault(c => c.Key == countryCode).Value;

                if (countryTransnportSelected?.RegionsDictionary != null)
                {
                    var result = countryTransnportSelected.RegionsDictionary.Select(c => new ContreIndicationRegion(c.Key, c.Value));
                    return result;
                }
            }

            return new List<ContreIndicationRegion>();
        }

        public async Task<IEnumerable<ContreIndication>> GetContreIndicationListAsync(string countryOrRegionCode)
        {
            var cacheKey = string.Format(_contreIndicationsListCacheKey, countryOrRegionCode);
            // Each distinct code gets its own request and cache entry; a repeated code reuses the
            // cached list.
            var result = await _cacheService.GetOrFetchAsync(cacheKey, async () =>
            {
                return await GetContreIndicationListOnlineAsync(countryOrRegionCode);
            });
            return result;
        }

        #region concrete methods
        private async Task<Dictionary<string, string>> GetCountryListOnlineAsync()
        {
            Uri actionUri = new Uri(_baseUri, _getCountryListActionName);
            var resultDictionary = await Get<Dictionary<string, string>>(actionUri.ToString(), false);
            return resultDictionary;
        }

        private async Task<Dictionary<string, ContreIndicationCountryTransport>> GetCountryRegionListOnlineAsync()
        {
            Uri actionUri = new Uri(_baseUri, _getRegionListActionName);
            var resultTransport = await Get<Dictionary<string, ContreIndicationCountryTransport>>(actionUri.ToString(), false);
            return resultTransport;
        }

        private async Task<IEnumerable<ContreIndication>> GetContreIndicationListOnlineAsync(string countryOrRegionCode)
        {
            // The code is appended as a path segment, for example "liste-contre-indication/FR".
            Uri actionUri = new Uri(_baseUri, _getContreIndicationListActionName + "/" + countryOrRegionCode);
            var result = await Get<Dictionary<string, ContreIndication>>(actionUri.ToString(), false);
            // Only the dictionary values are kept; a null response yields null instead of an empty
            // sequence.
            return result?.Values;
        }
        #endregion
        #endregion
    }
    #endregion
}
