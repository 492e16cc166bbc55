/*
 * Supplies the Firebase instance ID registration token and keeps a readable text dump of the
 * latest received message. The messaging service calls SaveLastNotificationContent on each
 * incoming message, and it overwrites a static property, so only the latest message is kept and
 * every instance shares it. GetLastNotificationContent returns that text, which is null until a
 * message has arrived.
 */
using Firebase.Iid;
using Xamarin.Forms;
using Quasarel.AppDonneur.Droid.Services;
using Quasarel.AppDonneur.Core.Services.Contracts;
using System.Threading.Tasks;
using Firebase.Messaging;

namespace Quasarel.AppDonneur.Droid.Services
{
    public class FirebaseNotificationService : IFirebaseNotificationService
    {
        static internal string LastNotificationContent { get; private set; }
        public async Task<string> GetRegistrationToken()
        {
            // Reads the token inside Task.Run so the calling thread is not held while Firebase
            // returns it.
            var instance = await Task.Run(() => {
                return FirebaseInstanceId.Instance.Token;
            });
            return instance;
        }


        public void Init()
        {

        }

        /// <summary>
        /// Callers cannot await this method because it returns void, and the fetched token stays in
        /// a local variable.
        /// </summary>
        public async void OnRegistrationTokenRefresh()
        {
            var instance = await GetRegistrationToken();
        }

        internal static void SaveLastNotificationContent(RemoteMessage message)
        {
            var content = string.Empty;

            // This assignment replaces the empty start value; the header lines come first,
            // followed by either 'null' or the message fields.
            content = $"\n------------------------------------------";
            content += $"\nLast notification recieved : \n";
            content += $"\n------------RemoteMessage----------------\n";

            if (message == null)
            {
                content += $"\n'null'";
            }
            else
            {
               
                content = content + $"\nFrom : {message.From}";
                content = content + $"\nMessageId : {message.MessageId}";
                content = content + $"\nMessageType : {message.MessageType}";
                content = content + $"\nSentTime: {message.SentTime}";
                content = content + $"\nTo : {message.To}";
                content = content + $"\nTtl : {message.Ttl}";
                

                // Data entries are written one per line as 'key' : 'value', in the dictionary's
                // key order.
                if (message.Data != null)
                {
                    content += $"\n-------------RemoteMessage.Data---------------\n";
                    
                    foreach (string key in message.Data.Keys)
                    {
                        content = content + $"\n'{key}' : '{message.Data[key]}'";
                    }
                }

                // The notification section appears only for messages with a notification payload;
                // Link may be null, so its ToString is null-conditional.
                var notification = message.GetNotification();
                if (notification != null)
                {
                    content += $"\n-------------Notification---------------\n";
                    
                    
                    content = content + $"\nBody : {notification.Body}";
                    content = content + $"\nBodyLocalizationKey : {notification.BodyLocalizationKey}";
                    content = content + $"\nClickAction : {notification.ClickAction}";
                    content = content + $"\nColor : {notification.Color}";
                    content = content + $"\nIcon : {notification.Icon}";
                    content = content + $"\nLink : {notification.Link?.ToString()}";
                    content = content + $"\nSound : {notification.Sound}";
                    content = content + $"\nTag : {notification.Tag}";
                    content = content + $"\nTitle : {notification.Title}";
                    content = content + $"\nTitleLocalizationKey : {notification.TitleLocalizationKey}";

                }
            }

            LastNotificationContent = content;
        }

        public string GetLastNotificationContent()
        {
            return LastNotificationContent;
        }
    }
}
