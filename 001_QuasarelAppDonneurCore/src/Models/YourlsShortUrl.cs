/*
 * Holds a title and shortened URL pair, with no behaviour.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class YourlsShortUrl
    {
        public string Title { get; set; }
        public string ShortUrl { get; set; }
    }
}
