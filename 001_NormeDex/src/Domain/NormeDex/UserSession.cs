/*
 * Carries a signed-in user's name, role, profile details, status, access and refresh tokens and an
 * expiry date as one plain data object.
 */
using System;

namespace NormeDex
{
    public class UserSession
    {
        public string UserName { get; set; }
        public string UserRole { get; set; }
        public string FistName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Numeric user key, separate from the UserName text.
        /// </summary>
        public int UserNameId { get; set; } 
        public string Status { get; set; } 
        public string ProfileImg { get; set; } 
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public DateTime expDate { get; set; }
    }
}
