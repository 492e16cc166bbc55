using Quasarel.AppDonneur.Core.Models.Authentication;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    /// <summary>
    /// Authentification service for the donnor
    /// </summary>
    public interface IUserAuthentificationService
    {
        /// <summary>
        /// Gets the current user and the current user access token, if exists
        /// </summary>
        /// <value>
        /// The current user and the current user access token, if exists.
        /// </value>
        string CurrentUserAccessToken { get; }
        /// <summary>
        /// Gets the current user and the current user identity token, if exists
        /// </summary>
        /// <value>
        /// The current user and the current user identity token, if exists.
        /// </value>
        string CurrentUserIdentityToken { get; }
        /// <summary>
        /// Sign in a user by his email, password and request specific information stored server side
        /// </summary>
        /// <param name="credentials">Email and password</param>
        /// <returns>Value of authentification succeed and information about the donnor</returns>
        Task<AuthenticationResult> Authenticate(AuthenticationCredentials credentials);
        /// <summary>
        /// Log off the user and clear his informations (back to application session only)
        /// </summary>
        Task Logout();
    }
}
