/*
 * Checks the rules that the jobs rest on: the session that MasterClass decodes from the token, the
 * OTP it makes, MyApiService's cache of the category list, the input checks on sign-in, OTP and
 * registration, and the sign-out of a stored session that the server no longer accepts. Like
 * JobTests, it uses Phone's Start, Home and SignIn and reads alerts and toasts from Screen.
 * Start(fresh: false) reopens the app on whatever session a test has written with SetUserSession.
 */
using GalmeVo.Pages;
using GalmeVo.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using NormeDex.DTO;
using static GalmeVo.Tests.Phone;

namespace GalmeVo.Tests;

// The rules and error paths that the jobs rest on.
public class RuleTests
{
    [Fact]
    public async Task MasterClass_ReadsTheSessionFromTheToken_AndMakesASixDigitOtp()
    {
        Start();
        // With storage cleared, GetUserInfo returns an empty session: a null token and an expiry
        // of DateTime.MinValue.
        Assert.Equal((null, DateTime.MinValue), (MasterClass.GetUserInfo().Token, MasterClass.GetUserInfo().expDate));
        await SignIn(Asha, "asha@123");

        // GetUserSession reads name, role, first and last name, id and status from the token
        // itself.
        var session = MasterClass.GetUserSession(AppConstants.UserBasicDetail!.Token);
        Assert.Equal(("919800000001", "User", "Asha", "Patil", 1, "A"), (session.UserName, session.UserRole, session.FistName, session.LastName, session.UserNameId, session.Status));
        var stored = MasterClass.GetUserInfo();
        Assert.Equal((session.Token, AppConstants.UserBasicDetail.RefreshToken), (stored.Token, stored.RefreshToken));
        // The stored expiry must fall between 50 and 70 minutes from now, so the session lasts
        // about an hour.
        Assert.InRange(stored.expDate, DateTime.UtcNow.AddMinutes(50), DateTime.UtcNow.AddMinutes(70));
        Assert.Matches("^[0-9]{6}$", MasterClass.GenerateRandomOTP());
    }

    [Fact]
    public async Task MyApiService_Cache_FreshIsServed_ExpiredIsFetched_OfflineIsServed()
    {
        await Home();
        var api = AppServices.GetRequiredService<IMyApiService>();
        // Cache writes a CacheData entry under the category-list key with an expiry set minutes
        // from now. A negative value gives an entry that has already expired.
        void Cache(int minutes) => MasterClass.SaveSettings("UserList_URL_GetVideoCatList", JsonConvert.SerializeObject(
            new CacheData { ExpDateTime = DateTime.UtcNow.AddMinutes(minutes), JsonString = "[{\"CatTitle\":\"Cached\"}]" }));

        // An entry 5 minutes from expiry is served without asking the server, so the single
        // "Cached" category comes back.
        Cache(5);
        Assert.Equal("Cached", Assert.Single(await api.GetVideoCatList()).CatTitle);
        // An entry 5 minutes past expiry is fetched again, and the server returns its 3
        // categories.
        Cache(-5);
        Assert.Equal(3, (await api.GetVideoCatList()).Count);
        Cache(-5);
        ((Connectivity)Connectivity.Current).NetworkAccess = NetworkAccess.None;
        Assert.Equal("Cached", Assert.Single(await api.GetVideoCatList()).CatTitle);
    }

