/*
 * Loads news articles from the content API once, converts each raw entry into a News model and
 * keeps the list in memory. GetNews fetches a string-keyed dictionary of entries and maps only its
 * values. It stores the result, so later calls on the same instance return it without another
 * request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Entities.WebDonneur;
using Quasarel.AppDonneur.Core.Models.Authentication;
using Xamarin.Forms;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using System.Collections;
using Quasarel.AppDonneur.Core.Exceptions;

namespace Quasarel.AppDonneur.Core.Services
{
    public class NewsService : WebClientServiceBase, INewsService
    {
        const string _getNewsActionName = "content-load/actualite";

        List<News> _news = null;
        private readonly Uri _baseUri;
        private readonly ICMSService _cmsService;

        public NewsService(IAuthentificationService authentificationService, ICMSService cmsService)
            : base(authentificationService)
        {
            _baseUri = new Uri(Config.AppConfig.ApiEzPlateform);
            _cmsService = cmsService;
        }

        public async Task<IEnumerable<News>> GetNews()
        {
            // The list is built only on the first call. After that, the same list is returned for
            // the life of this instance.
            if (_news == null)
            {
                var actionUri = new Uri(_baseUri, _getNewsActionName);
                var result = await Get<Dictionary<string, EzNews>>(actionUri.ToString(), false);

                 var news = new List<News>();

                foreach(var n in result.Values)
                {
                    // Date_actu holds Unix seconds, so a timestamp of 86400 becomes 1970-01-02
                    // 00:00 UTC. The image path is resolved against the API base: a relative path
                    // gains the base host, while an absolute URI is kept as is.
                    var actu = new News()
                    {
                        Title = n.Titre_actu.Text,
                        Date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(n.Date_actu.Value.Timestamp),
                        Chapo = n.Chapo_actu.FormattedText,
                        Image = new ImageActu
                        {
                            AlternativeText = n.Image_actu.AlternativeText,
                            Uri = new Uri(this._baseUri, n.Image_actu.Uri).ToString()
                        },
                        Text = n.Texte_actu.FormattedText,
                        Html = n.Texte_actu.XmlToHtml 
                    };
                    
                    news.Add(actu);

                }

                _news = news;



            }
            return _news;
        }
    }
}
