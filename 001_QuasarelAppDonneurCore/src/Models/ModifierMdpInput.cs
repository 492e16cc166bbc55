namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Password change request: the current password, the new one and its confirmation.
    /// </summary>
    public class ModifierMdpInput
    {
        public string AncienMotDePasse { get; set; }

        public string NouveauMotDePasse { get; set; }

        public string ConfirmationMotDePasse { get; set; }
    }
}
