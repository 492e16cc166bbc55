/*
 * Receives Firebase Cloud Messaging messages, has FirebaseNotificationService record a text dump
 * of each, and shows each as a local notification through the service resolved from App.Container.
 * The notification's title and body, plus an optional "deeplink" data entry, become a
 * LocalNotification, so App.Container must be built before messages arrive.
 */
using Android.Util;
using AndroidX.Core.Content;
using Autofac;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Firebase.Messaging;
using Quasarel.AppDonneur.Core.Models;

namespace Quasarel.AppDonneur.Droid.Services
{
    [Android.App.Service(Exported = true)]
    [Android.App.IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseCloudMessagingService : FirebaseMessagingService
    {
        internal static readonly int NOTIFICATION_ID = 100;
        const string TAG = "FirebaseMsgService";

        public override void OnMessageReceived(RemoteMessage message)
        {

            Log.Info(TAG, "FCM Message Received!");

            FirebaseNotificationService.SaveLastNotificationContent(message);

            var notification = GenerateNotification(message);

            App.Container.Resolve<ILocalNotificationService>().Show(notification);
            base.OnMessageReceived(message);
        }

        private LocalNotification GenerateNotification(RemoteMessage message)
        {
            var notificationContent = message?.GetNotification();
            string deeplink = null;
            // A message without a notification payload gives a null title and content, and the
            // deeplink stays null unless the data map has that key.
            if (message?.Data != null && message.Data.ContainsKey("deeplink"))
            {
                deeplink=message.Data["deeplink"];
            }

            var locatNotification = new LocalNotification
            {
                Title = notificationContent?.Title,
                Content = notificationContent?.Body,
                DeepLink = deeplink
                
            };
            return locatNotification;
        }
    }
}
