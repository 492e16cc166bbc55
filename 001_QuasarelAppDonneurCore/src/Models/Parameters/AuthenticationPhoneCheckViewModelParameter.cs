/*
 * Passes the identifier and password on to phone verification.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class AuthenticationPhoneCheckViewModelParameter
    {
        public string Identifier { get; set; }
        public string Password { get; set; }
    }
}
