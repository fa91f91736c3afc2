using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.Runtime;
using GalmeVo.Pages;
using GalmeVo.Stubs.Server;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalmeVo.Tests;

// Plays the phone for the tests as stubs/Device does: the portal server's stand-in on a free loopback port,
// the app started as Android starts it, and the screen (standard output) kept to be read.
static class Phone
{
    /// <summary>
    /// A user name is country code 91 followed by the ten-digit mobile number.
    /// </summary>
    public const string Asha = "919800000001", Ravi = "919800000002", Meena = "919800000003", Sunil = "919800000004";
    static readonly StringBuilder output = new();
    /// <summary>
    /// Reads lock the same object this synchronized writer locks on each write, so Screen never
    /// sees a half-written line.
    /// </summary>
    static readonly TextWriter screen = TextWriter.Synchronized(new StringWriter(output));
    public static readonly string BaseUrl;

    static Phone()
    {
        // Started once for the whole run. Tests run one at a time, so they share it.
        BaseUrl = PortalServer.StartAsync().GetAwaiter().GetResult().BaseUrl;
        // Set before any Start, so every app start sees the server address.
        Environment.SetEnvironmentVariable("GALMEVO_BASE_URL", BaseUrl);
        // Alerts, toasts and other printed lines all land in Screen.
        Console.SetOut(screen);
    }

    public static string Screen
    {
        get { lock (screen) return output.ToString(); }
    }

    public static Page Shown => Shell.Current!.CurrentPage!;
    public static IServiceProvider AppServices => IPlatformApplication.Current!.Services;

    public static T Vm<T>() => (T)Shown.BindingContext!;

    /// <summary>
    /// Works only on pages with a private WebView1 field.
    /// </summary>
    public static string WebText() => ((WebView)Shown.GetType().GetField("WebView1", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(Shown)!).Text;

    // Starts the app as Android does, on a phone whose storage is cleared first unless fresh is false.
    public static void Start(bool fresh = true)
    {
        if (fresh)
        {
            SecureStorage.RemoveAll();
            Preferences.Clear();
        }
        ((Connectivity)Connectivity.Current).NetworkAccess = NetworkAccess.Internet;
        // Clears the screen, so the asserts read only this start's output.
        lock (screen) output.Clear();
        new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
        new MainActivity().PerformCreate(null);
        // Waits until Home opens or the stored-session check ends.
        Until(() => Shown is not LoginPage || !Vm<LoginPageViewModel>().IsChkLogin);
        Thread.Sleep(100);
    }

    public static void Until(Func<bool> condition)
    {
        // Polls every 20 ms for up to 10 s. A timeout carries the screen text.
        for (var end = DateTime.UtcNow.AddSeconds(10); !Try(condition); Thread.Sleep(20))
            if (DateTime.UtcNow > end) throw new TimeoutException(Screen);
    }

    static bool Try(Func<bool> condition)
    {
        // A throwing condition, such as reading a view model before the page changes, counts as
        // not yet true.
        try { return condition(); }
        catch (Exception) { return false; }
    }

    public static async Task SignIn(string userName, string password)
    {
        var login = Vm<LoginPageViewModel>();
        login.UserName = userName;
        login.Password = password;
        await login.ClickSignInCommand.ExecuteAsync(null);
    }

    public static async Task SignInByOtp(string mobileNo)
    {
        var login = Vm<LoginPageViewModel>();
        login.MobileNo = mobileNo;
        await login.Click_SendOTP_Command.ExecuteAsync(null);
        // Takes the last printed code, so an earlier code in the same run is never reused.
        login.Otp = Regex.Matches(Screen, @"SMS to \+\d+: (\d{6})").Last().Groups[1].Value;
        await login.Click_VerifyOTP_Command.ExecuteAsync(null);
    }

    // Home of a fresh app, signed in as a member, with its categories loaded.
    public static async Task<HomeViewModel> Home(string userName = Asha, string password = "asha@123")
    {
        Start();
        await SignIn(userName, password);
        var home = Vm<HomeViewModel>();
        Until(() => !home.IsBusy && home.VideoCatList.Count > 0);
        return home;
    }
}
