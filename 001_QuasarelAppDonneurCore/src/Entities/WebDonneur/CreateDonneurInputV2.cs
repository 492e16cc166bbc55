using Quasarel.AppDonneur.Core.Models;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    /// <summary>
    /// Création des informations du donneur
    /// </summary>
    public class CreateDonneurInputV2
    {
        /// <summary>
        /// Builds the sign-up payload from the form input. Field names match the service, so none
        /// of them has a JSON attribute.
        /// </summary>
        public CreateDonneurInputV2(CreateDonneurInput input)
        {
            Nom = input.Nom;
            Prenom = input.Prenom;
            // Sent as text with an explicit format, as in the example on DateNaissance below.
            DateNaissance = input.DateNaissance.ToString("yyyy-MM-ddThh:mm:ssZ");
            Email = input.Email;
            CodePostal = input.CodePostal;
            ConfirmEmail = input.ConfirmEmail;
            // The password and its confirmation are copied unchanged; the two are compared by the
            // service.
            Mdp = input.Mdp;
            ConfirmMdp = input.ConfirmMdp;
        }
        /// <summary>
        /// Nom de l'utilisateur ( Obligatoire )
        /// </summary>
        public string Nom { get; set; }

        /// <summary>
        /// Prénom de l'utilisateur ( Obligatoire )
        /// </summary>
        public string Prenom { get; set; }

        /// <summary>
        /// Date de naissance exemple: '1987-12-09T12:00:00Z' ( Obligatoire )
        /// </summary>
        public string DateNaissance { get; set; }

        /// <summary>
        /// Adresse email de l'utilisateur ( Obligtoire )
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Confirmation de l'email ( Obligatoire )
        /// </summary>
        public string ConfirmEmail { get; set; }

        /// <summary>
        /// Mot de passe ( Obligatoire ) 
        /// </summary>
        /// <remarks>A minuscule,A minuscule, 1 chiffre,8 caracteres minimum, 12 caracteres maximum</remarks>
        public string Mdp { get; set; }
        
        /// <summary>
        /// Confirmation du mot de passe ( Obligatoire)
        /// </summary>
        public string ConfirmMdp { get; set; }

        /// <summary>
        /// Code postal de l'utilisateur
        /// </summary>
        public string CodePostal { get; set; }
    }
}
