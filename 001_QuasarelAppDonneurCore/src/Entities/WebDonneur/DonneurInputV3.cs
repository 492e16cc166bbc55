/*
 * Builds the V3 update payload for a donor from a Donneur, copying identity, address, phone, email
 * and body measurements into flat properties. The parameterless constructor leaves every property
 * at its default, for callers or serializers that fill the object themselves.
 */
using Quasarel.AppDonneur.Core.Models;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    public class DonneurInputV3
    {
        public DonneurInputV3()
        {

        }

        public DonneurInputV3(Donneur donneur)
        {
            if(int.TryParse(donneur.Civilite, out int civilite))
            {
                Civilite = civilite;
            }
            DUID = donneur.Duid;
            IdMdd = donneur.IdentifiantMDD;
            Etage = donneur.Etage;
            Immeuble = donneur.Immeuble;
            Rue = donneur.Rue;
            CodePostal = donneur.CP;
            Ville = donneur.Ville;
            PaysISO = donneur.PaysIso;
            TelephoneFixe = donneur.PersonalPhoneNumber;
            TelephoneProfessionnel = donneur.ProfessionalPhoneNumber;
            TelephoneMobile = donneur.MobilePhoneNumber;
            Email = donneur.Email;
            // The explicit cast is what lets the donor's weight fit the int Poids property.
            Poids = (int)donneur.Poids;
            Taille = donneur.Taille;
            BoitePostale = donneur.BP;
        }

        public string DUID { get; set; }
        
        public string IdMdd { get; set; }

        public string Rue { get; set; }

        public string CodePostal { get; set; }

        public string BoitePostale { get; set; }

        public string Etage { get; set; }

        public string Immeuble { get; set; }

        public string Ville { get; set; }

        public string PaysISO { get; set; }

        public string TelephoneFixe { get; set; }

        public string TelephoneMobile { get; set; }

        public string TelephoneProfessionnel { get; set; }

        public string Email { get; set; }

        public int Poids { get; set; }

        public int Taille { get; set; }

        public int Civilite { get; set; }

        
    }
}
