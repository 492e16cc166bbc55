/*
 * Returns true for any non-null value and false for null, whatever the target type, so it can
 * drive a visibility flag; it does not convert back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Converters
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
