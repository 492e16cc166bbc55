/*
 * Wraps the appointment and blood-collection REST API behind IMonRDVService, building each request
 * URL from the ApiMonRDV base address and sending it through the Get, Post, Put and Delete helpers
 * inherited from WebClientServiceBase. Collection lookups by group code go through a ten-minute
 * in-memory cache keyed by group code and date window, so only the codes that are not cached are
 * requested, all in one call. The appointment history merges the signed-in donor's server
 * appointments with locally stored ones. Local appointments are pruned and re-synchronised against
 * the server on each load, then written back to the cache.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;

using Autofac;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Entities;

namespace Quasarel.AppDonneur.Core.Services
{
    public class MonRDVService : WebClientServiceBase, IMonRDVService
    {
        #region Variables

        /// <summary>
        /// Resolved from App.Container on first use in LoadAllAppointments rather than injected.
        /// MonRdvWebDonneurService takes an IMonRDVService in its constructor, so if both were
        /// constructor-injected, each would need the other to be built first.
        /// </summary>
        IMonRdvWebDonneurService _monRdvWebDonneurService;

        readonly ICacheService _cacheService;
        readonly IProfileService _profileService;

        #region actions

        const string _pingActionName = "Ping";
        const string _getBaseRDVActionName = "RendezVous";
        const string _getCollectsActionName = "Collectes/search";
        const string _getCollect = "Collectes";
        const string _searchActionName = "Collectes/ville";
        const string _getcollectByGroupCode = "Collectes/dansGroupe";
        const string _getTimeSlotsById = "creneau";
        #endregion

        #region Dates Formats
        /// <summary>
        /// LoadAllAppointments replaces this collection with a new instance rather than refilling
        /// it, so anything still holding the earlier instance keeps the old contents.
        /// </summary>
        public ObservableCollection<Appointment> HistoryOfAppointment { get; set; } = new ObservableCollection<Appointment>();
        /// <summary>
        /// Date-only format (four-digit year, month, day, dash-separated) used for every date sent
        /// in query strings and cache keys, so any time of day is dropped.
        /// </summary>
        const string _dateFormat = "yyyy-MM-dd";
        #endregion

        /// <summary>
        /// Relative action paths are resolved against this with new Uri(base, relative), so unless
        /// ApiMonRDV ends with a slash its last path segment is replaced rather than extended.
        /// </summary>
        readonly Uri _baseUri;
        #endregion


        public MonRDVService(
            IAuthentificationService authentificationService,
            ICacheService cacheService,
            IProfileService profileService
            ) : base(authentificationService)
        {
            _baseUri = new Uri(AppConfig.ApiMonRDV);
            _cacheService = cacheService;
            _profileService = profileService;
        }

        #region Implementation of IMonRDVService

        public Task DeleteAppointment(string hashID, int id)
        {
            var uri = new Uri(_baseUri, $"{_getBaseRDVActionName}/{hashID}/{id}");
            return Delete<object, bool>(uri.ToString(), true, true);
        }

        public Task<Appointment> GetAppointment(string hashID, int id)
        {
            var uri = new Uri(_baseUri, $"{_getBaseRDVActionName}/{hashID}/{id}");
            return Get<Appointment>(uri.ToString());
        }

        public Task<Collect> GetCollectInfos(int id)
        {
            var uri = new Uri(_baseUri, $"{_getCollect}/{id}/info");
            return Get<Collect>(uri.ToString());
        }

        /// <summary>
        /// Requests one collection by id with its time slots limited to the start and end days;
        /// includeExpiredTimeSlot is sent as the .NET boolean text "True" or "False".
        /// </summary>
        public Task<Collect> GetCollect(int id, DateTime start, DateTime end, bool includeExpiredTimeSlot = false)
        {

            IDictionary<string, string> parameters = new Dictionary<string, string>(3);

            parameters.Add("CréneauxDateDébut", start.ToString(_dateFormat));
            parameters.Add("CréneauxDateFin", end.ToString(_dateFormat));
            parameters.Add("InclureCréneauxExpirés", includeExpiredTimeSlot.ToString());

            var actionURI = new Uri(_baseUri, $"{_getCollect}/{id}");

            var actionBuilder = new UriBuilder(actionURI).SetQuery(parameters);

            return Get<Collect>(actionBuilder.Uri.ToString());
        }

        /// <summary>
        /// The path places the codes as group, then lp, then region, which is not the order of the
        /// method's parameters.
        /// </summary>
        public Task<IEnumerable<Collect>> GetCollects(string regionCode, string grCode, string lpCode, DateTime start, DateTime end, bool includeExpiredTimeSlot = false)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>(3);

            parameters.Add("CréneauxDateDébut", start.ToString(_dateFormat));
            parameters.Add("CréneauxDateFin", end.ToString(_dateFormat));
            parameters.Add("InclureCréneauxExpirés", includeExpiredTimeSlot.ToString());

            var actionURI = new Uri(_baseUri, $"{_getCollect}/{grCode}/{lpCode}/{regionCode}");

            var actionBuilder = new UriBuilder(actionURI).SetQuery(parameters);


            return Get<IEnumerable<Collect>>(actionBuilder.Uri.ToString());
        }

        /// <summary>
        /// Fetches a single group's collections without the cache used by GetCollectsByGroupCodes;
        /// hidden collections are removed on the client after the response arrives.
        /// </summary>
        public async Task<IEnumerable<Collect>> GetCollectByGroupCode(string groupCode, DateTime minOpenDate, DateTime maxOpenDate, bool ignoreHidden)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>(3);

            parameters.Add("GroupeCode", groupCode);
            parameters.Add("DateOuvertureMinimale", minOpenDate.ToString(_dateFormat));
            parameters.Add("DateOuvertureMaximale", maxOpenDate.ToString(_dateFormat));

            var actionURI = new Uri(_baseUri, $"{_getcollectByGroupCode}");

            var actionBuilder = new UriBuilder(actionURI).SetQuery(parameters);

            var result = (await Get<IEnumerable<Collect>>(actionBuilder.Uri.ToString())).ToList();


            if (ignoreHidden)
                result = result.Where(c => c.IsHidden == false).ToList();

            return result;
        }

        /// <summary>
        /// Cache-first lookup. For example, with codes A, B and C where only A is cached for this
        /// date window, one request asks for B and C. B and C are each cached under their own key,
        /// and A's cached list is returned followed by the fetched collections. The cache holds
        /// hidden collections too; ignoreHidden is applied only to the returned list.
        /// </summary>
        public async Task<IEnumerable<Collect>> GetCollectsByGroupCodes(IEnumerable<string> groupCodes,
            DateTime minOpenDate,
            DateTime maxOpenDate,
            bool ignoreHidden)
        {
            var fromCache = await GetCollectsFormCache(groupCodes, minOpenDate, maxOpenDate);

            var groupCodesToFetch = groupCodes.Where(gc => !fromCache.ContainsKey(gc));

            IEnumerable<Collect> fetched = new List<Collect>();

            // Skips the request when every code was cached, since it would otherwise carry only
            // the two dates.
            if (groupCodesToFetch.Any())
            {
                fetched = await FetchCollects(groupCodesToFetch, minOpenDate, maxOpenDate);
            }

            // Caches every code that was requested, including codes the server returned nothing
            // for, so an empty group is not requested again until its entry expires. With nothing
            // fetched the list of codes is empty and nothing is written.
            await AddOrUpdateCollectsToCache(fetched, groupCodesToFetch, minOpenDate, maxOpenDate);

            // Null entries are removed only from the cached lists; fetched collections are
            // appended as returned.
            var result = fromCache.SelectMany(kvp => kvp.Value).Where(c => c != null).ToList();
            result.AddRange(fetched);

            if (ignoreHidden)
                result = result.Where(c => c.IsHidden == false).ToList();

            return result;
        }


        /// <summary>
        /// Searches a map rectangle given by its north-west and south-east corners. Keys and values
        /// are paired by position, so the two latitude and longitude values of each corner are sent
        /// under the same repeated key. Each donation type appends another TypesDonsRecherchés
        /// pair.
        /// </summary>
        public async Task<IEnumerable<Collect>> GetCollects(
            Point NO,
            Point SE,
            DateTime minOpenDate,
            DateTime maxOpenDate,
            IEnumerable<Donation.EDonationType> donationTypes)
        {
            List<string> keys = new List<string>() {"CoordsNordOuest","CoordsNordOuest","CoordsSudEst",
                "CoordsSudEst" ,
                "DateOuvertureMinimale" ,"DateOuvertureMaximale"
            };

            List<string> values = new List<string>();

            values.Add(NO.LatitudeInvariant);
            values.Add(NO.LongitudeInvariant);
            values.Add(SE.LatitudeInvariant);
            values.Add(SE.LongitudeInvariant);
            values.Add(minOpenDate.ToString(_dateFormat));
            values.Add(maxOpenDate.ToString(_dateFormat));

            for (int i = 0; i < donationTypes.Count(); i++)
            {
                keys.Add("TypesDonsRecherchés");
                values.Add(donationTypes.ElementAt(i).ToString());
            }

            var actionURI = new Uri(_baseUri, $"{_getCollectsActionName}");

            var actionBuilder = new UriBuilder(actionURI).SetQuery(
                keys,
                values);

            var collects = await Get<IEnumerable<Collect>>(actionBuilder.Uri.ToString(), false);

            return collects;
        }

        /// <summary>
        /// Any exception, including a failed or timed-out request, yields false; the response body
        /// is ignored.
        /// </summary>
        public async Task<bool> Ping()
        {
            try
            {
                Uri actionUri = new Uri(_baseUri, $"{_pingActionName}");
                var result = await GetRawString(actionUri.ToString());
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// The server answers the POST with the new appointment's id, which is written onto the
        /// same instance that was passed in before it is returned.
        /// </summary>
        public async Task<Appointment> CreateAppointment(Appointment appointment)
        {
            AppointmentTransport transport = new AppointmentTransport(appointment);

            Uri actionURI = new Uri(_baseUri, $"{_getBaseRDVActionName}");

            var appointementID = await Post<int, AppointmentTransport>(actionURI.ToString(), transport, true);

            appointment.Id = appointementID;

            return appointment;
        }

        /// <summary>
        /// Addressed by the hash id alone, unlike Get and Delete, which also put the numeric id in
        /// the path.
        /// </summary>
        public Task EditAppointment(Appointment appointment, string hashId)
        {
            AppointmentTransport transport = new AppointmentTransport(appointment);
            var actionURI = new Uri(_baseUri, $"RendezVous/{hashId}");
            return Put<object, AppointmentTransport>(actionURI.ToString(), transport, true);
        }

        public Task<IEnumerable<Collect>> SearchByCityName(string text)
        {
            try
            {
                var actionURI = new Uri(_baseUri, $"Collectes/ville?Ville={text}");
                return Get<IEnumerable<Collect>>(actionURI.ToString(), true);
            }
            catch (Exception)
            {
                return Task.FromResult(Enumerable.Empty<Collect>());
            }
        }

        public Task<IEnumerable<Collect>> SearchByZipcode(string text)
        {
            try
            {
                var actionURI = new Uri(_baseUri, $"Collectes/ville?CodePostal={text}");
                return Get<IEnumerable<Collect>>(actionURI.ToString(), true);
            }
            catch (Exception)
            {
                return Task.FromResult(Enumerable.Empty<Collect>());
            }
        }

        /// <summary>
        /// Time slots live under the appointment path, giving RendezVous/creneau/{id}.
        /// </summary>
        public Task<TimeSlots> GetTimeSlotsById(int id)
        {
            var uri = new Uri(_baseUri, $"{_getBaseRDVActionName}/{_getTimeSlotsById}/{id}");
            return Get<TimeSlots>(uri.ToString());
        }

        /// <summary>
        /// Server appointments for the donor are requested only when a profile exists and
        /// IsConnected is true. Local ones are appended after them, so the result lists server
        /// appointments first. Loading the local list can make several API calls and rewrites the
        /// local cache.
        /// </summary>
        public async Task<IEnumerable<Appointment>> LoadAllAppointments()
        {
            List<Appointment> profileAppointments = new List<Appointment>();

            if (_monRdvWebDonneurService == null)
            {
                _monRdvWebDonneurService = App.Container.Resolve<IMonRdvWebDonneurService>();
            }

            if (_profileService?.Profile != null && _profileService.IsConnected)
            {
                profileAppointments = (await _monRdvWebDonneurService.GetAppointments(_profileService.Profile.IdentifiantMDD)).ToList();
            }

            var localAppointments = await LoadLocalHistoryOfAppointment();

            profileAppointments.AddRange(localAppointments);

            HistoryOfAppointment = new ObservableCollection<Appointment>(profileAppointments);

            return profileAppointments;
        }

        /// <summary>
        /// Only appointments whose provider is Local are stored, so the full merged list can be
        /// passed in and server appointments are dropped. Each call overwrites the previous list
        /// under the single fixed key.
        /// </summary>
        public async Task SaveLocalHistoryOfAppointment(IEnumerable<Appointment> appointments)
        {
            var baseKey = GetBaseKey();
            await _cacheService.AddOrUpdateAsync(baseKey,
              appointments.Where(a => a.AppointmentProvider == AppointmentProvider.Local));
        }

        /// <summary>
        /// Loops from the end so RemoveAt does not shift entries that are still to be visited.
        /// Appointments that ended at least a day ago are removed: one that ended 25 hours ago
        /// goes, and one that ended 23 hours ago stays and is checked against the server. An
        /// ApiException other than not-found, or any other exception, propagates before the pruned
        /// list is saved.
        /// </summary>
        private async Task<List<Appointment>> LoadLocalHistoryOfAppointment()
        {
            var appointmentsCacheEnumerable = await _cacheService.GetSafeAsync<IEnumerable<Appointment>>(GetBaseKey());
            var localAppointments = appointmentsCacheEnumerable != null ?
                appointmentsCacheEnumerable.ToList() :
                new List<Appointment>();

            for (int i = localAppointments.Count() - 1; i >= 0; i--)
            {
                Appointment appointment = localAppointments[i];

                // Uses the end of the slot, or its start when there is no end time.
                DateTime appointmentDate = appointment?.TimeSlots.EndDatetime ?? appointment.TimeSlots.StartDateTime;

                if (DateTime.Now.AddDays(-1) >= appointmentDate)
                {
                    localAppointments.RemoveAt(i);
                }
                else
                {
                    try
                    {
                        // Get the appointment
                        var appointmentUpdated = await GetAppointment(appointment.GetHashId(), appointment.Id);

                        // If the time slots are different, update it
                        // planning of the donor may have been changed on the collect website
                        if (appointmentUpdated.IDTimeSlots != appointment.IDTimeSlots)
                        {
                            var updatedTimeSlots = await GetTimeSlotsById(appointmentUpdated.IDTimeSlots);
                            appointment.TimeSlots = updatedTimeSlots;
                        }
                    }
                    catch (ApiException apiEx)
                    {
                        if (apiEx.StatusCode == System.Net.HttpStatusCode.NotFound)
                        {
                            // HTTP Status code 'not found' means that the appointment
                            // might have been deleted from collect server, we delete the local item
                            localAppointments.RemoveAt(i);
                        }
                        else
                        {
                            // Ends the whole load, so no appointment after this one is checked and
                            // the cache is not rewritten.
                            throw apiEx;
                        }
                    }

                }

            }

            // Persists the removals and any slot replacements, so the next load starts from the
            // pruned list.
            await SaveLocalHistoryOfAppointment(localAppointments);

            return localAppointments;
        }

        /// <summary>
        /// A constant key, so the local history is shared by every profile on the device.
        /// </summary>
        private string GetBaseKey()
        {
            return $"rdvList0000AAAA";
        }

        #endregion

        #region Override Web Client Service Base

        /// <summary>
        /// Replaces the HttpClient default timeout of 100 seconds with one minute for this
        /// service's requests.
        /// </summary>
        protected override HttpClient CreateHttpClient()
        {
            return new HttpClient() { Timeout = TimeSpan.FromMinutes(1) };
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Both dates are part of the key, so a different date window misses the cache even when it
        /// overlaps one that is stored.
        /// </summary>
        private string GetCollectCacheKey(string groupCode, DateTime minOpenDate, DateTime maxOpenDate)
        {
            return $"Collect_{groupCode}_{minOpenDate.ToString(_dateFormat)}_{maxOpenDate.ToString(_dateFormat)}";
        }

        /// <summary>
        /// Each requested code gets its own entry holding only the collections whose GroupCode
        /// matches, possibly none. Entries are kept in memory for ten minutes.
        /// </summary>
        private async Task AddOrUpdateCollectsToCache(IEnumerable<Collect> collects,
            IEnumerable<string> originalGroupCodes,
            DateTime minOpenDate,
            DateTime maxOpenDate)
        {
            foreach (string groupCode in originalGroupCodes)
            {
                string cacheKey = GetCollectCacheKey(groupCode, minOpenDate, maxOpenDate);
                var groupCollects = collects.Where(c => c.GroupCode == groupCode);
                await _cacheService.AddOrUpdateAsync(cacheKey,
                    groupCollects,
                    CacheMode.InMemory,
                    cacheDuration: TimeSpan.FromMinutes(10));
            }
        }

        /// <summary>
        /// A code is missing from the result when the cache throws KeyNotFoundException or returns
        /// null; the caller then fetches those codes.
        /// </summary>
        private async Task<Dictionary<string, IEnumerable<Collect>>> GetCollectsFormCache(IEnumerable<string> groupCodes,
            DateTime minOpenDate,
            DateTime maxOpenDate)
        {
            Dictionary<string, IEnumerable<Collect>> result = new Dictionary<string, IEnumerable<Collect>>();

            foreach (string groupCode in groupCodes)
            {
                string cacheKey = GetCollectCacheKey(groupCode, minOpenDate, maxOpenDate);
                try
                {
                    var collects = await _cacheService.GetAsync<IEnumerable<Collect>>(cacheKey, CacheMode.InMemory);
                    if (collects != null)
                    {
                        result.Add(groupCode, collects);
                    }
                }
                catch (KeyNotFoundException)
                {
                    // if no results we just add nothing to result : it is expected behavior, just ignore
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a single request for all codes by repeating the GroupeCode key. For codes A and B
        /// the keys are DateOuvertureMinimale, DateOuvertureMaximale, GroupeCode and GroupeCode,
        /// paired in order with both dates, then A, then B.
        /// </summary>
        private async Task<IEnumerable<Collect>> FetchCollects(IEnumerable<string> groupCodes,
            DateTime minOpenDate,
            DateTime maxOpenDate)
        {
            List<string> keys = new List<string>() {
                    "DateOuvertureMinimale" ,"DateOuvertureMaximale"
            };

            List<string> values = new List<string>()
            {
                minOpenDate.ToString(_dateFormat),
                maxOpenDate.ToString(_dateFormat)
            };


            foreach (string groupCode in groupCodes)
            {
                keys.Add("GroupeCode");
                values.Add(groupCode);
            }

            var actionURI = new Uri(_baseUri, $"{_getcollectByGroupCode}");

            var actionBuilder = new UriBuilder(actionURI).SetQuery(
                keys,
                values);

            return await Get<IEnumerable<Collect>>(actionBuilder.Uri.ToString());
        }

        #endregion
    }
}
