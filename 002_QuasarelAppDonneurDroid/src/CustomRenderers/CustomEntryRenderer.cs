/*
 * Styles the shared CustomEntry on Android. Once an element attaches, it centres text vertically,
 * applies the element's padding, picks an italic or regular Lato typeface from the assets, and
 * draws the field background as a rounded rectangle. That background is rebuilt whenever
 * IsBorderErrorVisible changes, so toggling the flag swaps the stroke between the normal and error
 * border colours.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Quasarel.AppDonneur.Core.Controls;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        Context _context;

        public CustomEntryRenderer(Context context) : base(context)
        {
            AutoPackage = false;
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Returns early while the native control is missing or when the element is being
            // detached (NewElement is null).
            if (Control == null || e.NewElement == null)
            {
                return;
            }

            Control.Gravity = Android.Views.GravityFlags.CenterVertical;

            CustomEntry entry = (CustomEntry)Element;

            //Set padding
            Control.SetPadding((int)entry.Padding.Left, (int)entry.Padding.Top, (int)entry.Padding.Right, (int)entry.Padding.Bottom);
            if (entry.FontAttributes == FontAttributes.Italic)
            {
                Control.SetTypeface(Typeface.CreateFromAsset(_context.Assets, "Lato-Italic.ttf"), TypefaceStyle.Italic);
            }
            else
            {
                Control.SetTypeface(Typeface.CreateFromAsset(_context.Assets, "Lato-Regular.ttf"), TypefaceStyle.Normal);
            }

            UpdateBorders();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null)
            {
                return;
            }

            if (e.PropertyName == CustomEntry.IsBorderErrorVisibleProperty.PropertyName)
            {
                UpdateBorders();
            }
        }

        /// <summary>
        /// Builds a fresh GradientDrawable on each call rather than changing the old one; the
        /// stroke width goes in unconverted as pixels, while the corner radius is scaled by screen
        /// density.
        /// </summary>
        private void UpdateBorders()
        {
            CustomEntry view = (CustomEntry)Element;

            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetShape(ShapeType.Rectangle);
            gradientDrawable.SetColor(view.FieldBackgroundColor.ToAndroid());
            gradientDrawable.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(view.CornerRadius)));
            if (view.IsBorderErrorVisible)
            {
                gradientDrawable.SetStroke(view.BorderWidth, view.BorderErrorColor.ToAndroid());
            }
            else
            {
                gradientDrawable.SetStroke(view.BorderWidth, view.BorderColor.ToAndroid());
            }

            Control.SetBackground(gradientDrawable);
        }

        /// <summary>
        /// ApplyDimension with Dip multiplies by the display density: 10 dp on a 2.0-density screen
        /// gives 20 px.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