    [Fact]
    public async Task Checks_OfSendOtp_VerifyOtp_SignIn_AndRegistration()
    {
        Start();
        var login = Vm<LoginPageViewModel>();
        // SendOTP runs with no number, then with "98000" (5 digits), then with a valid ten-digit
        // number. The alerts are all checked in the loop below.
        await login.Click_SendOTP_Command.ExecuteAsync(null);
        login.MobileNo = "98000";
        await login.Click_SendOTP_Command.ExecuteAsync(null);
        login.MobileNo = "9800000001";
        await login.Click_SendOTP_Command.ExecuteAsync(null);
        // A valid number sets country code 91 and shows the OTP field.
        Assert.Equal(("91", true), (login.CountryCode, login.IsShowVerifyOTP));
        await login.Click_VerifyOTP_Command.ExecuteAsync(null);
        login.Otp = "wrong";
        await login.Click_VerifyOTP_Command.ExecuteAsync(null);
        await SignIn("", "");
        await SignIn(Asha, "");
        // Screen was emptied only at Start, so all six "Alert: Error! ... [OK]" lines from the
        // steps above are still in it.
        foreach (var message in new[] { "Enter Mobile No", "Enter 10 digit Mobile No", "Enter OTP", "OTP_Not Verify", "Please Enter User Name.", "Please Enter Password." })
            Assert.Contains($"Alert: Error! {message} [OK]", Screen);

        await login.ClickRegisterCommand.ExecuteAsync(null);
        var register = Vm<RegisterPageViewModel>();
        // An empty form writes all three missing-field messages, and none of them as a toast.
        await register.RegStep1Command.ExecuteAsync(null);
        Assert.DoesNotContain("Toast:", Screen);
        Assert.Contains("Please Enter First Name", Screen);
        Assert.Contains("Please Enter Last Name", Screen);
        Assert.Contains("Mobile No Not Found", Screen);
        (register.NUserData.FistName, register.NUserData.LastName, register.NUserData.MobileNo) = ("Asha", "Patil", Asha);
        // Asha's number is already registered, so registration is refused and RegisterPage stays
        // shown.
        await register.RegStep1Command.ExecuteAsync(null);
        Assert.Contains("Alert: Error! Mobile No already registered", Screen);
        Assert.IsType<RegisterPage>(Shown);
    }

    [Fact]
    public async Task DeactivatedMember_IsRefused_AndAStoredSessionIsSignedOut()
    {
        Start();
        // Meena's sign-in in the app is refused with the expired-membership alert, and no session
        // is stored.
        await SignIn(Meena, "meena@123");
        Assert.Contains("Alert: Error! Your membership is expired kindly recharge account or contact", Screen);
        Assert.IsType<LoginPage>(Shown);
        Assert.Equal("", MasterClass.GetSettings("UserSession"));

        // A session stored while the member was still active.
        var signedIn = await AppServices.GetRequiredService<IMyApiService>().Login(new LoginReqDTO { UserName = Meena, Password = "meena@123" });
        // The session is built from the token, and the refresh token is set on it separately
        // before SetUserSession stores it.
        var session = MasterClass.GetUserSession(signedIn.Token);
        session.RefreshToken = signedIn.RefreshToken;
        MasterClass.SetUserSession(session);
        Start(fresh: false);
        // On reopening, the stored session is refused for this member, and the app toasts the
        // logout and empties "UserSession".
        Until(() => Screen.Contains("Toast: You have been successfully Logout out"));
        Assert.Contains("Alert: Error! Your Deactivated.", Screen);
        Assert.Equal("", MasterClass.GetSettings("UserSession"));
    }

    [Fact]
    public async Task StoredSession_WithARefusedRefreshToken_IsSignedOut()
    {
        await Home();
        var session = MasterClass.GetUserInfo();
        // Only the refresh token is replaced, so the renewal at start-up fails with "Refresh token
        // not valid" and the app returns to LoginPage.
        session.RefreshToken = "not-mine";
        MasterClass.SetUserSession(session);

        Start(fresh: false);
        Until(() => Screen.Contains("Toast: You have been successfully Logout out"));
        Assert.Contains("Alert: Error! Refresh token not valid", Screen);
        Assert.IsType<LoginPage>(Shown);
    }

    [Fact]
    public async Task SigningInAsASecondMember_SendsOnlyTheirToken()
    {
        await Home();
        ((AppShell)Shell.Current!).LogoutCommand.Execute(null);
        Until(() => Shown is LoginPage);
        await SignIn(Ravi, "ravi@123");
        // After logging Asha out, Ravi goes from the pending page to Home. Until times out unless
        // his paid list loads exactly one entry.
        await Vm<PendingMembershipViewModel>().GotoHomeCommand.ExecuteAsync(null);

        var home = Vm<HomeViewModel>();
        Until(() => home.VideoCatList.Count == 1);
    }
}
