/*
 * Holds the result of verifying an OTP: a message, a new-user flag and credentials.
 */
namespace NormeDex.DTO
{
    public class VerifyOTP_DTO
    {
        public string Message { get; set; }
        public bool IsNewUser { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
