/*
 * Registration response holding tokens, user names, a status code and a message.
 */
using System;

namespace NormeDex.DTO
{
    public class RegisterResponse
    {
        public string Token { get; set; }
        /// <summary>
        /// Nullable, so the refresh token and expiry may be absent.
        /// </summary>
        public string? RefreshToken { get; set; }
        public DateTime? Expiration { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public int StatusCode { set; get; }
        public string Message { set; get; }



    }
}
