/*
 * Flat data object for a donor's pledge: identity, birth date and age, postal address, phone
 * numbers, email, donation history and the requested donation types (blood, plasma, platelets).
 * Only the last four properties carry explicit JSON names.
 */
using Newtonsoft.Json;
using System;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Promesse
    {
        public int Id { get; set; }

        public int Civilite { get; set; }

        public string Nom { get; set; }

        public string NomUsage { get; set; }

        public string Prenom { get; set; }

        public DateTime DateNaissance { get; set; }

        public int Age {get; set; }

        public string Rue { get; set; }

        public string Etage { get; set; }

        public string Immeuble { get; set; }

        public string BP { get; set; }

        public string CP { get; set; }

        public string Ville { get; set; }

        /// <summary>
        /// Nullable, so a pledge can be stored with no country.
        /// </summary>
        public Guid? Pays { get; set; }

        public string TelDom { get; set; }

        public string TelMob { get; set; }

        public string TelPro { get; set; }

        public string Email { get; set; }

        public string Departement { get; set; }

        public bool DejaDonneur { get; set; }

        /// <summary>
        /// Kept as free text rather than a DateTime, so no date parsing is applied.
        /// </summary>
        public string DernierDon { get; set; }

        public bool TypeDonSang { get; set; }

        public bool TypeDonPlasma { get; set; }

        public bool TypeDonPlaquettes { get; set; }

        [JsonProperty(PropertyName = "GuidDonneur")]
        public Guid? GuidDonneur { get; set; }

        [JsonProperty(PropertyName = "LpCode")]
        public string LpCode { get; set; }

        /// <summary>
        /// Serialized under "GrCode", not under the C# property name.
        /// </summary>
        [JsonProperty(PropertyName = "GrCode")]
        public string GroupCode { get; set; }

        [JsonProperty(PropertyName = "IdCollecte")]
        public int? IdCollecte { get; set; }
    }
}
