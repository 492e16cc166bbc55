/*
 * Gives the Forms SearchBar a white background with 30 dp rounded corners. It also clears the
 * background of the platform's inner search plate.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        public CustomSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            if (Control is null)
                return;

            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetShape(ShapeType.Rectangle);

            float cornerRadius = DpToPixels(Context, 30f);
            gradientDrawable.SetCornerRadius(cornerRadius);
            gradientDrawable.SetColor(Xamarin.Forms.Color.White.ToAndroid());

            this.Control.SetBackground(gradientDrawable);
            // Looks up the inner plate by its framework id name and makes it transparent, so only
            // the rounded white drawable remains visible behind the text.
            var imageViewId = Control.Context.Resources.GetIdentifier("android:id/search_plate", null, null);
            var view = Control.FindViewById(imageViewId);
            view.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }

        /// <summary>
        /// Converts dp to pixels using the device's display metrics; for example, 30 dp at density
        /// 2.0 gives 60 px.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
