/*
 * Renders the shared CustomLabel on Android. When an element attaches, it widens line spacing,
 * converts the element's dp padding to pixels, lifts the single-line limit when MaxLines is above
 * one, and adds an underline paint flag if IsUnderline is set.
 */
using Android.Content;
using Android.Graphics;
using Quasarel.AppDonneur.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            CustomLabel clbl = Element as CustomLabel;

            //Set line Spacing
            Control.SetLineSpacing(1.0f, 1.3f);

            //Set padding
            Control.SetPadding(DpToPixels(Context, (float)clbl.Padding.Left), DpToPixels(Context, (float)clbl.Padding.Top), DpToPixels(Context, (float)clbl.Padding.Right), DpToPixels(Context, (float)clbl.Padding.Bottom));


            //Set max lines
            if (clbl != null)
            {
                // A MaxLines of 0 or 1 leaves the native line settings untouched.
                if (clbl.MaxLines > 1)
                {
                    Control.SetSingleLine(false);
                    Control.SetMaxLines(clbl.MaxLines);
                }

                //Set underline
                if (clbl.IsUnderline)
                    Control.PaintFlags = Control.PaintFlags | PaintFlags.UnderlineText;
            }
        }

        /// <summary>
        /// Truncates toward zero: 5 dp at density 1.5 is 7.5 px, returned as 7.
        /// </summary>
        public static int DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
