/*
 * Handles a scheduled alarm broadcast by rebuilding a LocalNotification from the JSON in the
 * intent and showing it. When the app's container exists and has an ILocalNotificationService
 * registered, that instance is used. Otherwise a new LocalNotificationService is created for this
 * one call.
 */
using Android.Content;
using Android.Util;
using Autofac;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Droid.Services;

namespace Quasarel.AppDonneur.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver")]
    public class ScheduledAlarmBroadcastReciever : BroadcastReceiver
    {
        private const string _tag = "Quasarel.AppDonneur.Droid.BroadcastReceivers.ScheduledAlarmBroadcastReciever";

        public override void OnReceive(Context context, Intent intent)
        {
            Log.Info(_tag, $"ScheduledAlarmBroadcastReciever OnReceive() !");

            // The extra's key is the type name, so the code that schedules the alarm must store
            // the serialized notification under that same key.
            var localNotificationJson = intent.GetStringExtra(nameof(LocalNotification));
            var notification = LocalNotification.DeserializeNotification(localNotificationJson);

            if (Core.App.Container is not null && Core.App.Container.IsRegistered<ILocalNotificationService>()
                && Core.App.Container.Resolve<ILocalNotificationService>() is ILocalNotificationService notificationService)
            {
                //if app is opened and ILocalNotificationService is registered in AppContainer as singleton resolve service and use it.
                Log.Debug(_tag, "ScheduledAlarmBroadcastReciever Show notification from App");

                notificationService.Show(notification);
            }
            else
            {
                Log.Debug(_tag, "ScheduledAlarmBroadcastReciever Show notification from Service");
                // Reached whenever the container is null or lacks the service, so the alarm still
                // results in a shown notification.
                new LocalNotificationService().Show(notification);
            }

            Log.Debug(_tag, $"ScheduledAlarmBroadcastReciever OnReceive() Finished !");
        }
    }
}
