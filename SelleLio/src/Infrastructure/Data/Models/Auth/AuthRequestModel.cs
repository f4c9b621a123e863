namespace Infrastructure.Data.Models.Auth
{
    /// <summary>
    /// The credentials sent to sign in or to ask whether two-factor is needed.
    /// </summary>
    public class AuthRequestModel
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string TwoFactorCode { get; set; }
        public string TwoFactorRecoveryCode { get; set; }
    }
}
