using Quasarel.AppDonneur.Core.Models;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IOidcService
    {
        /// <summary>
        /// supprimer le compte
        /// </summary>
        /// <returns>false if error</returns>
        Task<bool> DeleteMe();

        /// <summary>
        /// Création du compte d'un donneur, il est possible de ne pas remplir les infos optionnelles (sauf le mot de passe)
        /// </summary>
        Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input);
        
        /// <summary>
        /// Needs the current password as well as the new one.
        /// </summary>
        Task ChangePassword(string currentPassword, string newPassword);

        /// <summary>
        /// Takes a username, while ForgotUsername takes an email.
        /// </summary>
        Task ForgotPassword(string userName);

        Task ForgotUsername(string email);
    }
}
