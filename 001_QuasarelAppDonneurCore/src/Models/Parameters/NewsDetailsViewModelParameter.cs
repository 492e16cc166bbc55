/*
 * Passes an optional news item index to the details page.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class NewsDetailsViewModelParameter
    {
        public int? NewsIndex { get; set; }
    }
}
