/*
 * Drives the app through whole jobs by way of its view models, commands and Shell navigation, and
 * checks the page shown, the lines written to the captured standard output (Screen), the stored
 * settings and the answers from the portal server at BaseUrl. Each test begins with Start or Home
 * from Phone. These clear storage, turn network access back on and empty Screen, so a test sees no
 * state left by an earlier one unless it reopens with Start(fresh: false). Tests run one at a time
 * because they all share Shell.Current, the connectivity switch and the console.
 */
using System.Net.Http.Json;
using Firebase.Messaging;
using GalmeVo.Pages;
using GalmeVo.Platforms.Android.Services;
using GalmeVo.Services;
using GalmeVo.Templates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using NormeDex.DTO;
using static GalmeVo.Tests.Phone;

namespace GalmeVo.Tests;

// One test a job of the app, each from its start, through the app's own classes as MauiProgram joins them.
public class JobTests
{
    [Fact]
    public async Task Start_OpensSignIn_AndAStoredSessionOpensHome()
    {
        // Start clears SecureStorage and Preferences, so with no stored session the app opens on
        // LoginPage.
        Start();
        Assert.IsType<LoginPage>(Shown);
        Assert.Equal("App Version : 1.0", ((Label)Shell.Current!.FlyoutFooter!).Text);
        await SignIn(Asha, "asha@123");
        var signedIn = AppConstants.UserBasicDetail!.Token;
        Thread.Sleep(1000);

        // With fresh: false the storage is kept, so the app starts from the session saved by the
        // sign-in above instead of asking for sign-in.
        Start(fresh: false);
        // Start only waits until the sign-in check is over, so the switch to HomePage may still be
        // under way; Until polls every 20 ms for up to 10 seconds.
        Until(() => Shown is HomePage);
        Assert.Equal("Asha Patil", Vm<HomeViewModel>().UserFullName);
        // The token stored after reopening differs from the one issued at sign-in, which shows
        // that start-up renewed the session.
        Assert.NotEqual(signedIn, MasterClass.GetUserInfo().Token);
    }

    [Fact]
    public async Task SignInByOtp_AKnownNumberOpensHome_ANewOneRegisters()
    {
        Start();
        // SignInByOtp takes the six-digit code from the last "SMS to +..." line in Screen and then
        // verifies it.
        await SignInByOtp("9800000001");
        Assert.IsType<HomePage>(Shown);
        Assert.Contains("Snackbar: You are successfully logged in", Screen);

        Start();
        // The server does not know this number, so verification opens registration. The stored
        // number is the country code 91 joined in front of the ten digits: "91" + "9811111111".
        await SignInByOtp("9811111111");
        Assert.Equal("919811111111", Vm<RegisterPageViewModel>().NUserData.MobileNo);

        // An OTP posted straight to SendOTP from outside the app, here 123456, is still refused by
        // VerifyOTP for that number, and the Message is "Wrong OTP".
        await new HttpClient().PostAsync(BaseUrl + "api/Auth/SendOTP?cCode=91&mobileno=9800000001&otp=123456", null);
        Assert.Equal("Wrong OTP", (await AppServices.GetRequiredService<IMyApiService>().VerifyOTP("91", "9800000001", "123456")).Message);
    }

    [Fact]
    public async Task SignInWithPassword_AWrongOneIsRefused()
    {
        Start();
        // A wrong password keeps LoginPage and writes the error alert. The same view model then
        // signs in with the right password.
        await SignIn(Asha, "wrong");
        Assert.Contains("Alert: Error! Wrong User Name or Password", Screen);
        Assert.IsType<LoginPage>(Shown);
        await SignIn(Asha, "asha@123");
        Assert.IsType<HomePage>(Shown);
    }

    [Fact]
    public async Task Register_AfterOtp_SendsThePhotoAndSignsIn()
    {
        Start();
        await SignInByOtp("9822222222");
        var register = Vm<RegisterPageViewModel>();
        register.NUserData.FistName = "Kiran";
        register.NUserData.LastName = "More";
        // FilePicker.NextFile is the file that the picker hands to UpdateImagCommand. The three
        // bytes written here must come back from the server at the header's ProfileImg URL.
        FilePicker.NextFile = Path.GetTempFileName();
        File.WriteAllBytes(FilePicker.NextFile, new byte[] { 1, 2, 3 });
        await register.UpdateImagCommand.ExecuteAsync(null);
        // Registration signs the new member in and opens HomePage, with no separate sign-in step.
        await register.RegStep1Command.ExecuteAsync(null);

        Assert.IsType<HomePage>(Shown);
        // The flyout header's binding context holds the signed-in name and photo URL that the
        // flyout shows.
        var header = (ShellheaderTemplateViewModel)((BindableObject)Shell.Current!.FlyoutHeader!).BindingContext!;
        Assert.Equal("Kiran More", header.UserFullName);
        Assert.Equal(new byte[] { 1, 2, 3 }, await new HttpClient().GetByteArrayAsync(header.ProfileImg));
        // The sign-in request saved under "LoginReq" holds a 16-character password that the member
        // never typed.
        Assert.Equal(16, JsonConvert.DeserializeObject<LoginReqDTO>(MasterClass.GetSettings("LoginReq"))!.Password.Length);
    }

