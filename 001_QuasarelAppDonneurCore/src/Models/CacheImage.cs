/*
 * Holds image bytes with an optional size. GetStream wraps the bytes in a new MemoryStream on each
 * call, or returns null when there are no bytes.
 */
using System.IO;

namespace Quasarel.AppDonneur.Core.Models
{
    public class CacheImage
    {
        public byte[] ImageBytes { get; set; }
        public float? Height { get; set; }
        public float? Width { get; set; }

        public Stream GetStream()
        {
            if(ImageBytes != null)
            {
                return new MemoryStream(ImageBytes);
            }
            return null;
        }
    }
}
