/*
 * Takes a Uri and returns a shortened Uri asynchronously.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms.PlatformConfiguration;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IYourOwnUrlShortenerService
    {
        Task<Uri> ShortenUri(Uri uri);
    }
}
