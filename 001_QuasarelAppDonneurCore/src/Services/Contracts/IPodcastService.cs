/*
 * Gets a Show by slug name, then that show's podcasts, or one podcast by show and podcast ids.
 */
using Quasarel.AppDonneur.Core.Models.Podcasts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IPodcastService
    {
        Task<Show> GetShow(string slugName);
        Task<IEnumerable<Podcast>> GetAllPodcasts(string showId);
        Task<Podcast> GetPocastById(string showId,string podcastId);
    }
}
