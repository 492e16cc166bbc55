using Quasarel.AppDonneur.Core.Models;
using Newtonsoft.Json;
using System;

namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    /// <summary>
    /// Donnée du donneur
    /// </summary>
    public class DonneurInputV2
    {
        /// <summary>
        /// Builds the profile update from the app model. Civilite stays null unless the model holds
        /// a numeric string.
        /// </summary>
        public DonneurInputV2(Donneur donneur)
        {
            GuidDonneur = donneur.GuidDonneur;
            // A non-numeric civility, such as a label, is left out rather than failing.
            if (int.TryParse(donneur.Civilite, out int civilite))
            {
                Civilite = civilite;
            }

            Nom = donneur.LastName;
            NomMarital = donneur.NomMarital;
            Prenom = donneur.FirstName;
            // A null birth date stays null instead of becoming an empty string.
            DateNaissance = donneur.BirthdayDate?.ToString("yyyy-MM-ddThh:mm:ssZ");
            Etage = donneur.Etage;
            Immeuble = donneur.Immeuble;
            Rue = donneur.Rue;
            Bp = donneur.BP;
            Cp = donneur.CP;
            Ville = donneur.Ville;
            // The country is sent as a Guid here; V3 sends an ISO code instead.
            GuidPays = donneur.Pays;
            TelFix = donneur.PersonalPhoneNumber;
            TelPro = donneur.ProfessionalPhoneNumber;
            TelMob = donneur.MobilePhoneNumber;
            Email = donneur.Email;
            Poids = donneur.Poids;
            Taille = donneur.Taille;
            LieuNaissance = donneur.LieuNaissance;
        }

        /// <summary>
        /// Guid du donneur
        /// </summary>
        public Guid GuidDonneur { get; set; }

        /// <summary>
        /// Civilité du donneur
        /// </summary>
        public int? Civilite { get; set; }

        /// <summary>
        /// Nom du donneur
        /// </summary>
        public string Nom { get; set; }

        /// <summary>
        /// Nom Marital du donneur
        /// </summary>
        public string NomMarital { get; set; }

        /// <summary>
        /// Prénom du donneur
        /// </summary>
        public string Prenom { get; set; }

        /// <summary>
        /// Date de naissance du donneur
        /// </summary>
        /// <example>
        /// 1987-12-09T12:00:00Z
        /// </example>
        public string DateNaissance { get; set; }

        /// <summary>
        /// Adresse postale du donneur (Champ obligatoire)
        /// </summary>
        public string Etage { get; set; }
        /// <summary>
        /// The address parts Immeuble, Rue, Bp, Cp and Ville are copied as they are, with no
        /// checks.
        /// </summary>
        public string Immeuble { get; set; }
        public string Rue { get; set; }
        public string Bp { get; set; }
        public string Cp { get; set; }
        public string Ville { get; set; }

        /// <summary>
        /// Guid du pays
        /// </summary>
        public Guid? GuidPays { get; set; }

        /// <summary>
        /// Téléphone du donneur
        /// </summary>
        public string TelFix { get; set; }
        /// <summary>
        /// The professional phone has no comment of its own; it is sent like TelFix.
        /// </summary>
        public string TelPro { get; set; }
        /// <summary>
        /// Mobile du donneur (Champ obligatoire)
        /// </summary>
        public string TelMob { get; set; }

        /// <summary>
        /// Email du donneur
        /// </summary>
        /// <remarks>
        /// 255 caractères maximum
        /// </remarks>
        public string Email { get; set; }

        /// <summary>
        /// Poids du donneur
        /// </summary>
        public double? Poids { get; set; }

        /// <summary>
        /// Taille du donneur
        /// </summary>
        public int? Taille { get; set; }

        /// <summary>
        /// Lieu de naissance du donneur (Obligatoire)
        /// </summary>
        public string LieuNaissance { get; set; }
    }
}
