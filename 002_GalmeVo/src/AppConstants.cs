/*
 * Holds app-wide static state: a settable session slot and service endpoint addresses. Each
 * address is built by appending a fixed API path to a base address read from an environment
 * variable, with a built-in default when that variable is unset.
 */
using NormeDex;

namespace GalmeVo
{
    public static class AppConstants
    {
        #region Properties
        public static UserSession? UserBasicDetail { get; set; }
        #endregion

        #region Fields
        public static string ErrorSource = "App";
        public static string MY_TOKEN = "MyToken";

        /// <summary>
        /// The base must end with a slash, because each path below is appended with no separator.
        /// </summary>
        public static string BASE_URL = Environment.GetEnvironmentVariable("GALMEVO_BASE_URL") ?? "https://www.learning-portal.example/";
        /// <summary>
        /// These addresses are computed once, when the static fields initialize. Assigning BASE_URL
        /// later leaves them pointing at the old base.
        /// </summary>
        public static string URL_SendOTP = BASE_URL + @"api/Auth/SendOTP";
        public static string URL_VerifyOTP = BASE_URL + @"api/Auth/VerifyOTP";
        public static string URL_LOGIN = BASE_URL + @"api/Auth/Login";
        public static string URL_REFRESHTOKEN = BASE_URL + @"api/Auth/RefreshToken";
        public static string URL_REGISTER = BASE_URL + @"api/Auth/Register";
        public static string URL_CHANGE_PASSWORD = BASE_URL + @"api/Auth/ChangePassword";
        public static string URL_GetVideoCatList = BASE_URL + @"api/Video/GetVideoCatList";
        public static string URL_GetLatestVideoOrder = BASE_URL + @"api/Video/GetLatestVideoOrder";
        public static string URL_GetVideoList = BASE_URL + @"api/Video/GetVideoList";
        public static string URL_GetDetailsOfVideo = BASE_URL + @"api/Video/GetDetailsOfVideo";
        #endregion
    }
}
