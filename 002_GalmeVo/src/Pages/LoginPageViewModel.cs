/*
 * Drives the login screen through two routes: a phone OTP flow and a username/password sign-in,
 * both ending in the shared Login method. Sending an OTP validates the number and swaps the
 * visible panel from send to verify. Verifying either forwards a new user to registration with the
 * full number or logs an existing user in with credentials the service returns. Login posts the
 * request, decodes the returned token into a session, stores it, refreshes the shell header and
 * routes by the session's status letter. ChckIsLogin restores a stored session by refreshing its
 * token, and Logout wipes stored state and returns to the login route.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using NormeDex;
using NormeDex.DTO;
using GalmeVo.Services;
using GalmeVo.Templates;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeVo.Pages
{
    public partial class LoginPageViewModel : BaseMVVM
    {
        /// <summary>
        /// Starts true and only the constructor sets it true; ChckIsLogin sets it false when no
        /// token is stored or a check fails, and navigates home only while it is still true.
        /// </summary>
        [ObservableProperty]
        private bool isChkLogin;

        [ObservableProperty]
        private string mobileNo;

        [ObservableProperty]
        private string countryCode;

        [ObservableProperty]
        private string otp;

        [ObservableProperty]
        private string userName;

        [ObservableProperty]
        private string password;

        [ObservableProperty]
        private string appV;

        [ObservableProperty]
        private bool isShowSendOTP;

        [ObservableProperty]
        private bool isShowVerifyOTP;

        /// <summary>
        /// Holds the code generated for the latest send request; verification itself goes through
        /// the service using the Otp the user typed.
        /// </summary>
        private string EnteredOTP = "";

        private readonly IMyApiService myApiService;
        private readonly ShellheaderTemplateViewModel templateViewModel;
        public LoginPageViewModel(IMyApiService myApiService, ShellheaderTemplateViewModel templateViewModel)
        {
            this.myApiService = myApiService;
            this.templateViewModel = templateViewModel;
            IsChkLogin = true;
            AppV = AppInfo.VersionString;
            // Initial state shows the send panel and hides the verify panel; ClearLoginPage
            // restores this same state.
            IsShowSendOTP = true;
            IsShowVerifyOTP = false;
        }
        [RelayCommand]
        private async Task Click_SendOTP_()
        {
            try
            {
                IsBusy = true;

                // A new code is generated on every press, before validation, so it changes even
                // when the number is then rejected.
                EnteredOTP = MasterClass.GenerateRandomOTP();
                if (string.IsNullOrWhiteSpace(CountryCode))
                {
                    CountryCode = "91";
                }
                if (string.IsNullOrWhiteSpace(MobileNo))
                {
                    throw new Exception("Enter Mobile No");
                }
                // Only the length is checked, so "98765 43210" (11 characters) fails while ten
                // non-digit characters would pass.
                if (MobileNo.Length != 10)
                {
                    throw new Exception("Enter 10 digit Mobile No");
                }
                var R = await myApiService.SendOTP(CountryCode, MobileNo, EnteredOTP);
                // Any reply other than "OK" leaves the send panel showing and raises no alert.
                if (R == "OK")
                {
                    IsShowSendOTP = false;
                    IsShowVerifyOTP = true;
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Validation messages and service errors both reach the user through this alert.
                await Shell.Current.DisplayAlert("Error!", ex.Message, "OK");
            }
            IsBusy = false;
        }
        [RelayCommand]
        private async Task Click_VerifyOTP_()
        {
            try
            {
                IsBusy = true;
                if (string.IsNullOrWhiteSpace(CountryCode))
                {
                    CountryCode = "91";
                }
                if (string.IsNullOrWhiteSpace(Otp))
                {
                    throw new Exception("Enter OTP");
                }
                VerifyOTP_DTO R = await myApiService.VerifyOTP(CountryCode, MobileNo, Otp);
                if (R.Message == "OK")
                {
                    if (R.IsNewUser)//Goto Registration Page
                    {
                        // With CountryCode "91" and MobileNo "9876543210", the registration page
                        // receives "919876543210" under the "MobileNo" key.
                        var navigationParameter = new Dictionary<string, object>
                                {
                                    { "MobileNo", CountryCode+MobileNo}
                                };
                        await Shell.Current.GoToAsync("/RegisterPage", navigationParameter);
                    }
                    else//Goto Login Page
                    {
                        // Cleared here because Login returns at once while IsBusy is set, which
                        // would otherwise skip the login entirely.
                        IsBusy = false;
                        var logingReq = new LoginReqDTO
                        {
                            UserName = R.Username,
                            Password = R.Password
                        };
                        await Login(logingReq, true);
                    }
                }
                else
                {
                    throw new Exception("OTP_Not Verify") { Source = AppConstants.ErrorSource };
                }
            }
            catch (Exception ex)
            {
                // Resets to the send panel and blanks the number and OTP, so a failed verification
                // restarts the flow from sending.
                ClearLoginPage();

                await Shell.Current.DisplayAlert("Error!", ex.Message, "OK");
            }
            IsBusy = false;
        }

        [RelayCommand]
        async Task ClickSignIn()
        {
            // Builds the request from the typed fields without checking them; Login performs the
            // empty-field validation.
            var loginReqObj = new LoginReqDTO
            {
                UserName = UserName,
                Password = Password
            };
            await Login(loginReqObj, true);
        }
        /// <summary>
        /// Shared by password sign-in and OTP verification: validates the credentials, calls the
        /// service, stores the decoded session and navigates by status, reporting every failure in
        /// an alert.
        /// </summary>
        private async Task Login(LoginReqDTO loginReqObj, bool IsShowMessage = false)
        {
            // Returns without any alert while another command holds IsBusy, so overlapping calls
            // are dropped.
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                if (string.IsNullOrWhiteSpace(loginReqObj.UserName))
                {
                    throw new Exception("Please Enter User Name.");
                }
                if (string.IsNullOrWhiteSpace(loginReqObj.Password))
                {
                    throw new Exception("Please Enter Password.");
                }
                // Attaches the device token only when one has been stored; otherwise the request
                // keeps whatever the DTO defaults to.
                if (Preferences.ContainsKey("DeviceToken"))
                {
                    loginReqObj.DeviceToken = Preferences.Get("DeviceToken", "");
                }

                var loginResultDTO = await myApiService.Login(loginReqObj);
                if (loginResultDTO != null)
                {
                    if (loginResultDTO.Message == "OK")
                    {
                        // The session is decoded from the access token, so the refresh token from
                        // the response is copied onto it separately.
                        var userSession = MasterClass.GetUserSession(loginResultDTO.Token);
                        userSession.RefreshToken = loginResultDTO.RefreshToken;
                        // Checked before SetUserSession, so a "D" session is never stored or shown
                        // in the header.
                        if (userSession.Status == "D")
                        {
                            throw new Exception("Your membership is expired kindly recharge account or contact");

                        }
                        MasterClass.SetUserSession(userSession);
                        templateViewModel.SetHeadder();
                        // Persists the serialized request under "LoginReq"; Logout later
                        // overwrites it with an empty string.
                        MasterClass.SaveSettings("LoginReq", JsonConvert.SerializeObject(loginReqObj));

                        // "A" goes to HomePage, "E" and "P" go to PendingMembership; any other
                        // status keeps the stored session but navigates nowhere.
                        if (userSession.Status == "A" || userSession.Status == "E" || userSession.Status == "P")
                        {
                                if (userSession.Status== "A")//Acitve User
                                {
                                    await Shell.Current.GoToAsync("///HomePage", false);
                                }
                                else
                                {
                                    await Shell.Current.GoToAsync("///PendingMembership", false);
                                }

                        }

                        // Shown after navigation; the token source is never cancelled, so the
                        // snackbar runs its full three seconds.
                        if (IsShowMessage)
                        {
                            var cancellationTokenSource = new CancellationTokenSource();
                            // Set up snackbar options for customizing its appearance and behavior
                            var snackbarOptions = new CommunityToolkit.Maui.Core.SnackbarOptions
                            {
                                BackgroundColor = Color.Parse("#096239"),
                                TextColor = Color.Parse("#ffffff"),
                                CornerRadius = new CornerRadius(10),

                            };
                            var ss = Snackbar.Make("You are successfully logged in", null, "", TimeSpan.FromSeconds(3), snackbarOptions);
                            await ss.Show(cancellationTokenSource.Token);
                        }

                    }
                    else
                    {
                        // The service's own message becomes the alert text.
                        throw new Exception(loginResultDTO.Message);
                    }

                }
                else
                {
                    throw new Exception("User Name or Password not found");
                }
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", ex.Message, "OK");
            }
            finally
            {
                // Runs on every path, including validation failures, so the busy flag never stays
                // set after Login.
                IsBusy = false;
            }

        }
        [RelayCommand]
        async Task ClickForgotPasswordAsync()
        {
            await Shell.Current.GoToAsync(nameof(ChangePassworodPage));

        }
        [RelayCommand]
        async Task ClickRegister()
        {

            await Shell.Current.GoToAsync(nameof(RegisterPage));
        }
        /// <summary>
        /// Restores a saved session: when a token is stored it is exchanged through the refresh
        /// call, the new session is stored and the user is sent home; without a token, the login
        /// page stays.
        /// </summary>
        public async Task ChckIsLogin()
        {
            try
            {
                var US = MasterClass.GetUserInfo();

                if (!string.IsNullOrWhiteSpace(US.Token))
                {
                    // A missing refresh token is sent as an empty string rather than null.
                    var loginResultDTO = await myApiService.GetRefreshToken(US.RefreshToken ?? "", US.Token);
                    if (loginResultDTO.Message == "OK")
                    {
                        var userSession = MasterClass.GetUserSession(loginResultDTO.Token);
                        // Keeps the stored refresh token, since the refresh response's own refresh
                        // token is not used here.
                        userSession.RefreshToken = US.RefreshToken;
                        MasterClass.SetUserSession(userSession);
                        US = userSession;
                        templateViewModel.SetHeadder();
                        if (userSession.Status == "D")
                        {
                            throw new Exception("Your Deactivated.   kindly recharge account or contact") { Source = AppConstants.ErrorSource };
                        }

                    }
                    else
                    {
                        throw new Exception(loginResultDTO.Message) { Source = AppConstants.ErrorSource };
                    }

                }
                else
                {
                     IsChkLogin = false;
                }
                if (IsChkLogin)
                {
                    MasterClass.SetUserSession(US);
                    templateViewModel.SetHeadder();
                    await Shell.Current.GoToAsync("///HomePage", false);
                }
                // Runs after navigation too, so the OTP panel is reset whenever the user comes
                // back to this page.
                ClearLoginPage();
            }
            catch (Exception ex)
            {
                IsChkLogin = false;
                // Only exceptions marked with AppConstants.ErrorSource, such as a deactivated
                // account or a rejected refresh, force an alert and logout; other failures just
                // show a toast and keep the stored data.
                if(ex.Source == AppConstants.ErrorSource)
                {
                    await Shell.Current.DisplayAlert("Error!", ex.Message, "OK");
                    await Logout("You have been successfully Logout out");
                }
                else
                {
                    await MasterClass.ShowToast("Er1021: Please try some time");
                }
                
            }
        }
        public void Chk()
        {
            // Runs the check on a thread-pool task without awaiting it, so Chk returns before the
            // check finishes.
            Task.Run(async () =>
            {
                await ChckIsLogin();
            });
        }
        public async Task Logout(string Message = "You have been successfully Logout out")
        {
            // Clearing Preferences also removes DeviceToken, so later logins send none until it is
            // stored again.
            Preferences.Clear();
            MasterClass.SaveSettings("LoginReq", "");
            MasterClass.SaveSettings("UserSession", "");
            SecureStorage.RemoveAll();
            AppConstants.UserBasicDetail = null;
            ClearLoginPage();
            // Navigates to the absolute login route after all stored state is wiped, then shows
            // the message.
            await Shell.Current.GoToAsync("///LoginPage");
            await MasterClass.ShowToast(Message);
        }
        /// <summary>
        /// Resets only the OTP flow fields; UserName and Password keep their values.
        /// </summary>
        public void ClearLoginPage()
        {
            IsShowSendOTP = true;
            IsShowVerifyOTP = false;
            Otp = string.Empty;
            MobileNo = string.Empty;
        }
    }
}
