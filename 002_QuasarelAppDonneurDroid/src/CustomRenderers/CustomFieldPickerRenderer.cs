/*
 * Styles the native picker of a CustomPicker as a flat rectangle filled with the element's
 * background color. It sets the text size in scaled pixels and loads a bold or book font from the
 * app assets depending on IsBold. It also removes elevation and padding.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Quasarel.AppDonneur.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomFieldPickerRenderer: Xamarin.Forms.Platform.Android.PickerRenderer
    {
        private Context _context;

        public CustomFieldPickerRenderer(Context context) : base(context)
        {
            this.AutoPackage = false;
            _context = context;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control == null) return;

            // Direct cast, so the element must be a CustomPicker, because IsBold and the other
            // settings are read from it.
            var element = (CustomPicker)Element;

            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetShape(ShapeType.Rectangle);

            gradientDrawable.SetColor(element.BackgroundColor.ToAndroid());

            this.Control.SetBackground(gradientDrawable);

            // Sp units follow the user's font-scale setting, so a FontSize of 14 is applied as 14
            // sp rather than 14 raw pixels.
            Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)element.FontSize);

            if (element.IsBold)
            {
                Typeface face = Typeface.CreateFromAsset(_context.Assets, "gothambold.ttf");
                Control.SetTypeface(face, TypefaceStyle.Bold);
            }
            else
            {
                Typeface face = Typeface.CreateFromAsset(_context.Assets, "gothambook.ttf");
                Control.SetTypeface(face, TypefaceStyle.Normal);
            }
            
            // Elevation exists only from API 21, so older devices skip this step.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Control.Elevation = 0;
            }
            Control.SetPadding(0, 0, 0, 0);
        }
    }
}
