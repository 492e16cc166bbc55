/*
 * Loads testimonies from the content API, maps each entry to a Testimony and keeps the list in
 * memory for the life of the service. Later calls return the cached list without asking the server
 * again. SendTestimony does not send anything itself: it opens an email draft through the email
 * service.
 */
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Service to get and create testimonies.
    /// </summary>
    public class TestimonyService : WebClientServiceBase, ITestimonyService
    {
        private const string _getNewsActionName = "content-load/temoignage";

        private readonly Uri _baseUri;
        private readonly IEmailService _emailService;
        private readonly ICMSService _cmsService;

        /// <summary>
        /// Stays null until the first load builds it. After that it is returned unchanged, with no
        /// refresh.
        /// </summary>
        private List<Testimony> _testimonials = null;

        public TestimonyService(IAuthentificationService authentificationService, INewsService newsService, IEmailService emailService, ICMSService cmsService) : base(authentificationService)
        {
            _baseUri = new Uri(Config.AppConfig.ApiEzPlateform);
            _emailService = emailService;
            _cmsService = cmsService;
        }

        /// <summary>
        /// Gets the list of all testimonials.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Testimony>> GetTestimonials()
        {
            if (_testimonials == null)
            {
                var actionUri = new Uri(_baseUri, _getNewsActionName);
                // The response maps string keys to entries. Only the values are used, and the list
                // follows the dictionary's enumeration order.
                var result = await Get<Dictionary<string, EzTestimony>>(actionUri.ToString(), false);
                _testimonials = new List<Testimony>();

                foreach (var ezTestimony in result.Values)
                {
                    // The null-conditional reads let a missing title or content become a null
                    // field instead of throwing.
                    var testimony = new Testimony
                    {
                        Title = ezTestimony.Titre?.Text,
                        Text = ezTestimony.Content?.FormattedText,
                        Html = ezTestimony.Content?.XmlToHtml
                    };
                    _testimonials.Add(testimony);
                }
            }

            return _testimonials;
        }

        /// <summary>
        /// Creates a new email to send a testimony.
        /// </summary>
        public void SendTestimony()
        {
            string[] addresses = { "testimony@donor-service.example" };
            // Only the recipient list and subject are filled; the other email fields are passed as
            // null.
            this._emailService.CreateEmail(addresses, null, Labels.TestimonyMailSubject, null, null);
        }
    }
}
