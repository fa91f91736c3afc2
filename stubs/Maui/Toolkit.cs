// Stand-in for CommunityToolkit.Maui (toasts and snackbars, each written as one line to standard output)
// and for Plugin.Maui.ScreenSecurity (there is no screen to protect here: it accepts the call).
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged; the toolkit registers its services and handlers here.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public class SnackbarOptions
    {
        public Color? BackgroundColor { get; set; }
        public Color? TextColor { get; set; }
        public Color? ActionButtonTextColor { get; set; }
        public Microsoft.Maui.CornerRadius CornerRadius { get; set; }
    }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }

    public interface ISnackbar
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        string text = "";

        /// <summary>
        /// Duration and text size are ignored; the toolkit uses them for how long and how large the
        /// toast shows.
        /// </summary>
        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) => new Toast { text = message };

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine($"Toast: {text}");
            return Task.CompletedTask;
        }
    }

    public class Snackbar : ISnackbar
    {
        string text = "", actionButtonText = "";
        TimeSpan duration;
        DateTime shownUntil;
        static Snackbar? last;

        // The snackbar on the screen (the last one shown, until its duration ends), whose action the Device's `snack` presses.
        public static Snackbar? Last => last is not null && DateTime.UtcNow < last.shownUntil ? last : null;
        public Action? Action { get; private set; }

        /// <summary>
        /// Visual options are ignored, so colors and corner radius change nothing.
        /// </summary>
        public static ISnackbar Make(string message, Action? action = null, string actionButtonText = "OK", TimeSpan? duration = null, SnackbarOptions? visualOptions = null) =>
            new Snackbar { text = message, Action = action, actionButtonText = actionButtonText, duration = duration ?? TimeSpan.FromSeconds(3) };

        public Task Show(CancellationToken token = default)
        {
            last = this;
            shownUntil = DateTime.UtcNow + duration;
            Console.WriteLine($"Snackbar: {text}" + (Action is null ? "" : $" [{actionButtonText}]"));
            return Task.CompletedTask;
        }
    }

    public static class SnackbarVisualElementExtensions
    {
        public static Task DisplaySnackbar(this VisualElement element, string message, Action? action = null, string actionButtonText = "OK", TimeSpan? duration = null, SnackbarOptions? visualOptions = null, CancellationToken token = default) =>
            Snackbar.Make(message, action, actionButtonText, duration, visualOptions).Show(token);
    }
}

namespace Plugin.Maui.ScreenSecurity
{
    public class ScreenSecurity
    {
        public static ScreenSecurity Default { get; } = new();

        public void ActivateScreenSecurityProtection() { }
    }
}
