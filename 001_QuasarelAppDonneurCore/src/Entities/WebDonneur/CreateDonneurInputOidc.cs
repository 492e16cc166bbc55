/*
 * Copies a CreateDonneurInput into the shape sent when creating an account, renaming Mdp and
 * ConfirmMdp to Password and ConfirmPassword.
 */
using Quasarel.AppDonneur.Core.Models;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
	public class CreateDonneurInputOidc
	{
        /// <summary>
        /// There is no parameterless constructor, so every instance starts from an input. The
        /// constructor never sets NomMarital or PreferredUsername, so they stay null unless
        /// assigned later.
        /// </summary>
        public CreateDonneurInputOidc(CreateDonneurInput input)
        {
            Nom = input.Nom;
            Prenom = input.Prenom;
            // The birth date is sent as text built from this pattern: year, month, day, a T, the
            // time, and a trailing Z.
            DateNaissance = input.DateNaissance.ToString("yyyy-MM-ddThh:mm:ssZ");
            Email = input.Email;
            CodePostal = input.CodePostal;
            ConfirmEmail = input.ConfirmEmail;
            Password = input.Mdp;
            ConfirmPassword = input.ConfirmMdp;
        }
        public string Nom { get; set; }
        public string NomMarital { get; set; }
        public string Prenom { get; set; }
        public string PreferredUsername { get; set; }
        public string DateNaissance { get; set; }
        public string Email { get; set; }
        public string ConfirmEmail { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string CodePostal { get; set; }
    }
}
