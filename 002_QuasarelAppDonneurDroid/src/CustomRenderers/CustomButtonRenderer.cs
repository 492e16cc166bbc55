/*
 * Android renderer for the CustomButton control, registered through ExportRenderer, that turns off
 * the native button's all-caps styling so button text shows in the case it was written in.
 */
using Android.Content;
using Quasarel.AppDonneur.Core.Controls;
using Xamarin.Forms;
using ButtonRenderer = Quasarel.AppDonneur.Droid.CustomRenderers.CustomButtonRenderer;

[assembly: ExportRenderer(typeof(CustomButton), typeof(ButtonRenderer))]
namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomButtonRenderer: Xamarin.Forms.Platform.Android.ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context) 
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (Control == null) return;

            CustomButton view = Element as CustomButton;

            Control.SetAllCaps(false);
        }
    }
}
