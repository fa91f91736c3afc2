/*
 * Login request body, whose validation attributes require the user name and password.
 */
using System.ComponentModel.DataAnnotations;

namespace NormeDex.DTO
{
    public   class LoginReqDTO
    {
        [Required(ErrorMessage = "User Name Required")]
        public string UserName { get; set; }
        [Required(ErrorMessage = "Password Required")]
        public string Password { get; set; }
        /// <summary>
        /// Optional, and empty rather than null when unset.
        /// </summary>
        public string DeviceToken { get; set; } = "";
    }
}
