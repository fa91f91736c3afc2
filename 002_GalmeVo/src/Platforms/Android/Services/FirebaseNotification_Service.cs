/*
 * Android messaging service that stores the current push token in app preferences and turns each
 * received push into a local notification. OnMessageReceived takes the title and body from the
 * notification payload and passes them, with the data map, to SendNotification. SendNotification
 * builds an intent that opens MainActivity and carries every data pair as a string extra, then
 * shows the notification on MainActivity's channel.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using Microsoft.Maui.Storage;
using System.Collections.Generic;
using System.Linq;

namespace GalmeVo.Platforms.Android.Services
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseNotification_Service : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            // Once this runs, the DeviceToken preference holds the newest token that Firebase has
            // issued.
            if (Preferences.ContainsKey("DeviceToken"))
            {
                Preferences.Remove("DeviceToken");
            }
            Preferences.Set("DeviceToken", token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            RemoteMessage.Notification notification = message.GetNotification();

            SendNotification(notification.Body, notification.Title, message.Data);
        }

        private void SendNotification(string messageBody, string title, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop together with SingleTop reuses a MainActivity instance already in the task
            // instead of stacking a new copy on top of it.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            foreach (var key in data.Keys)
            {
                string value = data[key];
                intent.PutExtra(key, value);
            }


            // The fixed MainActivity.NotificationID serves as both the request code and the
            // notification id, so each new push replaces the one shown before. OneShot lets the
            // intent fire only once, and Immutable stops others from changing it.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NotificationID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
            // AutoCancel dismisses the notification when it is tapped. The priority setting
            // applies on devices that predate notification channels; on newer devices the
            // channel's importance applies instead.
            var builder = new NotificationCompat.Builder(this, MainActivity.Channel_ID)
                .SetContentTitle(title)
                .SetSmallIcon(Resource.Mipmap.appicon)
                .SetContentText(messageBody)
                .SetChannelId(MainActivity.Channel_ID)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .SetPriority((int)NotificationPriority.Max);

            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(this);
            notificationManager.Notify(MainActivity.NotificationID, builder.Build());

        }
    }
}
