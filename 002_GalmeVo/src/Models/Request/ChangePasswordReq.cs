/*
 * Carries a user name and the old and new passwords for a password change.
 */
namespace GalmeVo.Models.Request
{
    public class ChangePasswordReq
    {
        public string UserName { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
