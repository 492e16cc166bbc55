using Quasarel.AppDonneur.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    public class DonneurInfoV4
    {
        /// <summary>
        /// Id du donneur
        /// </summary>
        public string DUID { get; set; }

        /// <summary>
        /// Identifient WEB du donneur
        /// </summary>
        public string IdMdd { get; set; }

        /// <summary>
        /// Civilité
        /// </summary>
        public string Civilite { get; set; }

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
        public DateTime DateNaissance { get; set; }

        /// <summary>
        /// Lieu de naissance du donneur
        /// </summary>
        public string LieuNaissance { get; set; }

        /// <summary>
        /// Groupe sanguin du donneur
        /// </summary>
        public string GroupeSanguin { get; set; }

        /// <summary>
        /// Rhesus du donneur
        /// </summary>
        public string Rhesus { get; set; }

        /// <summary>
        /// Message concernant le groupe sanguin du donneur
        /// </summary>
        public string GroupeSanguinMessage { get; set; }

        /// <summary>
        /// Label de l'éligibilté aux dons de plaquette
        /// </summary>
        public string LabelEligibilitePlaque { get; set; }

        /// <summary>
        /// Label de l'éligibilité aux dons de sang
        /// </summary>
        public string LabelEligibiliteSang { get; set; }

        /// <summary>
        /// Nombre de dons de palquettes
        /// </summary>
        public int NombreDonPlaquette { get; set; }

        /// <summary>
        /// Nombre de dons de plasma
        /// </summary>
        public int NombreDonPlasma { get; set; }

        /// <summary>
        /// Nombre de dons de sang
        /// </summary>
        public int NombreDonSang { get; set; }

        /// <summary>
        /// Nombre de dons totaux
        /// </summary>
        public int NombreDonTotal { get; set; }

        /// <summary>
        /// Nombre de malades soignés
        /// </summary>
        public int NombreMaladesSoignes { get; set; }

        /// <summary>
        /// Label de l'éligibilité aux dons de plasma
        /// </summary>
        public string LabelEligibilitePlasmaMob { get; set; }

        /// <summary>
        /// Label de l'éligibilité aux dons de plaquette
        /// </summary>
        public string LabelEligibilitePlaquetteMob { get; set; }

        /// <summary>
        /// Label de l'éligiblité aux dons de sang
        /// </summary>
        public string LabelEligibiliteSangMob { get; set; }

        /// <summary>
        /// Date de la prochaine éligibilité aux dons de plaquette
        /// </summary>
        public DateTime? DateProchaineEligibilitePlaquette { get; set; }

        /// <summary>
        /// Date de la prochaine éligibilité aux dons de plasma
        /// </summary>
        public DateTime? DateProchaineEligibilitePlasma { get; set; }

        /// <summary>
        /// Date de la prochaine éligiblité aux dons de sang
        /// </summary>
        public DateTime? DateProchaineEligibiliteSang { get; set; }

        /// <summary>
        /// Date du prochain RDV de plaquette
        /// </summary>
        public DateTime? DateProchainRdvPlaquette { get; set; }

        /// <summary>
        /// Date du prochain RDV de plamsa
        /// </summary>
        public DateTime? DateProchainRdvPlasma { get; set; }

        /// <summary>
        /// Date du prochain RDV de sang
        /// </summary>
        public DateTime? DateProchainRdvSang { get; set; }

        /// <summary>
        /// Maps the service fields to the Donneur model used across the app. Dates of next
        /// eligibility and of next appointment stay null when the service has none.
        /// </summary>
        public Donneur ToDonneur()
        {
            // Civilite is turned from its label into its numeric key, compared without regard to
            // case. Example: "madame" gives "100000001". A label that is null or not in Civilites
            // gives the default key 0, which becomes "0".
            return new Donneur()
            {
                Duid = DUID,
                IdentifiantMDD = IdMdd,
                Civilite = Civilites.FirstOrDefault(c => c.Value.Equals(Civilite, StringComparison.InvariantCultureIgnoreCase)).Key.ToString(),
                LastName = Nom,
                NomMarital = NomMarital,
                FirstName = Prenom,
                BirthdayDate = DateNaissance,
                LieuNaissance = LieuNaissance,
                GroupeSanguin = GroupeSanguin,
                Rhesus = Rhesus,
                GroupeSanguinMessage = GroupeSanguinMessage,
                NbDonPlaquette = NombreDonPlaquette,
                NbDonPlasma = NombreDonPlasma,
                NbDonSang = NombreDonSang,
                NbDonTotal = NombreDonTotal,
                NbMaladesSoignes = NombreMaladesSoignes,
                LabelEligPlasmaMob = LabelEligibilitePlasmaMob,
                LabelEligPlaquetteMob = LabelEligibilitePlaquetteMob,
                LabelEligSangMob = LabelEligibiliteSangMob,
                DateEligPlaquette = DateProchaineEligibilitePlaquette,
                DateEligPlasma = DateProchaineEligibilitePlasma,
                DateEligSang = DateProchaineEligibiliteSang,
                DateProchainRdvPlaquette = DateProchainRdvPlaquette,
                DateProchainRdvPlasma = DateProchainRdvPlasma,
                DateProchainRdvSang = DateProchainRdvSang,
                BloodGroup = GroupeSanguin + Rhesus
            };
        }

        /// <summary>
        /// A new dictionary is built on every read. Keys are the numeric codes of the service;
        /// DonneurInputV2 and DonneurInputV3 parse them back to int.
        /// </summary>
        public Dictionary<int, string> Civilites => new Dictionary<int, string>
        {
            {100000000, "Monsieur"},
            {100000001, "Madame"},
            {100000002, "Autre"}
        };
    }
}
