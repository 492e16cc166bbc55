/*
 * Reacts to Firebase instance ID token refreshes by calling the notification service from
 * App.Container, and offers static helpers that check for Google Play services and, on API 26 or
 * later, create the app's notification channel. InitializePlayServices creates nothing when Play
 * services are missing or the device is older.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Autofac;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Firebase.Iid;

namespace Quasarel.AppDonneur.Droid.Services
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "FirebaseIIDService";

        public override void OnTokenRefresh()
        {

            App.Container.Resolve<IFirebaseNotificationService>().OnRegistrationTokenRefresh();

        }

        public static bool IsPlayServicesAvailable(Context context)
        {

            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
            if (resultCode != ConnectionResult.Success)
            {
                // Any result code other than Success makes the method return false.
                GoogleApiAvailability.Instance.IsUserResolvableError(resultCode);
                return false;
            }
            return true;
        }

        public static void InitializePlayServices(Context context)
        {

            if (IsPlayServicesAvailable(context))
            {
                // Notification channel for API 26+ 
                 
                if ((int)Build.VERSION.SdkInt < 26)
                    return;

                // Notifications must name this channel id to post into it; creating a channel
                // whose id already exists only updates its name and description.
                NotificationChannel channel = new NotificationChannel(
                    "quasarel_notification_channel",
                    "FCM Notifications",
                    NotificationImportance.Default
                )
                {
                    Description = "Firebase Cloud Messages appear in this channel"
                };

                NotificationManager manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                manager.CreateNotificationChannel(channel);

            }
        }
    }
}
