/*
 * Renderer for CustomSlider, registered with ExportRenderer. After the base renderer has built the
 * native seek bar, it sets all of the control's padding to zero, so the track is not inset by the
 * default padding.
 */
using Android.Content;
using Color = Android.Graphics.Color;
using Quasarel.AppDonneur.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SliderRenderer = Quasarel.AppDonneur.Droid.CustomRenderers.CustomSliderRenderer;

[assembly: ExportRenderer(typeof(CustomSlider), typeof(SliderRenderer))]
namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomSliderRenderer: Xamarin.Forms.Platform.Android.SliderRenderer
    {
        public CustomSliderRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            Control.SetPadding(0, 0, 0, 0);
        }
    }
}
