/*
 * Declares the asynchronous contract for remote calls: account actions (login, registration, token
 * refresh, password change), video category, order, list and detail lookups, and sending and
 * checking one-time codes.
 */
using NormeDex.DTO;
using GalmeVo.Models.Request;
using GalmeVo.Models.Response;

namespace GalmeVo.Services
{
    public interface IMyApiService
    {

        /// <summary>
        /// Login, Register and GetRefreshToken all resolve to the same RegisterResponse type.
        /// </summary>
        Task<RegisterResponse> Login(LoginReqDTO User);

        Task<RegisterResponse> Register(RegisterReq Request);

        Task<RegisterResponse> GetRefreshToken(string RefreshToken, string Token);

        Task<ChangePasswordResponse> ChangePassword(ChangePasswordReq Request);

        Task<List<VideoCatDTO>> GetVideoCatList();

        Task<VideoOrderDTO> GetLatestVideoOrder(int VideoCatId);

        Task<List<VideoDTO>> GetVideoList(VideoListReq RequestObj);

        Task<VideoDTO> GetDetailsOfVideo(int VideoId);

        Task<String> SendOTP(string cCode, string mobileno, string otp);

        Task<VerifyOTP_DTO> VerifyOTP(string cCode, string mobileno, string otp);
    }
}
