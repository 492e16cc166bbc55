/*
 * Plain data holder for the profile reply: address lines, contact details and two body measures,
 * with no behaviour of its own.
 */
namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    /// <summary>
    /// Address, contact and body data of the donor, as returned by Donneur/Profil.
    /// </summary>
    public class DonneurProfilV4
    {
        public string Rue { get; set; }

        public string Etage { get; set; }

        public string Immeuble { get; set; }

        public string BoitePostale { get; set; }

        public string CodePostal { get; set; }

        public string Ville { get; set; }

        public string PaysISO { get; set; }

        public string Email { get; set; }

        public string TelephoneFixe { get; set; }

        public string TelephoneMobile { get; set; }

        public string TelephoneProfessionnel { get; set; }

        /// <summary>
        /// These are non-nullable doubles, so a reply missing weight or height leaves 0 here after
        /// deserialisation.
        /// </summary>
        public double Poids { get; set; }

        public double Taille { get; set; }
    }
}
