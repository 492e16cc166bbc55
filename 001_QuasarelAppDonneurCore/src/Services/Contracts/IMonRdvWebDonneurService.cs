using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    /// <summary>
    /// Reads appointments from the WebDonneur source named in AppointmentProvider.
    /// </summary>
    public interface IMonRdvWebDonneurService 
    {
        /// <summary>
        /// Get all past and futur taken apointment (reservation not confirmed not exhaustive) match with id Web donneur retrieved from the account and the taken appointment 
        /// (with id to delete the appointments and other information to maintain it)
        /// </summary>
        /// <param name="idWebDonneur"></param>
        /// <returns></returns>
        Task<IEnumerable<Appointment>> GetAppointments(string idWebDonneur);
    }
}
