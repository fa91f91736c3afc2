// Stand-in for MAUI Essentials (Storage, ApplicationModel, Networking, Devices, Accessibility): the phone's
// storage is held for the life of the process; the Device switches the network and hands the file picker a file.
using System.Collections.Concurrent;
using Microsoft.Maui.Controls;

namespace Microsoft.Maui.Storage
{
    public static class SecureStorage
    {
        static readonly ConcurrentDictionary<string, string> store = new();

        public static Task SetAsync(string key, string value)
        {
            store[key] = value;
            return Task.CompletedTask;
        }

        public static Task<string?> GetAsync(string key) => Task.FromResult(store.TryGetValue(key, out var value) ? value : null);

        public static void RemoveAll() => store.Clear();
    }

    public static class Preferences
    {
        static readonly ConcurrentDictionary<string, string> store = new();

        public static bool ContainsKey(string key) => store.ContainsKey(key);

        public static string Get(string key, string defaultValue) => store.GetValueOrDefault(key, defaultValue);

        public static void Set(string key, string value) => store[key] = value;

        public static void Remove(string key) => store.TryRemove(key, out _);

        public static void Clear() => store.Clear();
    }

    public class FilePickerFileType
    {
        public static FilePickerFileType Images { get; } = new();
    }

    public class PickOptions
    {
        public string? PickerTitle { get; set; }
        public FilePickerFileType? FileTypes { get; set; }
    }

    public class FileResult
    {
        readonly string fullPath;

        public FileResult(string fullPath) => this.fullPath = fullPath;

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(fullPath));
    }

    public class FilePicker
    {
        public static FilePicker Default { get; } = new();

        // The file that the next pick returns; without one the pick is cancelled.
        public static string? NextFile { get; set; }

        /// <summary>
        /// Options are ignored, unlike MAUI, which shows PickerTitle and limits the choice to
        /// FileTypes.
        /// </summary>
        public Task<FileResult?> PickAsync(PickOptions? options = null)
        {
            var file = NextFile;
            NextFile = null;
            return Task.FromResult(file is null ? null : new FileResult(file));
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class AppInfo
    {
        /// <summary>
        /// MAUI reads the app package's version; this gives the major.minor assembly version of the
        /// current Application, or empty without one.
        /// </summary>
        public static string VersionString => Application.Current?.GetType().Assembly.GetName().Version?.ToString(2) ?? "";
    }

    public static class Platform
    {
        public static Android.App.Activity? CurrentActivity { get; internal set; }
    }

    // The stand-in has no UI thread of its own: the work runs on the caller's thread.
    public static class MainThread
    {
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
    }

    public class Connectivity : IConnectivity
    {
        public static IConnectivity Current { get; } = new Connectivity();

        public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }
}

namespace Microsoft.Maui.Devices
{
    public enum DisplayOrientation { Unknown, Portrait, Landscape }
}

namespace Microsoft.Maui.Accessibility
{
    public static class SemanticScreenReader
    {
        /// <summary>
        /// MAUI passes the text to the platform screen reader; this only writes it to standard
        /// output.
        /// </summary>
        public static void Announce(string text) => Console.WriteLine($"Screen reader: {text}");
    }
}
