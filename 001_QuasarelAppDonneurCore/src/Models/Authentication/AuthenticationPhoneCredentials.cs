namespace Quasarel.AppDonneur.Core.Models.Authentication
{
    /// <summary>
    /// Class AuthenticationPhoneCredentials.
    /// </summary>
    public class AuthenticationPhoneCredentials : AuthenticationCredentials
    {
        #region Proprietés
        /// <summary>
        /// Gets or sets the SMS code.
        /// </summary>
        /// <value>The SMS code.</value>
        public string SmsCode { get; set; }
        #endregion
    }
}
