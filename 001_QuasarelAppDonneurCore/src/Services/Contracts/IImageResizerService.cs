/*
 * Builds a CacheImage from image bytes, either resized to height and width or unchanged.
 */
using Quasarel.AppDonneur.Core.Models;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IImageResizerService
    {
        CacheImage ResizeImage(byte[] imageData, float height, float width, bool keepAspectRatio);

        CacheImage GetOriginalImage(byte[] imageData);

    }
}
