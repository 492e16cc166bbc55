/*
 * Holds the extra personal details for an account: civility, names, birth date and place, postal
 * address parts, a country identifier, three phone numbers, email, weight and height. Every value,
 * including the birth date, weight and height, is stored as a string, so any parsing or format
 * checking happens outside this class.
 */
namespace Quasarel.AppDonneur.Core.Models.Authentication
{
    public class AuthenticationAdditionalInfos
    {
        public string Civilite { get; set; }
        public string Nom { get; set; }
        public string NomMarital { get; set; }
        public string Prenom { get; set; }
        public string DateNaissance { get; set; }
        public string Etage { get; set; }
        public string Immeuble { get; set; }
        public string Rue { get; set; }
        public string Bp { get; set; }
        public string Cp { get; set; }
        public string Ville { get; set; }
        public string GuidPays { get; set; }
        public string TelFix { get; set; }
        public string TelPro { get; set; }
        public string TelMob { get; set; }
        public string Email { get; set; }
        public string Poids { get; set; }
        public string Taille { get; set; }
        public string LieuNaissance { get; set; }
    }
}
