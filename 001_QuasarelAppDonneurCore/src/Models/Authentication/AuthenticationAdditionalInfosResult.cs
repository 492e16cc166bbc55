/*
 * Carries the invitation code returned after the additional details step.
 */
namespace Quasarel.AppDonneur.Core.Models.Authentication
{
    public class AuthenticationAdditionalInfosResult
    {
        public string CodeInvitation { get; set; }
    }
}
