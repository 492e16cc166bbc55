/*
 * Holds the identifier and password pair used to sign in.
 */
namespace Quasarel.AppDonneur.Core.Models.Authentication
{
    public class AuthenticationCredentials
    {
        public string Identifier { get; set; }
        public string Password { get; set; }
    }
}
