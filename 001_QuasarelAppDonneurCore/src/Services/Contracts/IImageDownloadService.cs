/*
 * Gets a CacheImage for an image URL with a cache duration; height, width and aspect flag are all
 * nullable.
 */
using Quasarel.AppDonneur.Core.Models;
using System;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IImageDownloadService
    {
        Task<CacheImage> GetOrFetchResizedImageBytesFromURL(string originalFileURL, TimeSpan cacheDuration, float? height, float? width, bool? keepAspectRatio);
    }
}
