/*
 * Maps an enabled flag to an opacity, 1 when true and 0.6 when false, for double targets only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Converters
{
    public class IsEnabledToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(double))
                throw new InvalidOperationException("The target must be a double");

            // The conditional converts the int 1 to double, so the result is always a boxed
            // double.
            return (bool)value ? 1 : .6;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