    [Fact]
    public async Task ChangePassword_FromTheForgotPasswordLink()
    {
        Start();
        // The forgot-password link opens ChangePassworodPage, where the user name and old password
        // are entered by hand.
        await Vm<LoginPageViewModel>().ClickForgotPasswordCommand.ExecuteAsync(null);
        var change = Vm<ChangePassworodPageViewModel>();
        change.UserName = Sunil;
        change.OldPassword = "sunil@123";
        change.NewPassword = "sunil@456";
        await change.SaveCommand.ExecuteAsync(null);

        // After saving, the app goes back to LoginPage. Signing in with the new password shows
        // that the server took the change.
        Assert.IsType<LoginPage>(Shown);
        await SignIn(Sunil, "sunil@456");
        Assert.IsType<HomePage>(Shown);

        // Offline, a second change is refused, not answered with the first one's stored "OK".
        await Shell.Current!.GoToAsync(nameof(ChangePassworodPage));
        // Vm reads the binding context of the page shown now, so this is the view model of the
        // page just opened.
        change = Vm<ChangePassworodPageViewModel>();
        (change.UserName, change.OldPassword, change.NewPassword) = (Sunil, "sunil@456", "sunil@789");
        ((Connectivity)Connectivity.Current).NetworkAccess = NetworkAccess.None;
        await change.SaveCommand.ExecuteAsync(null);
        Assert.Contains("Alert: Error! Network is Not Available", Screen);
    }

    [Fact]
    public async Task Home_ShowsTheMemberAndFreeAndPaidCategories()
    {
        // Home() starts fresh, signs in as Asha and waits until the view model is not busy and the
        // paid list is loaded.
        var home = await Home();
        Assert.Equal("Asha Patil", home.UserFullName);
        // The free categories come in server order. The paid list holds only the one category.
        Assert.Equal(new[] { "Spoken English Basics", "Computer Basics" }, home.FreeVideoCatList.Select(c => c.CatTitle));
        Assert.Equal("Interview Skills", Assert.Single(home.VideoCatList).CatTitle);
    }

    [Fact]
    public async Task OpenCategory_FreeOpensItsVideos_PaidWithoutOrderOpensPayment()
    {
        var home = await Home();
        // A free category opens its videos straight away and writes a view_item analytics line
        // with the category id and user id.
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.FreeVideoCatList[0]);
        Assert.IsType<VideoListPage>(Shown);
        Assert.Contains("Analytics: view_item View_Cat=1 UserID=1", Screen);

