/*
 * Sets up the app's Shell: it shows a version label bound to the shell itself, registers page
 * routes for navigation and offers a logout command. Logout wipes preferences, settings and secure
 * storage, drops the cached user details, returns to the login route and then confirms with an
 * alert.
 */
using GalmeVo.Pages;
using System.Net.NetworkInformation;
using System.Windows.Input;

namespace GalmeVo;

public partial class AppShell : Shell
{
    public string appV { get; set; } = "";
    public AppShell()
    {
        InitializeComponent();
        appV = "App Version : " + AppInfo.VersionString;

        // Set after appV is filled because appV raises no change notification, so bindings only
        // see the value present when the context is assigned.
        BindingContext = this;

        Routing.RegisterRoute(nameof(ChangePassworodPage), typeof(ChangePassworodPage));
        Routing.RegisterRoute(nameof(LoginPage), typeof(LoginPage));
        Routing.RegisterRoute("///LoginDeniedPage", typeof(LoginDeniedPage));
        Routing.RegisterRoute("//LogoutMessagePage", typeof(LogoutMessagePage));
        Routing.RegisterRoute(nameof(PendingMembership), typeof(PendingMembership));
        Routing.RegisterRoute("///PendingMembership", typeof(PendingMembership));
        Routing.RegisterRoute(nameof(RegisterPage), typeof(RegisterPage));
        Routing.RegisterRoute(nameof(VideoPage), typeof(VideoPage));
        Routing.RegisterRoute(nameof(VideoListPage), typeof(VideoListPage));
        Routing.RegisterRoute("//ThankYouPage", typeof(ThankYouPage));
        Routing.RegisterRoute(nameof(HomePage), typeof(HomePage));
        Routing.RegisterRoute("//HomePage/PaymentPage", typeof(PaymentPage));
        Routing.RegisterRoute("//HomePage/PaymentCheckoutPage", typeof(PaymentCheckoutPage));
    }
    /// <summary>
    /// The expression body builds a new Command on every read of the property.
    /// </summary>
    public System.Windows.Input.ICommand LogoutCommand => new Command(async () =>
    {

        Preferences.Clear();
        MasterClass.SaveSettings("LoginReq", "");
        MasterClass.SaveSettings("UserSession", "");
        SecureStorage.RemoveAll();
        AppConstants.UserBasicDetail = null;
        // The "///" prefix navigates to an absolute route, replacing the navigation stack so Back
        // cannot return to signed-in pages.
        await GoToAsync("///LoginPage");
        await Current.DisplayAlert("Logout", "You have been successfully Logout out", "OK");
    }  
    
    );
    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }
}
