/*
 * Signs the user in with a user name and password through IOidcTokenService, and keeps the
 * resulting access token and user name for the session. Authenticate stores them only for a valid
 * account, then saves the user name as a login hint and loads the donor profile. Logout revokes
 * the token, clears this state and unloads the profile.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Authentication;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;

namespace Quasarel.AppDonneur.Core.Services
{
    public class OpenIdUserAuthentificationService : IUserAuthentificationService
    {
        private readonly ILog _log;
        private readonly IOidcTokenService _oidcTokenService;
        private readonly IAppPropertiesService _appPropertiesService;

        public OpenIdUserAuthentificationService(IOidcTokenService oidcTokenService, IAppPropertiesService appPropertiesService, ILog log)
        {
            _log = log;
            _oidcTokenService = oidcTokenService;
            _appPropertiesService = appPropertiesService;
        }

        #region User token

        public string CurrentUserAccessToken { get; private set; }

        public string CurrentUserIdentityToken { get; private set; }

        #endregion

        public string Username { get; private set; }


        public async Task<AuthenticationResult> Authenticate(AuthenticationCredentials credentials)
        {
            var result = await _oidcTokenService.GetAuthenticationResult(credentials);

            // Any other result code is returned without touching the stored token, so a failed
            // attempt leaves a previous session's values in place.
            if (result?.Code == AuthenticationResult.AuthenticationResultCode.Valid_account)
            {
                this.CurrentUserAccessToken = result?.Access_Token;

                // The user name is the nameidentifier claim decoded from the access token.
                // ReadJwtToken throws if the token is missing or not a JWT, which happens before
                // the profile is loaded.
                var jwtToken = new JwtSecurityTokenHandler().ReadJwtToken(CurrentUserAccessToken);
                const string OIDC_ID_CLAIM_TYPE = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";
                this.Username = jwtToken.Claims.Where(c => c.Type == OIDC_ID_CLAIM_TYPE).Select(c => c.Value).FirstOrDefault();
                _appPropertiesService.SetValue("LOGIN_HINT_KEY", Username, true);
                // On charge les infos profil 
                await App.Container.Resolve<IProfileService>().LoadDonneurAsync();


            }

            return result;
        }

        public async Task Logout()
        {
            // Revocation failures are logged and swallowed, so the local token, user name and
            // profile are cleared even when revocation fails.
            try
            {
                await _oidcTokenService.RevokeToken(this.CurrentUserAccessToken);

            }
            catch (System.Exception ex)
            {
                _log.Log(LogLevel.Error, () => "Erreur lors de la révocation du token.", ex);
            }

            this.CurrentUserAccessToken = null;
            this.CurrentUserIdentityToken = null;
            this.Username = null;
            App.Container.Resolve<IProfileService>().UnloadProfile();

        }
    }
}
