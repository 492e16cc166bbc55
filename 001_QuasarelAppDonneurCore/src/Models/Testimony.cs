/*
 * Testimony text with a preview capped at 200 characters. DisplayedText returns the full Text.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class Testimony
    {
        private const int TEXT_TRUNCATE_MAX_LENGTH = 200;

        public string Title { get; set; }
        public string Text { get; set; }
        public string TruncatedText
        {
            get
            {
                // Text shorter than 200 characters is returned as is. Otherwise the result is the
                // first 197 characters plus "...", for exactly 200. A 200-character text is also
                // shortened. Null Text throws.
                return Text.Length < TEXT_TRUNCATE_MAX_LENGTH ? Text : Text.Substring(0, TEXT_TRUNCATE_MAX_LENGTH - 3) + "...";
            }
        }
        public string DisplayedText
        {
            get
            {
                return Text;
            }
        }
        public string Html { get; set; }
    }
}
