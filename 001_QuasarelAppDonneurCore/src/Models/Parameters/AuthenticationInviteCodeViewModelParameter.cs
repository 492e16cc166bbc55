/*
 * Passes an invitation code to the invite code page.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class AuthenticationInviteCodeViewModelParameter
    {
        public string InviteCode { get; set; }
    }
}
