/*
 * Pairs an image address with its alternative text.
 */
namespace Quasarel.AppDonneur.Core.Entities
{
    public class ImageActu
    {
        public string AlternativeText { get; set; }
        public string Uri { get; set; }
    }
}
