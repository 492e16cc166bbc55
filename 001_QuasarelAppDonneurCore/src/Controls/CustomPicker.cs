/*
 * Adds a bindable IsBold flag to the Xamarin.Forms picker, defaulting to false, so bindings or
 * styles can set it.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    public class CustomPicker : Picker
    {
        public static BindableProperty IsBoldProperty = BindableProperty.Create(nameof(IsBold), typeof(bool), typeof(CustomPicker), false);

        public bool IsBold { get => (bool)GetValue(IsBoldProperty); set => SetValue(IsBoldProperty, value); }
        
        public CustomPicker()
        {
        }
    }
}
