/*
 * Schedules and shows local notifications, and restores scheduled ones after a device restart.
 * Future notifications are added to an in-memory list, saved to the default shared preferences and
 * registered with AlarmManager as a broadcast to ScheduledAlarmBroadcastReciever, which carries
 * the serialized notification. Notifications that are already due are posted at once and never
 * stored. Each instance reloads, deduplicates and re-saves the list in its constructor, so the
 * shared preferences, not the list, are the state that instances share. On a start intent flagged
 * as a boot, every stored entry is passed through Show again.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Preferences;
using AndroidX.Core.App;
using Android.Util;
using Quasarel.AppDonneur.Core.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Droid.BroadcastReceivers;

namespace Quasarel.AppDonneur.Droid.Services
{
    /// <summary>
    /// Runs in its own named process, so its in-memory fields are separate from those of any
    /// instance in the main app process.
    /// </summary>
    [Service(Enabled = true, Exported = true, Process = ":quasarel_appdonneur_notification_service_process")]
    public class LocalNotificationService : Service, ILocalNotificationService
    {
        private const string _tag = "quasarel_appdonneur_notification_service_process";

        private string _packageName
        {
            get
            {
                return Application.Context.PackageName;
            }
        }

        private NotificationManager _manager
        {
            get
            {
                return (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            }
        }

        /// <summary>
        /// Each stored notification uses keys built from this prefix plus its list index, e.g.
        /// "NotificationListKey0Id". The count key holds how many indexes to read back.
        /// </summary>
        const string _key = "NotificationListKey";
        const string _keyCount = "NbNotification";
        internal const string ChannelId = "quasarel_notification_channel";

        /// <summary>
        /// Holds only scheduled (future) notifications; it mirrors what
        /// SaveNotificationToSharedPreferences writes.
        /// </summary>
        private List<LocalNotification> _notificationsList = new List<LocalNotification>();
        /// <summary>
        /// Makes Init load from preferences at most once per instance; a second load would append
        /// duplicates to the list.
        /// </summary>
        private bool _isInit = false;
        public const string LocalNotificationKey = "LocalNotification";

        /// <summary>
        /// The stored list is loaded as soon as the object exists, so Cancel and
        /// ReSendNotificationAtReboot work on it without a separate setup call.
        /// </summary>
        public LocalNotificationService()
        {
            Init();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Info(_tag, "LocalNotificationService OnStartCommand called (quasarel_appdonneur_notification_service_process).");
            // A sticky service can be restarted with a null intent, so a missing intent or extra
            // counts as "not a reboot".
            bool isReboot = intent?.GetBooleanExtra("BootCompleted", false) ?? false;

            Log.Debug(_tag, string.Format("LocalNotificationService OnStartCommand isReboot={0} (quasarel_appdonneur_notification_service_process).", isReboot));

            if (isReboot)
            {
                ReSendNotificationAtReboot();
            }

            Log.Info(_tag, "LocalNotificationService OnStartCommand finished ! (quasarel_appdonneur_notification_service_process).");

            // Sticky asks the system to recreate the service after it is killed.
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            return null; // Not a bound service
        }

        public void Show(LocalNotification notification)
        {
            Log.Info(_tag, string.Format("LocalNotificationService Show notification?.Id={0} (quasarel_appdonneur_notification_service_process).", notification?.Id));

            // Compared with local DateTime.Now, so ShowDate is treated as local time (see
            // NotifyTimeInMilliseconds).
            if (notification.ShowDate > DateTime.Now)
            {
                _notificationsList.Add(notification);

                SaveNotificationToSharedPreferences();

                ShowScheduledinternal(notification);
            }
            else
            {
                ShowNowInternal(notification);
            }
        }

        /// <summary>
        /// Undoes both paths of Show: the pending alarm and any posted notification with this id,
        /// then drops the entry from the stored list.
        /// </summary>
        public void Cancel(int id)
        {
            // The intent must match the one built in ShowScheduledinternal (same receiver, action
            // and request code) for AlarmManager.Cancel to find the alarm.
            var intent = CreateIntent(id);

            var pendingIntent = PendingIntent.GetBroadcast(Application.Context, id, intent, GetPendingIntentFLags(PendingIntentFlags.CancelCurrent));

            AlarmManager alarmManager = GetAlarmManager();

            alarmManager.Cancel(pendingIntent);

            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Application.Context);
            notificationManager.Cancel(id);

            // Removes every entry with this id, not just the first one.
            _notificationsList.RemoveAll(ln => ln.Id == id);

            SaveNotificationToSharedPreferences();
        }

        /// <summary>
        /// Replays stored notifications after a restart. For each entry, Show reschedules it if its
        /// date is still ahead, or posts it at once if the date has passed, in which case it is not
        /// stored again.
        /// </summary>
        public void ReSendNotificationAtReboot()
        {
            Log.Info(_tag, "LocalNotificationService ReSendNotificationAtReboot (quasarel_appdonneur_notification_service_process).");

            Init();

            Log.Debug(_tag, string.Format("LocalNotificationService ReSendNotificationAtReboot _notificationsList?.Count={0} (quasarel_appdonneur_notification_service_process).", _notificationsList?.Count));

            if (_notificationsList != null)
            {
                // Iterates over a copy because each entry is removed from _notificationsList and
                // may be re-added by Show inside the loop.
                var notifications = _notificationsList.ToList();

                for (int i = 0; i < notifications.Count; i++)
                {
                    var notification = notifications[i];

                    Log.Debug(_tag, string.Format("LocalNotificationService ReSendNotificationAtReboot treating notification notification?.Id={0} (quasarel_appdonneur_notification_service_process).", notification?.Id));

                    if (notification.ShowDate <= DateTime.Now)
                    {
                        Log.Debug(_tag, string.Format("LocalNotificationService ReSendNotificationAtReboot removing notification notification?.Id={0} (quasarel_appdonneur_notification_service_process).", notification?.Id));
                    }

                    // Removing first keeps Show from adding a second copy of a future
                    // notification.
                    _notificationsList.Remove(notification);

                    Show(notification);
                }

                SaveNotificationToSharedPreferences();
            }

            Log.Debug(_tag, "LocalNotificationService ReSendNotificationAtReboot finished !");
        }
        
        /// <summary>
        /// Loads the list, clears id 0 through Cancel (alarm, posted notification and list
        /// entries), then keeps one entry for each id and saves the result.
        /// </summary>
        public void Init()
        {
            Log.Info(_tag, string.Format("LocalNotificationService Init() _isInit={0} (quasarel_appdonneur_notification_service_process).", _isInit));

            if (!_isInit)
            {
                LoadNotificationFromSharedPreferences();
                Cancel(0);

                // Keeps the last entry for each id in list order. For example, ids [3, 5, 3]
                // become [second 3, 5].
                _notificationsList = _notificationsList.GroupBy(n => n.Id).Select(x => x.Last()).ToList();
                SaveNotificationToSharedPreferences();

                _isInit = true;
            }

            Log.Debug(_tag, string.Format("LocalNotificationService Init() Finished !.", _isInit));
        }
        
        /// <summary>
        /// Writes the count and then five string keys for each entry. Keys at indexes past the new
        /// count are not removed; they are ignored because loading stops at the count.
        /// </summary>
        private void SaveNotificationToSharedPreferences()
        {
            Log.Info(_tag, "LocalNotificationService SaveNotificationToSharedPreferences (quasarel_appdonneur_notification_service_process).");
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            ISharedPreferencesEditor editor = prefs.Edit();

            editor.PutInt(_keyCount, _notificationsList.Count);

            Log.Debug(_tag, string.Format("LocalNotificationService SaveNotificationToSharedPreferences _notificationsList?.Count={0} (quasarel_appdonneur_notification_service_process).", _notificationsList?.Count));

            for (int i = 0; i < _notificationsList.Count; i++)
            {
                var notification = _notificationsList[i];
                string notificationKey = string.Format("{0}{1}", _key, i);

                var @params = notification.GetParams();
                var keys = GetNotificationKeys(notificationKey);

                for (int j = 0; j < @params.Count; j++)
                {
                    // The j-th value from GetParams goes under the j-th key from
                    // GetNotificationKeys, so both orders must agree with what the
                    // LocalNotification(params) constructor reads.
                    editor.PutString(keys.ElementAt(j), @params.ElementAt(j));
                }
            }

            editor.Apply();

            Log.Debug(_tag, "LocalNotificationService SaveNotificationToSharedPreferences finished !");
        }

        /// <summary>
        /// Appends to the current list rather than replacing it; Init relies on calling it once.
        /// </summary>
        private void LoadNotificationFromSharedPreferences()
        {
            Log.Info(_tag, "LocalNotificationService LoadNotificationFromSharedPreferences(quasarel_appdonneur_notification_service_process).");

            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);

            Log.Debug(_tag, string.Format("LocalNotificationService LoadNotificationFromSharedPreferences (prefs != null)={0} (quasarel_appdonneur_notification_service_process).", prefs != null));

            if (prefs != null)
            {
                // Defaults to 0 when nothing was saved, which loads nothing.
                var notificationCount = prefs.GetInt(_keyCount, 0);

                Log.Debug(_tag, string.Format("LocalNotificationService LoadNotificationFromSharedPreferences notificationCount={0} (quasarel_appdonneur_notification_service_process).", notificationCount));

                for (int i = 0; i < notificationCount; i++)
                {
                    string notificationKey = string.Format("{0}{1}", _key, i);
                    var keys = GetNotificationKeys(notificationKey);

                    var @params = new List<string>(keys.Count);

                    for (int j = 0; j < keys.Count; j++)
                    {
                        // A missing key yields null for that value.
                        @params.Add(prefs.GetString(keys.ElementAt(j), null));
                    }

                    _notificationsList.Add(new LocalNotification(@params));
                }
            }
        }

        public void Show(LocalNotification[] notifications)
        {
            if (notifications != null && notifications.Any())
            {
                foreach (var notification in notifications)
                {
                    Show(notification);
                }
            }
        }

        public void Cancel(int[] ids)
        {
            if (ids != null && ids.Any())
            {
                foreach (var id in ids)
                {
                    Cancel(id);
                }
            }
        }

        /// <summary>
        /// Returns the key names in a fixed order: Id, Title, Content, ShowDate, DeepLink.
        /// </summary>
        private ICollection<string> GetNotificationKeys(string notificationKey)
        {
            var keys = new List<string>();

            var keyId = notificationKey + "Id";
            var keyTitle = notificationKey + "Title";
            var keyContent = notificationKey + "Content";
            var keyShowDate = notificationKey + "ShowDate";
            var keyDeepLink = notificationKey + "DeepLink";

            keys.Add(keyId);
            keys.Add(keyTitle);
            keys.Add(keyContent);
            keys.Add(keyShowDate);
            keys.Add(keyDeepLink);

            return keys;
        }

        /// <summary>
        /// Uses the notification id as the PendingIntent request code and CancelCurrent, so
        /// scheduling the same id again replaces the earlier alarm and extras.
        /// </summary>
        private void ShowScheduledinternal(LocalNotification localNotification)
        {
            var intent = CreateIntent(localNotification.Id);

            var localNotificationStr = localNotification.Serialize();
            intent.PutExtra(LocalNotificationKey, localNotificationStr);

            var pendingIntent = PendingIntent.GetBroadcast(Application.Context, localNotification.Id, intent, GetPendingIntentFLags(PendingIntentFlags.CancelCurrent));

            long triggerFromTimeInMilliseconds = NotifyTimeInMilliseconds(localNotification.ShowDate);

            AlarmManager alarmManager = GetAlarmManager();

            // RtcWakeup fires at a wall-clock UTC time and can wake the device.
            alarmManager.Set(AlarmType.RtcWakeup, triggerFromTimeInMilliseconds, pendingIntent);
        }

        /// <summary>
        /// Posts the notification immediately with a big-text style. Tapping it opens the launcher
        /// activity with the deep link as an extra.
        /// </summary>
        private void ShowNowInternal(LocalNotification localNotification)
        {
            var bigTextStyle = new Notification.BigTextStyle();
            bigTextStyle.BigText(localNotification.Content);

            //Summary 
            bigTextStyle.SetSummaryText(localNotification.Title);

            // The channel constructor only exists from API 26; older versions use the channel-less
            // builder.
            var builder = (int)Build.VERSION.SdkInt >= 26 ? new Notification.Builder(Application.Context, ChannelId) : new Notification.Builder(Application.Context);

            builder.SetContentTitle(localNotification.Title);
            builder.SetContentText(localNotification.Content);
            builder.SetAutoCancel(true);
            builder.SetSmallIcon(Resource.Drawable.FCMNotificationIcon);
            builder.SetStyle(bigTextStyle);

            if ((int)Build.VERSION.SdkInt >= 26)
            {

                /************************
                * FOR OREO (API 26 or >)
                ************************/

                #region NotificationChannel

                var notificationChannelId = $"{_packageName}.general";
                // Creates or refreshes the "{package}.general" channel. SetChannelId below then
                // overrides the ChannelId passed to the builder.
                var notificationChannel = new NotificationChannel(notificationChannelId, "General", NotificationImportance.Default);
                _manager.CreateNotificationChannel(notificationChannel);

                builder.SetChannelId(notificationChannelId);

                #endregion
            }

            // build your TaskStackBuilder
            var intent = GetIntentFromNotification(localNotification);
            var stackBuilder = global::AndroidX.Core.App.TaskStackBuilder.Create(Application.Context);
            stackBuilder.AddNextIntent(intent);

            // create your pending intent from the task stack builder
            var pendingIntent = (PendingIntent)stackBuilder.GetPendingIntent(localNotification.Id, (int)GetPendingIntentFLags(PendingIntentFlags.UpdateCurrent));

            builder.SetContentIntent(pendingIntent);

            // Posting with an id that is already shown replaces that notification.
            _manager.Notify(localNotification.Id, builder.Build());
        }

        private Intent GetIntentFromNotification(LocalNotification localNotification)
        {
            var intent = GetLauncherActivity();
            intent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);
            intent.PutExtra("deeplink", localNotification.DeepLink);

            return intent;
        }

        private AlarmManager GetAlarmManager()
        {
            var alarmManager = Application.Context.GetSystemService(AlarmService) as AlarmManager;
            return alarmManager;
        }

        /// <summary>
        /// Returns milliseconds since the Unix epoch in UTC, as AlarmManager expects. Local or
        /// unspecified times are converted to UTC first. For example, 1970-01-01 00:00:01 UTC gives
        /// 1000.
        /// </summary>
        private long NotifyTimeInMilliseconds(DateTime notifyTime)
        {
            var utcTime = TimeZoneInfo.ConvertTimeToUtc(notifyTime);
            // Seconds from DateTime.MinValue to 1970-01-01 (62135596800), subtracted to shift .NET
            // ticks onto the Unix epoch.
            var epochDifference = (new DateTime(1970, 1, 1) - DateTime.MinValue).TotalSeconds;

            var utcAlarmTimeInMillis = utcTime.AddSeconds(-epochDifference).Ticks / TimeSpan.TicksPerMillisecond;
            return utcAlarmTimeInMillis;
        }

        /// <summary>
        /// The action includes the id, e.g. "LocalNotifierIntent7", so intents for different ids
        /// never compare equal.
        /// </summary>
        private Intent CreateIntent(int id)
        {
            return new Intent(Application.Context, typeof(ScheduledAlarmBroadcastReciever))
                .SetAction("LocalNotifierIntent" + id.ToString());
        }

        public static Intent GetLauncherActivity()
        {
            var packageName = Application.Context.PackageName;
            return Application.Context.PackageManager.GetLaunchIntentForPackage(packageName);
        }

        /// <summary>
        /// From Android 12 (S), a PendingIntent must declare its mutability. For example,
        /// CancelCurrent stays CancelCurrent on API 30 but becomes CancelCurrent | Mutable on API
        /// 31.
        /// </summary>
        private PendingIntentFlags GetPendingIntentFLags(PendingIntentFlags otherFlags)
        {
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.S)
            {
                return otherFlags;
            }
            return otherFlags | PendingIntentFlags.Mutable;
        }
    }
}
