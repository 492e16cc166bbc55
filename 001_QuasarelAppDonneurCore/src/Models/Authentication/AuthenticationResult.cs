namespace Quasarel.AppDonneur.Core.Models.Authentication
{
    /// <summary>
    /// Reply of the sign-in token endpoint: the account state, and the access token when the
    /// account is valid.
    /// </summary>
    public class AuthenticationResult
    {
        public enum AuthenticationResultCode
        {
            Valid_account,
            Validating_phone,
            Validating_email,
            Unlinked_account,
            Unlinked_Account_with_code,
            Invalid_username,
            Invalid_password,
            Bad_request_or_syntax
        }

        /// <summary>
        /// Sent as the member's name (its number is read too).
        /// </summary>
        public AuthenticationResultCode Code { get; set; }

        public string Access_Token { get; set; }

        public string CodeInvitation { get; set; }
    }
}
