/*
 * Holds the message text returned after a password change request.
 */
namespace GalmeVo.Models.Response
{
    public class ChangePasswordResponse
    {
        public string Message { get; set; }
    }
}
