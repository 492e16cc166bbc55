/*
 * Builds a web link for a donation place, tries to shorten it and opens the system share sheet
 * with a localized title and text. If shortening fails, the long link is shared instead.
 * ShareString passes any text straight to the same share sheet.
 */
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Core.Services
{
    public class ShareService : IShareService
    {
        private IYourOwnUrlShortenerService _yourOwnUrlShortenerService;
        private readonly ILog _log;

        public ShareService(IYourOwnUrlShortenerService yourOwnUrlShortenerService, ILog log)
        {
            _yourOwnUrlShortenerService = yourOwnUrlShortenerService;
            _log = log;
        }

        public async Task SharePlace(Place place)
        {
            string url;

            // Appointment places link to their collection page by id on the appointment site;
            // other places link to a city search, e.g. City "Lyon" gives
            // "{OuDonnerWebsite}trouver-une-collecte?ville=Lyon".
            if (place.IsRdv)
            {
                url = string.Format("{0}collecte/{1}", Config.AppConfig.MonRdvWebsite, place.RdvCollectQUASAREL.Id);
            }
            else
            {
                url = string.Format("{0}trouver-une-collecte?ville={1}", Config.AppConfig.OuDonnerWebsite, place.City);
            }

            // The long URL is set first as the fallback, so a failed shortening is only logged and
            // sharing still goes ahead.
            Uri shortUrl = new Uri(url);
            try
            {
                shortUrl = await _yourOwnUrlShortenerService.ShortenUri(new Uri(url));
            }
            catch (Exception ex)
            {
                _log.Log(LogLevel.Error, null, ex);
            }

            // Labels.ShareTitle is a format string whose {0} takes the place name.
            string title = string.Format(Labels.ShareTitle, place.Name);
            string text = Labels.ShareText;
            string sharedUrl = shortUrl.ToString();

            await Share.RequestAsync(new ShareTextRequest
            {
                Title = title,
                Text = text,
                Uri = shortUrl.ToString()
            });
        }

        public async Task ShareString(string stringToShare)
        {
            await Share.RequestAsync(stringToShare);
        }
    }
}
