/*
 * Fetches podcast shows and episodes from the podcast API configured in AppConfig, reusing the
 * authenticated GET helper from WebClientServiceBase. Each call builds an address relative to the
 * base URI fixed in the constructor and deserializes the JSON reply with Newtonsoft.Json.
 */
namespace Quasarel.AppDonneur.Core.Services
{
    using static Quasarel.AppDonneur.Core.Configuration.Config;
    using Quasarel.AppDonneur.Core.Models.Podcasts;
    using Quasarel.AppDonneur.Core.Services.Contracts;
    using Quasarel.AppDonneur.Core.Services.Core;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class PodcastService : WebClientServiceBase, IPodcastService
    {
        private Uri _baseUri;

        public PodcastService(IAuthentificationService authentificationService) : base(authentificationService)
        {
            _baseUri = new Uri(AppConfig.ApiPodcastServerUrl);
        }

        public async Task<Show> GetShow(string slugName)
        {
            // The relative path is resolved against _baseUri by standard Uri rules, so a base URL
            // without a trailing slash loses its last segment.
            var actionURI = new Uri(_baseUri, $"shows/slug/{slugName}");
            var result = await Get<Newtonsoft.Json.Linq.JObject>(actionURI.ToString());
            // The show sits under the reply's "data" property; a reply without it yields null here
            // and the ToObject call throws.
            return result["data"].ToObject<Show>();
        }

        public async Task<IEnumerable<Podcast>> GetAllPodcasts(string showId)
        {
            var actionURI = new Uri(_baseUri, $"shows/{showId}/podcasts");
            var result = await Get<Newtonsoft.Json.Linq.JObject>(actionURI.ToString());
            return result["data"].ToObject<IEnumerable<Podcast>>();
        }

        public async Task<Podcast> GetPocastById(string showId, string podcastId)
        {
            var actionURI = new Uri(_baseUri, $"shows/{showId}/podcasts/{podcastId}");
            // Unlike the two methods above, the whole reply is deserialized as the Podcast, with
            // no "data" unwrapping.
            return await Get<Podcast>(actionURI.ToString());
        }

    }
}
