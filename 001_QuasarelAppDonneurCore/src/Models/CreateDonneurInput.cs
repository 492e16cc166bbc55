/*
 * Carries the fields for creating a donor account, including email and password, each with a
 * confirmation copy. No checks happen in this class.
 */
using System;

namespace Quasarel.AppDonneur.Core.Models
{
    public class CreateDonneurInput
    {
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public DateTime DateNaissance { get; set; }
        public string Email { get; set; }
        public string ConfirmEmail { get; set; }
        public string Mdp { get; set; }
        public string ConfirmMdp { get; set; }
        public string CodePostal { get; set; }
    }
}
