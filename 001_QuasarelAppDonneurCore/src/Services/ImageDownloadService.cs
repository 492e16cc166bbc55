/*
 * Returns image bytes for a URL, reading them from the device cache when a matching entry exists
 * and otherwise downloading, optionally resizing, and caching them.
 * GetOrFetchResizedImageBytesFromURL checks the cache under a key built from the URL alone. On a
 * miss or a size mismatch it calls FetchResizedImageFromURL, which streams the download into
 * memory and hands the bytes to the resizer service. The new entry is then stored with the
 * caller's cache duration.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services
{
    public class ImageDownloadService : IImageDownloadService
    {
        private readonly ICacheService _cacheService;

        private readonly IImageResizerService _imageResizerService;

        public ImageDownloadService(ICacheService cacheService, IImageResizerService imageResizerService)
        {
            _cacheService = cacheService;
            _imageResizerService = imageResizerService;
        }

        public async Task<CacheImage> GetOrFetchResizedImageBytesFromURL(string originalFileURL,
            TimeSpan cacheDuration,
            float? height = null,
            float? width = null,
            bool? keepAspectRatio = null)
        {
            CacheImage cachedImage = await _cacheService.GetSafeAsync<CacheImage>(GenerateCacheKey(originalFileURL), CacheMode.Device, false);
            // In effect the cached entry is reused only when its Height and Width both equal the
            // requested values, including both being null. For example, an entry cached at 200×100
            // and requested at 200×null fails the width check and is fetched again. The key
            // ignores size, so requesting two sizes of one URL in turn overwrites the entry and
            // fetches each time.
            if (cachedImage == null
                || (cachedImage?.Height != height || cachedImage?.Width != width)
                || (cachedImage?.Height != null && cachedImage.Height < height.GetValueOrDefault()) || (cachedImage?.Width != null && cachedImage.Width < width.GetValueOrDefault()))
            {
                cachedImage = await FetchResizedImageFromURL(originalFileURL, height, width, keepAspectRatio);

                // Stores the fetched result under the same URL-only key.
                await _cacheService.AddOrUpdateAsync(GenerateCacheKey(originalFileURL), cachedImage, CacheMode.Device, cacheDuration);
            }

            return cachedImage;
        }

        /// <summary>
        /// One entry per URL, prefixed with the class name so these keys stay apart from other
        /// cache users' keys.
        /// </summary>
        private string GenerateCacheKey(string url) => $"{nameof(ImageDownloadService)}CacheObjectKey_{url}";

        private async Task<CacheImage> FetchResizedImageFromURL(string originalFileURL,
            float? height = null,
            float? width = null,
            bool? keepAspectRatio = null)
        {

            // CachingEnabled is off so the download always hits the network, leaving the device
            // cache above as the only caching layer.
            var imageSource = new UriImageSource
            {
                Uri = new Uri(originalFileURL),
                CachingEnabled = false
            };
            using (var stream = await imageSource.GetStreamAsync(CancellationToken.None))
            {
                if (stream != null)
                {
                    // Copies the stream in 16 KB chunks until Read returns 0, collecting the whole
                    // image in memory before resizing.
                    var buffer = new byte[16 * 1024];
                    using (MemoryStream ms = new MemoryStream())
                    {
                        int read;
                        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, read);
                        }

                        var imageBytes = ms.ToArray();
                        // Resizing needs all three options; if any one is missing, the original
                        // bytes are used. For example, height 200 and width 100 with
                        // keepAspectRatio null gives the original image.
                        if (height != null && width != null && keepAspectRatio != null)
                        {
                            return _imageResizerService.ResizeImage(imageBytes, height.Value, width.Value, keepAspectRatio.Value);
                        }
                        else
                        {
                            return _imageResizerService.GetOriginalImage(imageBytes);
                        }
                    }
                }
                // Reached when the image source yields no stream.
                return null;
            }
        }


    }
}
