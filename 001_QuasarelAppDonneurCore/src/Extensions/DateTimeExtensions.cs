using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quasarel.AppDonneur.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The services' dates are UTC (a trailing Z, or no zone at all); a date already local is
        /// kept.
        /// </summary>
        public static DateTime AsLocalDateTime(this DateTime date)
        {
            return date.ToLocalTime();
        }

        public static DateTime? AsLocalDateTime(this DateTime? date)
        {
            return date?.ToLocalTime();
        }

        /// <summary>
        /// Stores the text and the date parsed from it. Text that is no date leaves the default
        /// date.
        /// </summary>
        public static void SetDateTime(ref string textField, ref DateTime dateField, string value)
        {
            textField = value;
            dateField = Parse(value) ?? default(DateTime);
        }

        public static void SetDateTime(ref string textField, ref DateTime? dateField, string value)
        {
            textField = value;
            dateField = Parse(value);
        }

        private static DateTime? Parse(string value)
        {
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime date)
                ? date
                : (DateTime?)null;
        }

        /// <summary>
        /// The first day of each month from the month of <paramref name="from"/> to the month of
        /// <paramref name="to"/>, both included.
        /// </summary>
        public static IEnumerable<DateTime> MonthsBetween(this DateTime from, DateTime to)
        {
            for (var month = new DateTime(from.Year, from.Month, 1); month <= to; month = month.AddMonths(1))
            {
                yield return month;
            }
        }

        /// <summary>
        /// For example 1:05:09 gives "65:09".
        /// </summary>
        public static string ToMinutesSecondsString(this TimeSpan duration)
        {
            return $"{(int)duration.TotalMinutes}:{duration.Seconds:00}";
        }
    }
}
