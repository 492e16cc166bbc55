/*
 * Declares appointment and collection-site calls: appointment get, edit and delete keyed by a hash
 * id and number, plus create. Collect searches run by two Points, region codes, city, zip code or
 * group codes, alongside time slots by id. HistoryOfAppointment is a settable observable
 * collection, while SaveLocalHistoryOfAppointment and LoadAllAppointments handle stored history.
 */
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Models;
using static Quasarel.AppDonneur.Core.Models.Donation;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IMonRDVService
    {
        ObservableCollection<Appointment> HistoryOfAppointment { get; set; }

        Task<bool> Ping();

        //get
        Task<Appointment> GetAppointment(string hashID, int id);

        //update
        Task EditAppointment(Appointment appointment, string hashId);

        //delete
        Task DeleteAppointment(string hashID, int id);

        //create
        Task<Appointment> CreateAppointment(Appointment appointment);

        /// <summary>
        /// Searches collects between two Points within an open-date window, filtered by donation
        /// types.
        /// </summary>
        Task<IEnumerable<Models.Collect>> GetCollects(Point NO, Point SE, DateTime minOpenDate, DateTime maxOpenDate, IEnumerable<EDonationType> donationTypes);

        Task<Collect> GetCollectInfos(int id);

        /// <summary>
        /// includeExpiredTimeSlot defaults to false here and in the region-code GetCollects
        /// overload.
        /// </summary>
        Task<Collect> GetCollect(int id, DateTime start, DateTime end, bool includeExpiredTimeSlot = false);

        Task<IEnumerable<Models.Collect>> GetCollects(string regionCode, string grCode, string lpCode, DateTime start, DateTime end, bool includeExpiredTimeSlot = false);

        Task<IEnumerable<Models.Collect>> SearchByCityName(string text);

        Task<IEnumerable<Models.Collect>> SearchByZipcode(string text);

        /// <summary>
        /// ignoreHidden has no default; the plural method takes several group codes with the same
        /// date window.
        /// </summary>
        Task<IEnumerable<Collect>> GetCollectByGroupCode(string groupCode, DateTime minOpenDate, DateTime maxOpenDate, bool ignoreHidden);

        Task<IEnumerable<Collect>> GetCollectsByGroupCodes(IEnumerable<string> groupCode, DateTime minOpenDate, DateTime maxOpenDate, bool ignoreHidden);

        Task<TimeSlots> GetTimeSlotsById(int id);

        Task SaveLocalHistoryOfAppointment(IEnumerable<Appointment> appointments);

        Task<IEnumerable<Appointment>> LoadAllAppointments();
    }
}
