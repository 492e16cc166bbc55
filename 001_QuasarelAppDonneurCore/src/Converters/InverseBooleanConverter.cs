/*
 * Value converter that negates a boolean binding value; it accepts only a boolean target and does
 * not convert back.
 */
using System;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding to a property that is not bool fails here instead of returning a value of
            // the wrong type.
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
