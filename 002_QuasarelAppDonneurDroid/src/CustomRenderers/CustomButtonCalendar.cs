/*
 * Calendar-button renderer that, on every element property change, forces the Forms button into a
 * round 30 by 30 shape with 5-unit side margins before the base renderer handles the change.
 */
using Android.Content;
using System.ComponentModel;
using Xamarin.Forms;
using XamForms.Controls.Droid;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomButtonCalendar : CalendarButtonRenderer
    {
        public CustomButtonCalendar(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Elements that are not a Forms Button keep whatever styling the base renderer gives
            // them.
            if (Element is Button button)
            {
                button.CornerRadius = 30;
                button.HeightRequest = 30;
                button.WidthRequest = 30;
                button.Margin = new Thickness(5, 0, 5, 0);
            }

            base.OnElementPropertyChanged(sender, e);
        }
    }
}
