/*
 * Static helpers for an Android MAUI app: login session storage, JWT claim reading, toasts, string
 * conversion, time-zone conversion, orientation and status bar control, and numeric OTP
 * generation. A session starts as a JWT that GetUserSession turns into a UserSession.
 * SetUserSession then serializes it to JSON, writes it to SecureStorage under the key
 * "UserSession" and caches it in AppConstants.UserBasicDetail. GetUserInfo reads that same key
 * back, re-reads the stored token's claims and adds its expiry. Storage calls block the calling
 * thread on the async SecureStorage API.
 */
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using CommunityToolkit.Maui.Alerts;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NormeDex;
using System;
using System.ComponentModel;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
namespace GalmeVo
{
    public class MasterClass
    {
        public const string DateFormat = "dd-MMM-yyyy";
        public const string DateTimeFormat = "dd-MMM-yyyy hh:mm tt";
        public const string userSession = "userSession";
        /// <summary>
        /// Serialization or storage failures are caught and shown as a toast, and the AppConstants
        /// cache is then left unchanged because it is assigned only after the save.
        /// </summary>
        public static void SetUserSession(UserSession userSession)
        {
            try
            {
                var userSessionStr = Newtonsoft.Json.JsonConvert.SerializeObject(userSession);
                SaveSettings("UserSession", userSessionStr);
                AppConstants.UserBasicDetail = userSession;
            }
            catch (Exception ex)
            {
                ShowToast(ex.Message);
            }          
        }        
        /// <summary>
        /// Fills the session only from the token's claims, leaving RefreshToken and expDate at
        /// their defaults. First throws InvalidOperationException if any listed claim is missing,
        /// and Int32.Parse throws FormatException for a non-integer UserNameId.
        /// </summary>
        public static UserSession GetUserSession(string JWTToken)
        {
            var userSession = new UserSession();
            //Decode token
            var principal = new JwtSecurityTokenHandler().ReadJwtToken(JWTToken);
            var claims = principal.Claims;
                        
            userSession.UserName = claims.First(b => b.Type == "UserName").Value;
            userSession.UserRole = claims.First(b => b.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Value;
            userSession.FistName = claims.First(b => b.Type == "FistName").Value;
            userSession.LastName = claims.First(b => b.Type == "LastName").Value;
            userSession.UserNameId = Int32.Parse(claims.First(b => b.Type == "UserNameId").Value);
            userSession.Status = claims.First(b => b.Type == "Status").Value;
            userSession.ProfileImg = claims.First(b => b.Type == "ProfileImg").Value;
            userSession.Token = JWTToken;
            return userSession;
        }
        /// <summary>
        /// Builds a fresh UserSession: claims come from the stored token again, while the refresh
        /// token is copied from the stored JSON.
        /// </summary>
        public static UserSession GetUserInfo()
        {            
            var userSession = new UserSession();
            // With nothing stored, the result keeps empty fields and this DateTime.MinValue
            // expiry, which compares earlier than any real time.
            userSession.expDate = DateTime.MinValue;

            var userSessionStr = GetSettings("UserSession");
            if (!string.IsNullOrWhiteSpace(userSessionStr))
            {
                UserSession u = Newtonsoft.Json.JsonConvert.DeserializeObject<UserSession>(userSessionStr);
                //Decode token
                var principal = new JwtSecurityTokenHandler().ReadJwtToken(u.Token);
                var claims = principal.Claims;
                // ValidTo is the token's exp claim as UTC, or DateTime.MinValue when the token has
                // no exp claim.
                var expDate = principal.ValidTo;

                userSession.UserName = claims.First(b => b.Type == "UserName").Value;
                userSession.UserRole = claims.First(b => b.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Value;
                userSession.FistName = claims.First(b => b.Type == "FistName").Value;
                userSession.LastName = claims.First(b => b.Type == "LastName").Value;
                userSession.UserNameId = Int32.Parse(claims.First(b => b.Type == "UserNameId").Value);
                userSession.Status = claims.First(b => b.Type == "Status").Value;
                userSession.ProfileImg = claims.First(b => b.Type == "ProfileImg").Value;
                userSession.Token = u.Token;
                userSession.RefreshToken = u.RefreshToken;
                userSession.expDate = expDate;
            }
            return userSession;
        }                     

        /// <summary>
        /// Splits a compact JWT on dots, parses header and payload as JSON and returns the payload
        /// as indented JSON. A token with fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        static string Decode(string token)
        {
            string[] parts = token.Split('.');
            string header = parts[0];
            string payload = parts[1];
            byte[] crypto = Base64UrlDecode(parts[2]);

            string headerJson = Encoding.UTF8.GetString(Base64UrlDecode(header));
            var headerData = JObject.Parse(headerJson);

            string payloadJson = Encoding.UTF8.GetString(Base64UrlDecode(payload));
            var payloadData = JObject.Parse(payloadJson);
                        
            return payloadData.ToString();
        }
        static byte[] Base64UrlDecode(string input)
        {
            var t = input;
            t = t.Replace('-', '+'); // 62nd char of encoding
            t = t.Replace('_', '/'); // 63rd char of encoding
            // Base64url drops padding, so it is restored from the length: a 6-character segment
            // gives 6 % 4 = 2 and gets "==" to reach 8. A remainder of 1 cannot come from valid
            // input.
            switch (t.Length % 4) // Pad with trailing '='s
            {
                case 0: break; // No pad chars in this case
                case 2: t += "=="; break; // Two pad chars
                case 3: t += "="; break; // One pad char
                default: throw new System.Exception("Illegal base64url string!");
            }
            return Convert.FromBase64String(t); // Standard base64 decoder
        }

        /// <summary>
        /// Shows a short toast with text size 14. The local cancellation source is never cancelled,
        /// so the toast runs its full duration.
        /// </summary>
        public static async Task ShowToast(string Message)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var toast = Toast.Make(Message, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
            await toast.Show(cancellationTokenSource.Token);
        }

        /// <summary>
        /// Uses the type's TypeDescriptor converter, so ConvertT&lt;int&gt;("42") gives 42. A
        /// NotSupportedException yields default(T), while other conversion errors propagate.
        /// </summary>
        public static T ConvertT<T>(string input)
        {
            try
            {
                var converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                {
                    //Cast ConvertFromString(string text) : object to (T)
                    return (T)converter.ConvertFromString(input);
                }
                return default(T);
            }
            catch (NotSupportedException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// ConvertTime takes the source zone from the value's Kind, so a Local or Unspecified value
        /// is converted from the device's local zone. An unknown zone id throws
        /// TimeZoneNotFoundException.
        /// </summary>
        public static DateTime ConvertUTCToIndianIST(DateTime UniversalTime)
        {
            // Indian Standard Time (IST) time zone
            TimeZoneInfo istTimeZone = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time");

            // Convert UTC time to IST
            return TimeZoneInfo.ConvertTime(UniversalTime, istTimeZone);
        }
        public static void SaveSettings(string Key, string Value)
        {
            // Blocks until the write completes, and a failure surfaces wrapped in an
            // AggregateException.
            Microsoft.Maui.Storage.SecureStorage.SetAsync(Key, Value).Wait();
        }
        public static string GetSettings(string Key)
        {
            // A missing key gives null, which is mapped to an empty string so callers can test it
            // with IsNullOrWhiteSpace.
            return Microsoft.Maui.Storage.SecureStorage.GetAsync(Key).Result ?? "";
        }
        public static void SetDeviceOrientation(Microsoft.Maui.Devices.DisplayOrientation orientation)
        {
            // Only Portrait and Landscape are mapped. Any other value, or no current activity
            // window, leaves the orientation unchanged.
            var orientations = new Dictionary<Microsoft.Maui.Devices.DisplayOrientation, Android.Content.PM.ScreenOrientation>()
            {
                { Microsoft.Maui.Devices.DisplayOrientation.Portrait, ScreenOrientation.Portrait },
                { Microsoft.Maui.Devices.DisplayOrientation.Landscape, ScreenOrientation.Landscape },
            };

            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity?.Window is not null && orientations.TryGetValue(orientation, out var o))
                activity.RequestedOrientation = o;
        }
        public static void HideStatusBar()
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

                // The Fullscreen window flag hides the status bar, and ShowStatusBar clears it
                // again. Errors are swallowed.
                if (activity?.Window is not null)                
                    activity.Window?.AddFlags(WindowManagerFlags.Fullscreen);                
            }
            catch (Exception)
            {
            }
        }
        public static void ShowStatusBar()
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

                if (activity?.Window is not null)
                    activity.Window?.ClearFlags(WindowManagerFlags.Fullscreen);
   
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Six digits drawn independently, kept as text so leading zeros survive.
        /// </summary>
        public static string GenerateRandomOTP()
        {
            string[] saAllowedCharacters = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };
            return GenerateRandomOTP(6, saAllowedCharacters);
        }
        public static string GenerateRandomOTP(int iOTPLength, string[] saAllowedCharacters)
        {
            string sOTP = String.Empty;
            string sTempChars = String.Empty;
            for (int i = 0; i < iOTPLength; i++)
            {
                // The upper bound is exclusive, giving indexes 0 to Length - 1. An empty array
                // throws ArgumentException, and a length of 0 returns an empty string.
                sTempChars = saAllowedCharacters[RandomNumberGenerator.GetInt32(0, saAllowedCharacters.Length)];
                sOTP += sTempChars;
            }
            return sOTP;
        }
    }
}
