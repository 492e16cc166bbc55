/*
 * Renderer for CustomWebView. Once the base renderer has created the native web view, it installs
 * CustomWebViewClient, so mailto links open outside the page while all other navigation behaves as
 * in the standard renderer.
 */
using WebViewRenderer = Quasarel.AppDonneur.Droid.CustomRenderers.CustomWebViewRenderer;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Quasarel.AppDonneur.Core.Controls;
using AndroidX.Browser.CustomTabs;
using Android.Graphics;

[assembly: ExportRenderer(typeof(CustomWebView), typeof(WebViewRenderer))]
namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
       
        public CustomWebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null) return;
            Control?.SetWebViewClient(new CustomWebViewClient());
        }
    }
}
