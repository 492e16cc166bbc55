/*
 * Reports only whether a phone authentication attempt succeeded, through one flag.
 */
namespace Quasarel.AppDonneur.Core.Models.Authentication
{
    public class AuthenticationPhoneResult
    {
        public bool Succes { get; set; }
    }
}
