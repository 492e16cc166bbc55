/*
 * Passes the entered identifier on to the password page.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class AuthenticationPasswordViewModelParameter
    {
        public string Identifier { get; set; }
    }
}
