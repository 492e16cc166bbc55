/*
 * Renders the shared CustomDatePicker as a flat Android date field. When an element attaches, it
 * clears the background, elevation and padding, sizes the text from the element's FontSize in
 * scaled pixels, and switches to the Lato regular font loaded from the app's assets.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Quasarel.AppDonneur.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        private Context _context;

        public CustomDatePickerRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Control is null)
                return;

            // Requires the element to be a CustomDatePicker; any other DatePicker makes this cast
            // throw.
            CustomDatePicker Element = (CustomDatePicker)this.Element;

            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            Control.SetTextSize(ComplexUnitType.Sp, (float)Element.FontSize);

            var typeface = Typeface.CreateFromAsset(_context.Assets, "Lato-Regular.ttf");
            Control.SetTypeface(typeface, TypefaceStyle.Normal);

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Control.Elevation = 0f;
            }

            Control.SetPadding(0, 0, 0, 0);
        }
    }
}
