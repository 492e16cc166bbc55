/*
 * Web view client that hands mailto links to the system through Device.OpenUri and returns true,
 * so the web view does not load them itself. Every other URL gets the default handling.
 */
using Android.Content;
using Android.Webkit;
using Xamarin.Forms;
using WebViewClient = Android.Webkit.WebViewClient;

namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomWebViewClient : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            var url = request?.Url?.ToString();

            if (url != null && url.StartsWith("mailto:"))
            {
                Device.OpenUri(new System.Uri(url));
                return true;
            }


            return base.ShouldOverrideUrlLoading(view, request);
        }
    }
}
