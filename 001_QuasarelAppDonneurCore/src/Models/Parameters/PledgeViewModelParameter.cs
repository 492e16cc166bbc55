/*
 * Passes the chosen place and collection time to the pledge page.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class PledgeViewModelParameter
    {
        public Place Place { get; set; }
        public PlaceCollectDateTime Collect { get; set; }
    }
}
