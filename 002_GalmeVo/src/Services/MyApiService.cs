/*
 * Wraps the app's HTTP calls to the backend: account calls (OTP, login, register, token, password
 * change) and video catalogue queries. Each endpoint method first calls ChkNetConnectivity, which
 * shows a toast and throws a sourced exception when offline, unless cached data may be served. The
 * video and password calls go through GetAsync or PostAsync. These look up a per-key CacheData
 * entry stored through MasterClass settings and serve it when offline or still fresh. Otherwise
 * they fetch with the token from RefreshToken and store the body with an expiry. Depending on the
 * method, failures become messages, default values, log entries or rethrown exceptions.
 */
using Microsoft.Maui.Networking;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NormeDex;
using NormeDex.DTO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Maui;
using System.Reflection.PortableExecutable;
using GalmeVo.Models.Request;
using GalmeVo.Models.Response;
using GalmeVo.Models;
using System.Security.Policy;
using System.Runtime.CompilerServices;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace GalmeVo.Services
{
    /// <summary>
    /// One cached response as it is serialized into settings: the raw JSON body plus the UTC time
    /// after which the entry counts as stale.
    /// </summary>
    public class CacheData
    {
        public string Key { get; set; }
        /// <summary>
        /// UTC expiry. A new, empty CacheData holds DateTime.MinValue here, so CacheDataIsExpired
        /// always treats it as expired.
        /// </summary>
        public DateTime ExpDateTime { get; set; }
        public string JsonString { get; set; }
    }

    public class MyApiService : IMyApiService
    {
        private readonly IConnectivity connectivity;
        private readonly ILogger<MyApiService> logger;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Each instance creates its own HttpClient with BASE_URL as its base address, so relative
        /// endpoint URLs resolve against it.
        /// </summary>
        public MyApiService(IConnectivity connectivity, ILogger<MyApiService> logger)
        {
            this.connectivity = connectivity;
            this.logger = logger;
            _httpClient = new HttpClient();
            _httpClient.BaseAddress = new Uri(AppConstants.BASE_URL);
        }

        /// <summary>
        /// Returns the raw response body on success; otherwise it returns an error string in the
        /// same return value. That string is the sourced message for a non-success status or no
        /// network, or the generic Er1011 text for anything else.
        /// </summary>
        public async Task<string> SendOTP(string cCode, string mobileno, string otp)
        {
            string JSonData = "";

            try
            {
                ChkNetConnectivity();

                // The body is just a serialized empty string; the country code and mobile number
                // travel in the query string.
                var content = new StringContent(JsonConvert.SerializeObject(""), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync($"{AppConstants.URL_SendOTP}?cCode={cCode}&mobileno={mobileno}", content);
                if (response.IsSuccessStatusCode)
                {
                    JSonData = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    throw new Exception("User Not Found") { Source = AppConstants.ErrorSource };
                }

            }
            catch (Exception ex)
            {
                // Exceptions tagged with AppConstants.ErrorSource carry a message meant for the
                // user. Any other failure, such as an HTTP client error, maps to a fixed error
                // code.
                if (ex.Source == AppConstants.ErrorSource)
                {
                    JSonData = ex.Message;
                }
                else
                {
                    JSonData = "Er1011: Please try after some time";
                }
            }
            return JSonData;
        }

 

        /// <summary>
        /// Always returns a DTO and never throws; on failure the DTO is a fresh one with only
        /// Message set, so callers check Message.
        /// </summary>
        public async Task<VerifyOTP_DTO> VerifyOTP(string cCode, string mobileno, string otp)
        {
            VerifyOTP_DTO OutData = new VerifyOTP_DTO();
            try
            {
                ChkNetConnectivity();

                var content = new StringContent(JsonConvert.SerializeObject(""), Encoding.UTF8, "application/json");
                string DeviceToken = "";
                var response = await _httpClient.PostAsync($"{AppConstants.URL_VerifyOTP}?cCode={cCode}&mobileno={mobileno}&otp={otp}&DeviceToken={DeviceToken}", content);
                if (response.IsSuccessStatusCode)
                {
                    string V = await response.Content.ReadAsStringAsync();
                    // If deserialization yields null, an empty DTO is used instead, so the
                    // returned value stays non-null.
                    OutData = JsonConvert.DeserializeObject<VerifyOTP_DTO>(V) ?? new VerifyOTP_DTO();
                }
                else
                {
                    throw new Exception("OTP Not Verify") { Source = AppConstants.ErrorSource };
                }
            }
            catch (Exception ex)
            {
                if (ex.Source == AppConstants.ErrorSource)
                {
                    OutData.Message = ex.Message;
                }
                else
                {
                    OutData.Message = "Er1012: Please try after some time";
                }
            }

            return OutData;
        }


        /// <summary>
        /// Posts the serialized LoginReqDTO to the login endpoint and reports failures through
        /// Message, the same way VerifyOTP does.
        /// </summary>
        public async Task<RegisterResponse> Login(LoginReqDTO User)
        {
            RegisterResponse tokenUser = new RegisterResponse();
            try
            {
                ChkNetConnectivity();
                var content = new StringContent(JsonConvert.SerializeObject(User), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(AppConstants.URL_LOGIN, content);
                if (response.IsSuccessStatusCode)
                {
                    tokenUser = JsonConvert.DeserializeObject<RegisterResponse>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    throw new Exception("User Not Found") { Source = AppConstants.ErrorSource };
                }
            }
            catch (Exception ex)
            {
                if (ex.Source == AppConstants.ErrorSource)
                {
                    tokenUser.Message = ex.Message;
                }
                else
                {
                    tokenUser.Message = "Er1011: Please try after some time";
                }
            }

            return tokenUser;
        }




        #region Register
        /// <summary>
        /// Unlike the account calls above it, this method logs failures and rethrows them, so
        /// callers must catch. A non-success status surfaces as a "Server Error" exception.
        /// </summary>
        public async Task<RegisterResponse> Register(RegisterReq Request)
        {
            RegisterResponse result = new RegisterResponse();
            try
            {
                ChkNetConnectivity();
                var content = new StringContent(JsonConvert.SerializeObject(Request), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(AppConstants.URL_REGISTER, content);
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<RegisterResponse>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    throw new Exception("Server Error");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
            return result;
        }
        #endregion


        #region GetToken
        /// <summary>
        /// Has no try/catch, so a connectivity exception reaches the caller, while a non-success
        /// status returns an empty RegisterResponse. The refresh token is sent both in the query
        /// string and as the JSON body, and the current access token authorizes the request.
        /// </summary>
        public async Task<RegisterResponse> GetRefreshToken(string RefreshToken,string Token)
        {
            ChkNetConnectivity();
            RegisterResponse tokenUser = new RegisterResponse();
              var content = new StringContent(JsonConvert.SerializeObject(RefreshToken), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage(HttpMethod.Post, AppConstants.URL_REFRESHTOKEN + "/?RefreshToken=" + RefreshToken) { Content = content };
            AddHeaders(request.Headers, Token);
            var response = await _httpClient.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                tokenUser = JsonConvert.DeserializeObject<RegisterResponse>(await response.Content.ReadAsStringAsync());
            }
            return tokenUser;
        }
    #endregion

        #region ChangePassword
        public async Task<ChangePasswordResponse> ChangePassword(ChangePasswordReq Request)
        {
            ChkNetConnectivity();
            string JsonString = JsonConvert.SerializeObject(Request);
            // forceRefresh is true, so when online PostAsync always calls the server. The reply is
            // cached under the fixed key ChangePassword for 1 minute. When offline,
            // ChkNetConnectivity throws before any cached copy could be served.
            return await this.PostAsync<ChangePasswordResponse>(AppConstants.URL_CHANGE_PASSWORD, JsonString, "ChangePassword", 1, true);
        }
        #endregion


        #region GetVideoCatList
        public async Task<List<VideoCatDTO>> GetVideoCatList()
        {
            List<VideoCatDTO> OutData = new List<VideoCatDTO>();
            try
            {
                // Passing true lets the call continue offline, so PostAsync or GetAsync can serve
                // the cached copy.
                ChkNetConnectivity(true);
                // The list stays cached for 10 minutes. GetAsync turns any failure into null, and
                // the ?? turns that into an empty list.
                OutData = await GetAsync<List<VideoCatDTO>>(AppConstants.URL_GetVideoCatList, "UserList_URL_GetVideoCatList", 10, false) ?? new List<VideoCatDTO>();
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }
            return OutData;
        }
        #endregion


        #region GetLatestVideoOrder
        public async Task<VideoOrderDTO> GetLatestVideoOrder(int VideoCatId)
        {
            VideoOrderDTO OutData = new VideoOrderDTO();
            try
            {
                ChkNetConnectivity(true);
                // With forceRefresh set, an online call always refetches, so the per-category
                // cache key is read only when offline. Whatever GetAsync returns replaces the
                // preset empty DTO, including its default value after a failure.
                OutData = await GetAsync<VideoOrderDTO>($"{AppConstants.URL_GetLatestVideoOrder}?VideoCatId={VideoCatId}", $"URL_GetLatestVideoOrder{VideoCatId}", 1, true);
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }
            return OutData;
        }
        #endregion


        #region GetVideoList
        public async Task<List<VideoDTO>> GetVideoList(VideoListReq RequestObj)
        {
            List<VideoDTO> OutData = new List<VideoDTO>();
            try
            {
                ChkNetConnectivity(true);
                // The key joins category id, page number and page size with no separator; for
                // example, category 3, page 2, size 20 gives GetVideoList3220.
                string key = $"GetVideoList{RequestObj.VideoCatId}{RequestObj.PageNo}{RequestObj.PageSize}";
                string JsonString = JsonConvert.SerializeObject(RequestObj);
                logger.LogInformation(JsonString);
                OutData = await PostAsync<List<VideoDTO>>(AppConstants.URL_GetVideoList, JsonString, key, 10, false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }
            return OutData;
        }
        #endregion

        /// <summary>
        /// Caches each video's details under its own key for 10 minutes and serves that copy
        /// offline; failures are logged.
        /// </summary>
        public async Task<VideoDTO> GetDetailsOfVideo(int VideoId)
        {
            VideoDTO OutData = new VideoDTO();
            try
            {
                ChkNetConnectivity(true);
                OutData = await GetAsync<VideoDTO>($"{AppConstants.URL_GetDetailsOfVideo}?VideoId={VideoId}", $"GetDetailsOfVideo{VideoId}", 10, false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }
            return OutData;
        }

      





        #region Http
        /// <summary>
        /// Read with a cache in front. Offline, it serves whatever entry is stored, even an expired
        /// one. Online, it serves a fresh entry unless forceRefresh is set; otherwise it fetches
        /// with the bearer token and stores the body for mins minutes. Any exception, including an
        /// HTTP error status or bad JSON, yields default(T).
        /// </summary>
        private async Task<T> GetAsync<T>(string url, string key, int mins = 1, bool forceRefresh = false)
        {
            CacheData cacheData = new CacheData();
            try
            {
                // When offline, expiry is ignored; with no stored entry, JsonString stays null and
                // the method returns default(T).
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    cacheData = GetCacheData(key);
                }
                else
                {
                    if (forceRefresh == false && CacheDataIsExpired(key) == false)
                    {
                        cacheData = GetCacheData(key);
                    }
                    else 
                    {
                        string token = await RefreshToken();
                        var request = new HttpRequestMessage(HttpMethod.Get, url);
                        AddHeaders(request.Headers, token);
                        // EnsureSuccessStatusCode throws on an error status before SetCacheData
                        // runs, so error bodies are never cached by GET.
                        cacheData.JsonString = await (await _httpClient.SendAsync(request)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                        SetCacheData(key, mins, cacheData.JsonString);
                    }
                }
                if (!string.IsNullOrWhiteSpace(cacheData.JsonString))
                {
                    var settings = new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };
                    // JSON properties that have no matching member on T are skipped rather than
                    // raising an error.
                    return JsonConvert.DeserializeObject<T>(cacheData.JsonString, settings);
                }
                return default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Same cache flow as GetAsync but for POST bodies, with two differences. A non-success
        /// response is still returned (its body deserialized) but not cached, and when T is string
        /// the raw body comes back unparsed.
        /// </summary>
        private async Task<T> PostAsync<T>(string url, string JsonString, string key, int mins = 1, bool forceRefresh = false)
        {
            CacheData cacheData = new CacheData();
            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    cacheData = GetCacheData(key);
                }
                else
                {
                    if (forceRefresh == false && CacheDataIsExpired(key) == false)
                    {
                        cacheData = GetCacheData(key);
                    }
                    else
                    {
                        string token = await RefreshToken();
                        var content = new StringContent(JsonString, Encoding.UTF8, "application/json");
                        var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
                        AddHeaders(request.Headers, token);
                        var response = await _httpClient.SendAsync(request);
                        string jsonString = await response.Content.ReadAsStringAsync();
                        var settings = new JsonSerializerSettings
                        {
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        // Deserializing here means malformed JSON throws before anything is
                        // cached, so the catch returns default(T).
                        var result = JsonConvert.DeserializeObject<T>(jsonString, settings);
                        cacheData.JsonString = jsonString;
                        // Only success bodies are stored. An error body still reaches the caller
                        // once, through the code below.
                        if (response.IsSuccessStatusCode)
                            SetCacheData(key, mins, cacheData.JsonString);
                    }
                }
                if (!string.IsNullOrWhiteSpace(cacheData.JsonString))
                {
                    var settings = new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };

                    // When T is string, the JSON text is returned as-is instead of being parsed as
                    // a JSON string literal.
                    if (typeof(T).FullName == "System.String")
                    {
                        return (T)Convert.ChangeType(cacheData.JsonString, typeof(T));
                    }
                    else
                    {
                        return JsonConvert.DeserializeObject<T>(cacheData.JsonString, settings);
                    }
                }
                return default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        #endregion


        #region common
        /// <summary>
        /// Sets Authorization to "Bearer " plus the token, and sets my-token to the raw token.
        /// Every caller passes a new HttpRequestMessage, whose headers start out empty, so the else
        /// branch runs. The first branch replaces both headers only when Authorization lacks the
        /// exact bearer value. An empty token yields "Bearer " with nothing after it.
        /// </summary>
        private void AddHeaders(HttpRequestHeaders headers, string Token)
        {
            string AuthToken = "Bearer " + Token;
            // When Authorization is absent, FirstOrDefault yields a default pair whose Value is
            // null, and that is what the check below tests.
            var authorization = headers.FirstOrDefault(x => x.Key == "Authorization");
            if (authorization.Value != null)
            {
                if (string.IsNullOrWhiteSpace(authorization.Value.FirstOrDefault(x => x == AuthToken)))
                {
                    headers.Remove("Authorization");
                    headers.Remove("my-token");
                    headers.TryAddWithoutValidation("Authorization", AuthToken);
                    headers.Add("my-token", Token);
                }
            }
            else
            {
                headers.TryAddWithoutValidation("Authorization", AuthToken);
                headers.Add("my-token", Token);
            }
        }
        #endregion

        #region Caching
        /// <summary>
        /// A missing or unreadable entry comes back as a new CacheData with MinValue expiry, so it
        /// counts as expired.
        /// </summary>
        private bool CacheDataIsExpired(string key)
        {
            bool isCacheDataExpired = true;
            // An entry is fresh only while its expiry is strictly later than now; an entry that
            // expires exactly now counts as expired.
            if (GetCacheData(key).ExpDateTime > DateTime.UtcNow)
            {
                isCacheDataExpired = false;
            }
            return isCacheDataExpired;
        }

        /// <summary>
        /// Reads the serialized entry stored under the key in MasterClass settings. Absent, blank
        /// or undeserializable data yields an empty CacheData instead of an exception.
        /// </summary>
        private CacheData GetCacheData(string key)
        {
            CacheData cacheData = new CacheData();
            try
            {
                string temp = MasterClass.GetSettings(key) ?? "";
                if (!string.IsNullOrWhiteSpace(temp))
                {
                    cacheData = JsonConvert.DeserializeObject<CacheData>(temp);
                }
            }
            catch (Exception)
            {
            }
            return cacheData;
        }

        /// <summary>
        /// Stores the body with an expiry of now plus mins; for example, mins 10 saved at 12:00 UTC
        /// expires at 12:10 UTC. A blank body or key is not stored, and save errors are ignored.
        /// </summary>
        private void SetCacheData(string key, int mins, string JsonString)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(JsonString) && !string.IsNullOrWhiteSpace(key))
                {
                    CacheData cacheData = new CacheData();
                    cacheData.ExpDateTime = DateTime.UtcNow.AddMinutes(mins);
                    cacheData.Key = key;
                    cacheData.JsonString = JsonString;

                    MasterClass.SaveSettings(key, JsonConvert.SerializeObject(cacheData));
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Permission

        /// <summary>
        /// Returns the stored access token from the user session. A missing token navigates to the
        /// login route and returns an empty string. Other failures, such as a token that cannot be
        /// parsed, show a toast and also return an empty string.
        /// </summary>
        public async Task<string> RefreshToken()
        {
            string Token = "";
            try
            {
                await Task.CompletedTask;

                UserSession userInfo = MasterClass.GetUserInfo();
                string token = userInfo.Token ?? "", refreshToken = userInfo.RefreshToken ?? "";
                if (!string.IsNullOrWhiteSpace(token))
                {
                    var jwtHandler = new JwtSecurityTokenHandler();

                    // ReadToken parses the JWT without validating it. ValidTo is the token's
                    // expiry in UTC.
                    var jwt = jwtHandler.ReadToken(token);
                    DateTime dtTokenValidTo = jwt.ValidTo;
                    var RemainingMinute = DateTime.UtcNow.AddMinutes(1);
                    if (dtTokenValidTo < RemainingMinute)
                    {
                        Token = token;
                    }
                    else
                    {
                        Token = token;
                    }
                }
                else
                {
                    throw new Exception("User logout") { Source = AppConstants.ErrorSource };
                }
            }
            catch (Exception ex)
            {
                // This check matches on message text; it must come before the ErrorSource branch,
                // which would otherwise show the same exception as a toast.
                if (ex.Message == "User logout")
                {
                    await Shell.Current.GoToAsync("//LoginPage");
                }
                else if (ex.Source == AppConstants.ErrorSource)
                {
                    await MasterClass.ShowToast(ex.Message);
                }
                else
                {
                    await MasterClass.ShowToast("System Error in Login.");
                }
            }
            return Token;
        }
        #endregion


        #region utils
        /// <summary>
        /// Without internet access, this method always shows a toast and blocks until the toast
        /// task finishes. It then throws a sourced exception unless IsCacheServed is true, which
        /// lets calls backed by the cache continue offline.
        /// </summary>
        private void ChkNetConnectivity(bool IsCacheServed = false)
        {

            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                MasterClass.ShowToast($"Network is Not Available").Wait();
                if (!IsCacheServed)
                    throw new Exception("Network is Not Available") { Source = AppConstants.ErrorSource };
            }
        }
        #endregion



    }
}
