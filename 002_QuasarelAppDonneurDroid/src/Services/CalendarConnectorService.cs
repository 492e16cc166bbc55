/*
 * Opens the system calendar's insert-event screen, pre-filled from the caller's appointment
 * details, and checks or requests calendar write permission through Xamarin.Essentials. The
 * activity given to the constructor, or later to Init, is kept and used to start the insert
 * intent, so it must be set before AddAppointment runs. Start and end times go to UTC and then to
 * epoch milliseconds through GetDateTimeMS. The permission methods do not use the activity, and
 * RequestCalendarPermissionIfNecessaryAsync prompts only when the current status is not Granted.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Text.Format;
using Quasarel.AppDonneur.Core.Services.Contracts;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Java.Util;

namespace Quasarel.AppDonneur.Droid.Services
{
    public class CalendarConnectorService : ICalendarConnectorService
    {
        private Activity Activity;

        public CalendarConnectorService(Activity activity)
        {
            Init(activity);
        }

        public void Init(Activity activity)
        {
            Activity = activity;
        }

        public void AddAppointment(DateTime startTime, DateTime endTime, string subject, string location,
            string details, bool isAllDay, AppointmentReminder reminder, AppointmentStatus status)
        {
            Intent calendarIntent = new Intent(Intent.ActionInsert);

            calendarIntent.SetData(CalendarContract.Events.ContentUri);
            calendarIntent.SetType("vnd.android.cursor.item/event");
            calendarIntent.PutExtra("calendar_id", 1); // Use primary calendar

            calendarIntent.PutExtra("title", subject);
            calendarIntent.PutExtra("description", details);

            // Converted to UTC first because GetDateTimeMS copies the date's fields into a UTC
            // calendar, so a local time would otherwise be read as UTC and shifted by the offset.
            calendarIntent.PutExtra("beginTime", GetDateTimeMS(startTime.ToUniversalTime()));
            calendarIntent.PutExtra("endTime", GetDateTimeMS(endTime.ToUniversalTime()));
            calendarIntent.PutExtra("eventTimezone", Java.Util.TimeZone.Default);
            calendarIntent.PutExtra("eventEndTimezone", Java.Util.TimeZone.Default);

            // Maps free to 1 and tentative to 2; busy, outofoffice and any other status become 0.
            calendarIntent.PutExtra("availability", status == AppointmentStatus.free ? 1 : status == AppointmentStatus.tentative ? 2 : 0);
            calendarIntent.PutExtra("eventLocation", location);
            calendarIntent.PutExtra("allDay", isAllDay);
            // Sent as the string "0" or "1"; only the none reminder gives "0", and the reminder's
            // lead time is not passed.
            calendarIntent.PutExtra("hasAlarm", reminder == AppointmentReminder.none ? "0" : "1");
            Activity.StartActivity(calendarIntent);

        }

        /// <summary>
        /// Maps outofoffice to "Unavailable" and any unlisted value to an empty string.
        /// </summary>
        private String ConvertAppointmentStatus(AppointmentStatus status)
        {


            switch (status)
            {
                case AppointmentStatus.busy:
                    return "Busy";
                case AppointmentStatus.free:
                    return "Free";
                case AppointmentStatus.tentative:
                    return "Tentative";
                case AppointmentStatus.outofoffice:
                    return "Unavailable";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Copies day, hour, minute, month and year into a UTC java.util.Calendar and reads its
        /// epoch milliseconds; Calendar months are zero-based, so a March date sets Month to 2.
        /// </summary>
        private long GetDateTimeMS(DateTime date)
        {
            Calendar c = Calendar.GetInstance(Java.Util.TimeZone.GetTimeZone("UTC"));
            c.Set(CalendarField.Date, date.Day);
            c.Set(CalendarField.HourOfDay, date.Hour);
            c.Set(CalendarField.Minute, date.Minute);
            c.Set(CalendarField.Month, date.Month - 1);
            c.Set(CalendarField.Year, date.Year);

            return c.TimeInMillis;
        }

        public async Task<bool> RequestCalendarPermissionAsync()
        {
            var status = await Permissions.RequestAsync<Permissions.CalendarWrite>();
            return status == PermissionStatus.Granted;
        }

        public async Task<bool> RequestCalendarPermissionIfNecessaryAsync()
        {

            // Only a Granted status counts as permitted here.
            bool alreadyAccepted = await IsCalendarPermitted();
            if (!alreadyAccepted)
            {
                // Prompts the user and returns true when the permission is
                // Granted.
                bool accepted = await RequestCalendarPermissionAsync();
                return accepted;
            }
            else
            {
                return true;
            }

        }

        public async Task<bool> IsCalendarPermitted()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.CalendarWrite>();
            return status == PermissionStatus.Granted;
        }

    }
}
