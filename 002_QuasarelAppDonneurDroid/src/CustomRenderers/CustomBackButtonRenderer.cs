/*
 * Image-button renderer adding no behaviour; its constructor only forwards the Android context to
 * the base.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomBackButtonRenderer : ImageButtonRenderer
    {
        public CustomBackButtonRenderer(Context context) : base(context)
        {
        }
    }
}
