/*
 * Main launcher activity that, on Android 8 (API 26) and later, registers a notification channel
 * with the id in Channel_ID; on those versions a notification sent to a channel that was never
 * created is not shown.
 */
using Android.App;
using Android.OS;
using AndroidX.Core.App;

namespace GalmeVo
{
    [Activity(MainLauncher = true)]
    public class MainActivity : MauiAppCompatActivity
    {
        internal static readonly string Channel_ID = "GalmeVo_Notification";
        internal static readonly int NotificationID = 101;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(Channel_ID, "GalmeVo Notifications", NotificationImportance.Default);
                NotificationManagerCompat.From(this).CreateNotificationChannel(channel);
            }
        }
    }
}
