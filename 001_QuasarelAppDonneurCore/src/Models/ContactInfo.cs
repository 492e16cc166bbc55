/*
 * Holds a donor's contact details as strings, with the birth date split into separate day, month
 * and year text fields.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class ContactInfo
    {
        public string IdMDD { get; set; }
        public string Nom { get; set; }
        public string NomMarital { get; set; }
        public string Jour { get; set; }
        public string Mois { get; set; }
        public string Annee { get; set; }
        public string Prenom { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }
        public string CP { get; set; }

    }
}
