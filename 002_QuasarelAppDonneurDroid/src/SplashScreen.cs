/*
 * Starts MainActivity at launch and sorts any incoming link on the way. A URI that starts with the
 * configured login or logout return URL is stored in App.AuthDeeplinkUrl for the auth flow. Any
 * other URI, or a "deeplink" extra from a notification tap, is handed to MainActivity as a
 * "deeplink" extra.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Quasarel.AppDonneur.Core;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using System;
using Xamarin.Forms.Platform.Android;

namespace Quasarel.AppDonneur.Droid
{
    /// <summary>
    /// Launcher and "quasarel" deep-link entry point. NoHistory keeps it off the back stack, so Back
    /// from MainActivity never returns here.
    /// </summary>
    [Activity(Icon = "@drawable/icon", Theme = "@style/Theme.Splash",
        MainLauncher = true, NoHistory = true
        , LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, DataScheme = "quasarel", DataHost = "*", Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable })]
    public class SplashScreen : FormsAppCompatActivity
    {

        private static string _tag = "Quasarel.AppDonneur.Droid.SplashScreen";

        public SplashScreen()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Log.Info(_tag, $"SplashScreen.OnCreate(), Intent?.Data='{Intent?.Data?.ToString()}'");
            var intent = new Intent(this, typeof(MainActivity));

            string notificationDeeplink = null;
            if (Intent.Data != null)
            {
                string uri = Intent.Data.ToString();
                // Return URLs are matched by prefix, so a URL with extra path or query parts after
                // the configured value still counts.
                if (uri.StartsWith(AppConfig.ClassicUserAuthLoginReturnUrl) || uri.StartsWith(AppConfig.ClassicUserAuthLogoutReturnUrl))
                {
                    App.AuthDeeplinkUrl = Intent.Data.ToString();
                }
                else
                {
                    notificationDeeplink = uri;
                }

            }
            // Checked after the URI, so a "deeplink" extra wins over a non-auth URI when both are
            // present.
            if (Intent.Extras != null && Intent.Extras.ContainsKey("deeplink"))
            {
                notificationDeeplink = Intent.GetStringExtra("deeplink");
            }

            // An auth return URL alone leaves this null, so MainActivity starts without a deeplink
            // extra.
            if (!string.IsNullOrEmpty(notificationDeeplink))
            {
                Log.Debug(_tag, $"SplashScreen.OnCreate() deeplink='{notificationDeeplink}'");
                intent.PutExtra("deeplink", notificationDeeplink);
            }
            StartActivity(intent);
            Log.Debug(_tag, $"SplashScreen.OnCreate() finished !");
        }
    }
}
