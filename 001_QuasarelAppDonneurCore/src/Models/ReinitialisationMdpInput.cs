/*
 * Carries a password reset request: identifier, new password, confirmation and token.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class ReinitialisationMdpInput
    {
        public string Identifiant { get; set; }
        public string MotDePasse { get; set; }
        public string ConfirmationMotDePasse { get; set; }
        public string Token { get; set; }

    }
}
