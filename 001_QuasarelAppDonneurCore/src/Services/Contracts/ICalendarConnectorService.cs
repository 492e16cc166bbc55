/*
 * Adds calendar appointments and checks or requests calendar permission. AddAppointment takes a
 * reminder and a busy state from the two enums declared here.
 */
using System;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public enum AppointmentStatus
    {
        busy = 0,
        free = 1,
        tentative = 2,
        outofoffice = 3
    }

    public enum AppointmentReminder
    {
        none = 0,
        /// <summary>
        /// Implicit values follow none = 0: five is 1, fifteen is 2, thirty is 3.
        /// </summary>
        five,
        fifteen,
        thirty
    }

    public interface ICalendarConnectorService
    {
        void AddAppointment(DateTime startTime, DateTime endTime, string subject, string location, string details, bool isAllDay, AppointmentReminder reminder, AppointmentStatus status);
        Task<bool> RequestCalendarPermissionAsync();
        Task<bool> RequestCalendarPermissionIfNecessaryAsync();
        Task<bool> IsCalendarPermitted();
    }
}
