// Stand-in for the Android and AndroidX bindings, Firebase's, MAUI's Android entry classes and the Resource
// class that the Android build generates. The Device (stubs/Device) plays Android: it creates the application
// and the activity, and hands Firebase's tokens and messages to the service. A posted notification and an
// analytics event each write one line to standard output.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }
}

namespace Android.OS
{
    public enum BuildVersionCodes { O = 26 }

    // The phone that the Device plays runs Android 14 (API 34).
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)34;
        }
    }

    public class Bundle
    {
        internal readonly Dictionary<string, string> Values = new();

        public void PutString(string key, string value) => Values[key] = value;
    }
}

namespace Android.Content
{
    public class Context { }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, SingleTop = 0x20000000 }

    public class Intent
    {
        public Intent(Context context, Type type) => Type = type;
        internal Type Type { get; }

        /// <summary>
        /// Flags and extras are dropped here, while Android's Intent keeps them for the activity it
        /// starts.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, string value) => this;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Landscape = 0, Portrait = 1 }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { Fullscreen = 1024 }

    public class Window
    {
        public void AddFlags(WindowManagerFlags flags) { }

        public void ClearFlags(WindowManagerFlags flags) { }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
    }

    public class Activity : Context
    {
        public Android.Views.Window? Window { get; } = new();
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle? savedInstanceState) { }

        // What Android's framework calls when it starts the activity.
        public void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);
    }

    public class Service : Context { }

    public enum NotificationImportance { Default = 3 }

    public enum NotificationPriority { Max = 2 }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000, OneShot = 0x40000000 }

    public class NotificationChannel
    {
        /// <summary>
        /// Only the id is kept, while Android also keeps the name and importance shown in the app's
        /// notification settings.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) => Id = id;
        public string Id { get; }
    }

    public class Notification
    {
        internal string? Title, Text, ChannelId;
        internal PendingIntent? ContentIntent;
    }

    public class PendingIntent
    {
        internal Intent Intent { get; private init; } = null!;

        /// <summary>
        /// Request code and flags are ignored here; on Android they decide how the pending intent
        /// is matched and used.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new() { Intent = intent };
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new();

            public Builder(Context context, string channelId) => notification.ChannelId = channelId;

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// This setter and the auto-cancel and priority setters below record nothing, while
            /// Android uses them for the icon, for dismissal on tap and for how the notification is
            /// shown.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetChannelId(string channelId) { notification.ChannelId = channelId; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetPriority(int priority) => this;
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        static readonly HashSet<string> channels = new();

        public static NotificationManagerCompat From(Context context) => new();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels) channels.Add(channel.Id);
        }

        // As on Android 8 and later, a notification to a channel that was never created is not posted.
        public void Notify(int id, Notification notification)
        {
            lock (channels)
                if (!channels.Contains(notification.ChannelId!)) return;
            // The id is ignored here, so a second notification with the same id prints again,
            // where Android would replace the first.
            Console.WriteLine($"Notification: {notification.Title}: {notification.Text} (opens {notification.ContentIntent?.Intent.Type.Name})");
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(string title, string body, IDictionary<string, string> data) => (notification, Data) = (new Notification(title, body), data);

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification
        {
            internal Notification(string title, string body) => (Title, Body) = (title, body);
            public string Title { get; }
            public string Body { get; }
        }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics instance = new();
        Bundle defaults = new();

        public static FirebaseAnalytics GetInstance(Context? context) => instance;

        public void SetDefaultEventParameters(Bundle parameters) => defaults = parameters;

        public void LogEvent(string name, Bundle? parameters)
        {
            // Events are printed at once instead of being batched and uploaded as Firebase does; a
            // key in both the defaults and the event's parameters prints twice.
            var values = defaults.Values.Concat(parameters?.Values ?? new()).Select(p => $"{p.Key}={p.Value}");
            Console.WriteLine($"Analytics: {name} {string.Join(" ", values)}");
        }
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication : IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) { }

        public IServiceProvider Services { get; private set; } = null!;
        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public virtual void OnCreate()
        {
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    public class MauiAppCompatActivity : Activity
    {
        // Creates the window from the app and shows its page: a Shell opens its first item.
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            Platform.CurrentActivity = this;
            var page = IPlatformApplication.Current!.Application.CreateWindow(null).Page;
            if (page is Shell shell) shell.GoToAsync("//" + shell.Items[0].Route);
            else page.SendAppearing();
        }
    }
}

namespace GalmeVo
{
    // Stands in for the Resource class that the Android build generates from Resources/mipmap.
    public partial class Resource
    {
        public partial class Mipmap
        {
            public const int appicon = 0x7f0d0000;
        }
    }
}
