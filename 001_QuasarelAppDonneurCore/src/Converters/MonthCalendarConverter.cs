/*
 * Formats a DateTime as its full month name and year in the current culture, with the first letter
 * upper-cased, for string targets only.
 */
using System;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Converters
{
    public class MonthCalendarConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(string))
                throw new InvalidOperationException("FirstLetterCapsConverter : The target must be a string");

            // Anything other than a DateTime, including null, gives null.
            if (value != null && value.GetType()==typeof(DateTime))
            {
                var date = ((DateTime)value).ToString("MMMM yyyy");
                // Month names that some cultures write in lower case get a capital: a March date
                // under French culture formats as "mars" and the year and is shown as "Mars" and
                // the year.
                return char.ToUpper(date[0]) + date.Substring(1);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
