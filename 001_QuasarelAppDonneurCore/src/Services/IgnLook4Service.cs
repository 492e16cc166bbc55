/*
 * Looks up places through a geocoding search endpoint. GeocodeAdress turns free-text address input
 * into one map Position, and SuggestAutoComplete turns partial text into suggestions. Both methods
 * resolve the same action path against the configured base URI, attach their own query parameters
 * through SetQuery, and call the inherited Get with the resulting URL string.
 */
namespace Quasarel.AppDonneur.Core.Services
{
    using Quasarel.AppDonneur.Core.Configuration;
    using Quasarel.AppDonneur.Core.Extensions;
    using Quasarel.AppDonneur.Core.Models;
    using Quasarel.AppDonneur.Core.Models.Ign;
    using Quasarel.AppDonneur.Core.Services.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Xamarin.Forms.Maps;

    public class IgnLook4Service : Core.WebClientServiceBase, IIgnLook4Service
    {
        #region Const

        /// <summary>
        /// Relative path that the Uri(Uri, string) constructor resolves against _baseUri; if the
        /// configured base URL has no trailing slash, its last path segment is replaced by this
        /// path rather than kept.
        /// </summary>
        private const string _geocodeAddressActionName = "look4/user/search";

        #endregion

        #region Private readonly

        private readonly Uri _baseUri = new Uri(Configuration.Config.AppConfig.ApiIgnLook4Url);

        #endregion

        #region Constructeur


        public IgnLook4Service(IAuthentificationService authentificationService): base(authentificationService)
        {
        }

        #endregion

        /// <summary>
        /// Hands the request back unmodified, so this override adds no User-Agent header.
        /// </summary>
        protected override HttpRequestMessage SetUserAgent(HttpRequestMessage httpRequest)
        {
            return httpRequest;
        }

        #region Public API

        public async Task<Position?> GeocodeAdress(string adress)
        {
            Uri actionUri = new Uri(_baseUri, _geocodeAddressActionName);

            // Unlike SuggestAutoComplete, this query sends no types filter and uses only the fuzzy
            // method.
            var parameters = new Dictionary<string, string>
            {
                { "indices", "locating" },
                { "method", "fuzzy" },
                { "nb", "8" },
                { "match[fulltext]", adress }
            };

            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            FeatureCollection result = await this.Get<FeatureCollection>(actionBuilder.Uri.ToString(), false);

            // Takes the first feature flagged IsAddress; the null-conditional chain yields null
            // when the response, its feature list, a matching feature or its geometry is missing.
            return result?.Features?.FirstOrDefault(f => f.IsAddress)?.Geometry?.Position;
        }

        public async Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(string textToSearch)
        {
            Uri actionUri = new Uri(_baseUri, _geocodeAddressActionName);

            var parameters = new Dictionary<string, string>
            {
                { "indices", "locating" },
                { "types", "address,toponyme" },
                { "method", "prefix,fuzzy" },
                { "nb", "8" },
                { "match[fulltext]", textToSearch }
            };

            UriBuilder actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            FeatureCollection result = await this.Get<FeatureCollection>(actionBuilder.Uri.ToString(), false);
            if (result?.Features != null)
            {
                // Drops features flagged IsPr. The query is deferred, so a new GeoCodingSuggestion
                // is built each time the caller enumerates the result.
                return result.Features.Where(f => !f.IsPr).Select(f => new GeoCodingSuggestion(f));
            }
            // Callers get null rather than an empty sequence when the response or its feature list
            // is missing.
            return null;
        }
        
        #endregion
    }
}
