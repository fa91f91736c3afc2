/*
 * Carries a registration request as plain string properties: name parts, location, contact
 * details, credentials, education, a Base64 image, device id, birth date, gender and a referral
 * value. Nothing here checks or converts any of them.
 */
namespace NormeDex.DTO
{
    public class RegisterReq
    {
        public string FistName { get; set; }
        public string MidelName { get; set; }
        public string LastName { get; set; }
        public string Taluka { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string MobileNo { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Education { get; set; }
        public string ImageBase64String { get; set; }
        public string DeviceId { get; set; }
        public string DateofBirth { get; set; }
        public string Gender { get; set; }
        public string RefByIDstr { get; set; }
    }
}
