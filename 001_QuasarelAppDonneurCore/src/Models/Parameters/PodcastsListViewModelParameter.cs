/*
 * Passes a single string id to the podcasts list page.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class PodcastsListViewModelParameter
    {
        public string Id { get; set; }
    }
}
