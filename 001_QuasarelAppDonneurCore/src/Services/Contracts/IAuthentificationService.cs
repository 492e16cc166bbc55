/*
 * Declares app-level sign-in through LoginAsAppAsync and LogoutAsAppAsync, exposing
 * CurrentAppAccessToken and Username. The user token properties and user login methods are marked
 * Obsolete without a message, so each use of them raises a compiler warning.
 */
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IAuthentificationService
    {
        string CurrentAppAccessToken { get; }

        [System.Obsolete]
        string CurrentUserAccessToken { get; }

        [System.Obsolete]
        string CurrentUserIdentityToken { get; }

        string Username { get; }

        Task LoginAsAppAsync();

        Task LogoutAsAppAsync();

        [System.Obsolete]
        void LoginAsUserAsync();
        [System.Obsolete]
        void LogoutAsUserAsync();
        [System.Obsolete]
        void LogoutAndLoginAsUserAsync();
        [System.Obsolete]
        void ProcessUserAuth(string responseUrl);

        [System.Obsolete]
        Task RevokeUserTokenAsync();
    }
}
