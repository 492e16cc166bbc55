/*
 * Restarts the notification service after the device boots, including locked direct-boot and
 * quick-boot power-on broadcasts, and marks that start with a BootCompleted extra set to true.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.Content;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Droid.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Android.OS.Build;

namespace Quasarel.AppDonneur.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = true, Exported = true, DirectBootAware = true)]
    [IntentFilter(new[] {
        Intent.ActionBootCompleted,
        Intent.ActionLockedBootCompleted,
        "android.intent.action.QUICKBOOT_POWERON",
        "com.htc.intent.action.QUICKBOOT_POWERON"})]
    public class BootCompletedBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var serviceIntent = new Intent(context, typeof(LocalNotificationService));

            serviceIntent.PutExtra("BootCompleted", true);

            var firebaseIntent = new Intent(context, typeof(FirebaseCloudMessagingService));

            // Below Android 8.0 both services start as plain services; from 8.0 on, only the
            // notification service is started, and as a foreground service, which must then call
            // StartForeground promptly.
            if (VERSION.SdkInt < BuildVersionCodes.O)
            {
                context.StartService(serviceIntent);
                context.StartService(firebaseIntent);
            }
            else
                context.StartForegroundService(serviceIntent);
        }
    }
}
