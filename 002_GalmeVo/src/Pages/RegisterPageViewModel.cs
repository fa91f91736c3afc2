/*
 * Drives a registration screen. It collects a new user's details in a RegisterReq, checks them and
 * fills in defaults, then sends them through the API service. On success it saves login
 * credentials and session data, then navigates home. The mobile number arrives through Shell query
 * attributes, a profile image can be picked and encoded as Base64, and the password is generated
 * rather than typed. RegStep1 is the command that ties these together, and IsBusy stops it from
 * running twice at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NormeDex.DTO;
using GalmeVo;
using GalmeVo.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GalmeVo.Templates;
using NormeDex;

namespace GalmeVo.Pages;

public partial class RegisterPageViewModel : BaseMVVM, IQueryAttributable
{
    private readonly IMyApiService my_ApiService;

    /// <summary>
    /// The toolkit generates a public NUserData property from this field; every command below reads
    /// and fills this one object.
    /// </summary>
    [ObservableProperty]
    RegisterReq nUserData;

    [ObservableProperty]
    bool sexF = true;
    [ObservableProperty]
    string dateBOD;

    [ObservableProperty]
    ImageSource img1;

	[ObservableProperty]
    bool isMobileNoShow = true;
    private readonly ShellheaderTemplateViewModel templateViewModel;
   

    public RegisterPageViewModel(IMyApiService My_ApiService , ShellheaderTemplateViewModel templateViewModel)
    {
        this.my_ApiService = My_ApiService;
        NUserData = new RegisterReq();
        // The date of birth starts at ten years before today, written in MasterClass.DateFormat.
        DateBOD=  DateTime.Now.AddYears(-10).ToString(MasterClass.DateFormat);
		this.Img1 = "profile_skeleton.png";
        this.templateViewModel = templateViewModel;
        
    }

    [RelayCommand]
    async Task RegStep1()
    {
        if (IsBusy) { return; }

		try
		{

            IsBusy = true;

            // Validation messages pile up here so that all missing fields are reported in one
            // alert instead of stopping at the first.
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrWhiteSpace(DateBOD))
            {
                throw new Exception("Please Enter Date of Birth");
            }

            try
            {
                // Convert.ToDateTime parses with the current culture; a successful parse rewrites
                // DateBOD in the app's own date format.
                DateTime dateOfBirth = Convert.ToDateTime(DateBOD);
                DateBOD = dateOfBirth.ToString(MasterClass.DateFormat);
            }
            catch (Exception)
            {
                sb.Append("Date of Birth format, ");
            }
            try
            {
                NUserData.DateofBirth = DateBOD ?? "";
                Convert.ToDateTime(NUserData.DateofBirth);
            }
            catch (Exception)
            {
                sb.Append("Date of Birth format, ");
            }

            if (SexF)
            {
                NUserData.Gender = "M";
            }
            else {
                NUserData.Gender = "F";
            }

            if (string.IsNullOrWhiteSpace(NUserData.FistName))
                sb.Append("Please Enter First Name, ");

            if (string.IsNullOrWhiteSpace(NUserData.MidelName))
                NUserData.MidelName = "";


            if (string.IsNullOrWhiteSpace(NUserData.LastName))
                sb.Append("Please Enter Last Name, ");

            if (string.IsNullOrWhiteSpace(NUserData.Taluka))
                NUserData.Taluka = "";

            if (string.IsNullOrWhiteSpace(NUserData.City))
                NUserData.City = "";

            if (string.IsNullOrWhiteSpace(NUserData.State))
                NUserData.State = "";


            if (string.IsNullOrWhiteSpace(NUserData.MobileNo))
                sb.Append("Mobile No Not Found , ");

            // The user name is the mobile number, and the password is generated, so it can only be
            // reused later from the saved LoginReq setting.
            NUserData.UserName = NUserData.MobileNo;
            NUserData.Password = GenPasswords();


            if (string.IsNullOrWhiteSpace(NUserData.Email))
                NUserData.Email = "";

            if (string.IsNullOrWhiteSpace(NUserData.Education))
                NUserData.Education = "";

            // Each comma becomes a line break; for example, "Please Enter First Name, Mobile No
            // Not Found , " shows as two lines.
            if (!string.IsNullOrWhiteSpace(sb.ToString()))
                throw new Exception(sb.ToString().Replace(",", " " + Environment.NewLine));


            // An empty image and an empty device id are both sent as a single space rather than
            // left empty.
            if (string.IsNullOrWhiteSpace(NUserData.ImageBase64String))
                NUserData.ImageBase64String = " ";


            if (Preferences.ContainsKey("DeviceToken"))
                NUserData.DeviceId = Preferences.Get("DeviceToken", "");


            if (string.IsNullOrWhiteSpace(NUserData.DeviceId))
                NUserData.DeviceId = " ";


            var enq = await my_ApiService.Register(NUserData);

            // Only the exact message "OK" counts as success; any other text is thrown so that it
            // appears in the error alert.
            if (enq.Message == "OK")
            {
                                
                LoginReqDTO loginReqDTO = new LoginReqDTO();

                loginReqDTO.DeviceToken = NUserData.DeviceId;
                loginReqDTO.UserName = enq.Username;
                loginReqDTO.Password = NUserData.Password;

                // The login request is stored as JSON with the server-returned user name and the
                // generated password.
                MasterClass.SaveSettings("LoginReq", Newtonsoft.Json.JsonConvert.SerializeObject(loginReqDTO));

                // The session is built from the returned token, and the refresh token is added
                // before the session is saved.
                var userSession = MasterClass.GetUserSession(enq.Token);
                userSession.RefreshToken = enq.RefreshToken;
                MasterClass.SetUserSession(userSession);

                templateViewModel.SetHeadder();

                // The leading "//" makes this an absolute Shell route to HomePage.
                await Shell.Current.GoToAsync($"//HomePage");
            }
            else 
            {
                throw new Exception(enq.Message);
            } 

        }
		catch (Exception ix)
		{
            // Validation failures and API errors both end up here as a single alert; finally then
            // clears IsBusy.
            await Application.Current.MainPage.DisplayAlert($"Error!", ix.Message, "OK");
        }
        finally
        {
            IsBusy = false;
        }

    }
    private string GenPasswords()
    {
        string allchar = "g0hiw5xj" + "kl@7mn2o" + "a!3b9cd8" + "efpq4rst" + "uv6yz1";

        // The result has 16 characters, each drawn by the cryptographic RNG from this 38-character
        // set.
        return RandomNumberGenerator.GetString(allchar, 16);
    }
    [RelayCommand]
    async Task UpdateImag()
    {
        {

            var Result = await FilePicker.Default.PickAsync(new PickOptions()
            {
                PickerTitle = "Select File",
                FileTypes = FilePickerFileType.Images
            });



            // A cancelled picker returns null, which leaves the image and the Base64 data
            // unchanged.
            if (Result == null) return;


            using (var memoryStream = new MemoryStream())
            {
                // This stream feeds only the on-screen preview; a second stream is opened below to
                // read the bytes for upload.
                var image = await Result.OpenReadAsync();

                Img1 = ImageSource.FromStream(() =>
                {
                    return image;
                });

                using (var ms = await Result.OpenReadAsync())
                {
                    ms.CopyTo(memoryStream);
                }
                var myImage = memoryStream.ToArray();

                string base64ImageRepresentation = Convert.ToBase64String(myImage);

                this.NUserData.ImageBase64String = base64ImageRepresentation;
            }

        }

    }

    /// <summary>
    /// The Shell calls this with the navigation query. Only a "MobileNo" entry is used, and any
    /// error is shown as a toast.
    /// </summary>
    async public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (!query.ContainsKey("MobileNo")) return;
            // The value is serialized and then deserialized as a string, which turns it into text;
            // a null result becomes "".
            string str = JsonConvert.DeserializeObject<string>(JsonConvert.SerializeObject(query["MobileNo"])) ?? "";

            this.NUserData.MobileNo = str;



        }
        catch (Exception ex) { await MasterClass.ShowToast(ex.Message); }
    }
}
