/*
 * A separate WebView subtype with no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {
        }

    }
}