        // After going back to HomePage, the paid category opens PaymentPage, because Asha has no
        // order for it.
        Shell.Current!.SendBackButtonPressed();
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.VideoCatList[0]);
        Assert.IsType<PaymentPage>(Shown);
    }

    [Fact]
    public async Task VideoList_TenAPage_TheNextAtTheEnd_NoDataForAnEmptyCategory()
    {
        var home = await Home();
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.FreeVideoCatList[0]);
        var list = Vm<VideoListPageViewModel>();
        // The first page loads after navigation, so the test waits for IsBusy to clear and for 10
        // entries, which is the page size.
        Until(() => !list.IsBusy && list.VideoList.Count == 10);
        // At the end of the list, ThresholdEventCommand adds the next page. This category has 12
        // videos, so the call adds the remaining 2.
        await list.ThresholdEventCommand.ExecuteAsync(null);
        Assert.Equal(12, list.VideoList.Count);
        ((Connectivity)Connectivity.Current).NetworkAccess = NetworkAccess.None;
        // Offline, the next-page request fails with a toast. The network is switched back on so
        // that later steps run online.
        await list.ThresholdEventCommand.ExecuteAsync(null);
        Assert.Contains("Toast: Video List: Please try some time", Screen);
        ((Connectivity)Connectivity.Current).NetworkAccess = NetworkAccess.Internet;

        Shell.Current!.SendBackButtonPressed();
        // The second free category has no videos, so the list sets IsNoData and shows a "No Data
        // Found" toast.
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.FreeVideoCatList[1]);
        var empty = Vm<VideoListPageViewModel>();
        Until(() => empty.IsNoData);
        Assert.Contains("Toast: No Data Found", Screen);
    }

    [Fact]
    public async Task VideoPage_LoadsTheVideoFromTheServerAndShowsIt()
    {
        var home = await Home();
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.FreeVideoCatList[0]);
        // A VideoDTO with only VideoId set is enough, because the video page loads the rest from
        // the server.
        await Vm<VideoListPageViewModel>().GoToVideoDetailsCommand.ExecuteAsync(new VideoDTO { VideoId = 2 });

        var video = Vm<VideoPageViewModel>();
        // WebText reads the page's private WebView1 field by reflection and returns its Text.
        Until(() => WebText().Contains("Now playing: Introducing Yourself"));
        Assert.Equal("Your name, your town, your work.", video.Video.VideoPageText);
    }

    [Fact]
    public async Task Payment_ChecksOutTheCategory_LockedUntilTheGatewaysCallback()
    {
        Start();
        // 9800000004 is Sunil's number, and Sunil starts with no order for his one paid category.
        await SignInByOtp("9800000004");
        var home = Vm<HomeViewModel>();
        Until(() => home.VideoCatList.Count == 1);
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.VideoCatList[0]);
        // The checkout link carries the category id (vcat=2) and the member's current token as
        // query values.
        Assert.Equal($"{BaseUrl}home/PaymentCheckout?vcat=2&mytoken={AppConstants.UserBasicDetail!.Token}", Vm<PaymentPageViewModel>().PaymentLink);
        Until(() => WebText().Contains("Pay for Interview Skills: Rs. 499 for 30 days. Member: Sunil Pawar"));
        // Posting straight to Pay does not complete a payment, so the category stays locked.
        var pay = await new HttpClient().PostAsync(BaseUrl + "home/PaymentCheckout/Pay?vcat=2", null);
        Assert.Contains("The payment was not completed.", await pay.Content.ReadAsStringAsync());

        Shell.Current!.SendBackButtonPressed();
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.VideoCatList[0]);
        Assert.IsType<PaymentPage>(Shown);

        Shell.Current.SendBackButtonPressed();
        // Only an order added through AddVideoOrder, for user 4 and 30 days, unlocks the category.
        var paid = new VideoOrderAddReqDTO { VideoCatId = 2, UserNameId = 4, VideoOrderDate = DateTime.Today, OrderDuration = 30, payment_id = "pay_1", order_id = "order_1" };
        (await new HttpClient().PostAsJsonAsync(BaseUrl + "api/Video/AddVideoOrder", paid)).EnsureSuccessStatusCode();
        await home.GoToVideoListDetailsCommand.ExecuteAsync(home.VideoCatList[0]);
        Assert.IsType<VideoListPage>(Shown);
        var order = await AppServices.GetRequiredService<IMyApiService>().GetLatestVideoOrder(2);
        // TransactionID is "pid: {payment_id}, oid: {order_id} {Trust} ". With Trust unset this
        // gives "pid: pay_1, oid: order_1  ", which ends in two spaces.
        Assert.Equal((30, "pid: pay_1, oid: order_1  "), (order.ReDays, order.TransactionID));
    }

    [Fact]
    public async Task PendingMembershipAndThankYou_LeadToPaymentAndHome()
    {
        Start();
        // Ravi's sign-in lands on the pending membership page and not on Home.
        await SignIn(Ravi, "ravi@123");
        var pending = Vm<PendingMembershipViewModel>();
        await pending.GotoPaymentPageCommand.ExecuteAsync(null);
        Assert.IsType<PaymentPage>(Shown);
        Assert.DoesNotContain("Toast:", Screen);
        await pending.GotoHomeCommand.ExecuteAsync(null);
        Assert.IsType<HomePage>(Shown);

        // Routes that start with "//" are absolute Shell routes, so they replace the navigation
        // stack.
        await Shell.Current!.GoToAsync("//ThankYouPage");
        var thankYou = Vm<ThankYouPageViewModel>();
        await thankYou.GotoPaymentPageCommand.ExecuteAsync(null);
        Assert.IsType<PaymentPage>(Shown);
        await thankYou.GotoHomeCommand.ExecuteAsync(null);
        Assert.IsType<HomePage>(Shown);
    }

    [Fact]
    public async Task PortalPages_Load()
    {
        Start();
        // Each portal route is paired with text that its web page must contain once it has loaded.
        foreach (var (route, text) in new[] { ("ContactUsPage", "Contact Us:"), ("AboutUsPage", "About Us:"), ("RulesPage", "Rules:"), ("HelpPage", "Help:") })
        {
            await Shell.Current!.GoToAsync("//" + route);
            Until(() => WebText().Contains(text));
        }
    }

    [Fact]
    public async Task Logout_ClearsTheSessionAndOpensSignIn()
    {
        await Home();
        ((AppShell)Shell.Current!).LogoutCommand.Execute(null);
        // Logout writes its alert asynchronously, so the test waits for it before it checks the
        // cleared session.
        Until(() => Screen.Contains("Alert: Logout You have been successfully Logout out"));
        Assert.IsType<LoginPage>(Shown);
        Assert.Equal("", MasterClass.GetSettings("UserSession"));
        Assert.Null(AppConstants.UserBasicDetail);
    }

    [Fact]
    public async Task Firebase_TokenIsSentAtSignIn_AndAPushIsPosted()
    {
        Start();
        // A token received before sign-in is kept and then sent as DeviceToken in the sign-in
        // request saved under "LoginReq".
        new FirebaseNotification_Service().OnNewToken("token-14");
        await SignIn(Asha, "asha@123");
        Assert.Equal("token-14", JsonConvert.DeserializeObject<LoginReqDTO>(MasterClass.GetSettings("LoginReq"))!.DeviceToken);

        // A received push message is posted as a notification whose tap opens MainActivity.
        new FirebaseNotification_Service().OnMessageReceived(new RemoteMessage("New video", "Travel is out", new Dictionary<string, string>()));
        Assert.Contains("Notification: New video: Travel is out (opens MainActivity)", Screen);
    }

    [Fact]
    public async Task BackButton_HomeAsksBeforeExit_ContactUsAndRulesGoHome_ThankYouStays()
    {
        await Home();
        // Back from ContactUsPage and RulesPage returns to HomePage. Back from ThankYouPage keeps
        // it shown.
        foreach (var route in new[] { "//ContactUsPage", "//RulesPage" })
        {
            await Shell.Current!.GoToAsync(route);
            Shell.Current.SendBackButtonPressed();
            Assert.IsType<HomePage>(Shown);
        }
        await Shell.Current!.GoToAsync("//ThankYouPage");
        Shell.Current.SendBackButtonPressed();
        Assert.IsType<ThankYouPage>(Shown);

        await Shell.Current.GoToAsync("//HomePage");
        // Back on HomePage asks through a snackbar with a Yes action. Running that action closes
        // the app, which leaves Application.Current null.
        Shell.Current.SendBackButtonPressed();
        Assert.Contains("Snackbar: Are you sure you want to exit? [Yes]", Screen);
        CommunityToolkit.Maui.Alerts.Snackbar.Last!.Action!();
        Assert.Null(Application.Current);
    }

    [Fact]
    public async Task Offline_CachedCategoriesAreServed_NoneCachedIsNoData_SignInIsRefused()
    {
        await Home();
        ((Connectivity)Connectivity.Current).NetworkAccess = NetworkAccess.None;
        // Offline, Home serves the categories cached by the earlier online load and shows a
        // network toast.
        await Shell.Current!.GoToAsync("//HomePage");
        var home = Vm<HomeViewModel>();
        Until(() => home.VideoCatList.Count == 1 && home.FreeVideoCatList.Count == 2);
        Assert.Contains("Toast: Network is Not Available", Screen);
        // Emptying the cached category entry leaves nothing to serve offline, so Home sets
        // IsNoData.
        MasterClass.SaveSettings("UserList_URL_GetVideoCatList", "");
        await Shell.Current.GoToAsync("//HomePage");
        Until(() => Vm<HomeViewModel>().IsNoData);

        await Shell.Current.GoToAsync("//LoginPage");
        await SignIn(Asha, "asha@123");
        // Signing in needs the network, so offline it is refused with an alert.
        Assert.Contains("Alert: Error! Network is Not Available", Screen);
    }

    [Fact]
    public async Task Contracts_LoginValidation_TransactionId_AndPaging()
    {
        await Home();
        var api = AppServices.GetRequiredService<IMyApiService>();
        // An empty login request returns a Message that names both missing fields, joined by ", ".
        Assert.Equal("User Name Required, Password Required", (await api.Login(new LoginReqDTO())).Message);
        Assert.Equal("pid: pay_9, oid: order_9 bank ", new VideoOrderAddReqDTO { payment_id = "pay_9", order_id = "order_9", Trust = "bank" }.TransactionID);
        // Page numbers start at 1. PageNo 2 with PageSize 5 skips (2-1)*5 = 5 videos and returns
        // ids 6 to 10.
        var page = await api.GetVideoList(new VideoListReq { VideoCatId = 1, PageNo = 2, PageSize = 5 });
        Assert.Equal(new[] { 6, 7, 8, 9, 10 }, page.Select(v => v.VideoId));
    }
}
