/*
 * Loads a donor's upcoming appointments from the appointment API by donor identifier, adding
 * collection details and time slots to each through IMonRDVService. Each successful result is
 * cached per donor. When any step fails, the error is logged and the last cached list for that
 * donor is returned instead.
 */
using System;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;

namespace Quasarel.AppDonneur.Core.Services
{
    public class MonRdvWebDonneurService : WebClientServiceBase, IMonRdvWebDonneurService
    {
        #region Variables

        const string _getWebDonneurRdvActionName = "RendezVous/WebDonneur";

        readonly Uri _baseUri;
        readonly ICacheService _cacheService;
        readonly ILog _log;
        readonly IMonRDVService _monRDVService;
        #endregion

        const string _rdvListKey = "rdvListWebDonneur";

        public MonRdvWebDonneurService(
            IAuthentificationService authentificationService,
            ICacheService cacheService,
            IMonRDVService monRDVService,
            ILog log) : base(authentificationService)
        {
            _baseUri = new Uri(AppConfig.ApiMonRDV);
            _cacheService = cacheService;
            _log = log;

            _monRDVService = monRDVService;
        }

        /// <summary>
        /// Each appointment costs two further sequential calls, one for collection info and one for
        /// its time slot. A failure in any of them sends the whole method to the cached fallback.
        /// </summary>
        public async Task<IEnumerable<Appointment>> GetAppointments(string idWebDonneur)
        {
            try
            {
                // Only appointments from today's local date onward are requested.
                var actionURI = new Uri(_baseUri, $"{_getWebDonneurRdvActionName}/{idWebDonneur}?dateMinimumRdv={DateTime.Now.ToString("yyyy-MM-dd")}");

                var appointments = await Get<IEnumerable<AppointmentTransport>>(actionURI.ToString());
                var result = new List<Appointment>();

                foreach (var at in appointments)
                {
                    var a = new Appointment(at);
                    // Marked WebDonneur so that SaveLocalHistoryOfAppointment leaves these out of
                    // the local history.
                    a.AppointmentProvider = AppointmentProvider.WebDonneur;
                    a.SetCollect(await _monRDVService.GetCollectInfos(a.IDCollecte));
                    a.SetTimeSlot(await _monRDVService.GetTimeSlotsById(a.IDTimeSlots));

                    result.Add(a);
                }

                await _cacheService.AddOrUpdateAsync(GetBaseKey(idWebDonneur), result);

                return result;
            }
            catch (Exception ex)
            {
                _log.Log(LogLevel.Error, exception: ex);
                return await _cacheService.GetSafeAsync<IEnumerable<Appointment>>(GetBaseKey(idWebDonneur));
            }

        }

        /// <summary>
        /// One cache entry per donor, formed by appending the identifier to the fixed prefix.
        /// </summary>
        string GetBaseKey(string idWebDonneur)
        {
            return $"{_rdvListKey}{idWebDonneur}";
        }

    }
}
