/*
 * Manages OpenID Connect tokens for the app itself and, through an older browser-based flow, for
 * the user. The app token comes from a client-credentials request and is cleared after revocation.
 * The user flow builds authorize and end-session URLs that are opened in the system browser, and
 * keeps a random state value in a static field. ProcessUserAuth later checks the browser's
 * redirect against that state before storing the returned tokens and the user name decoded from
 * the access token. The state and user tokens are static, so all instances share them.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using IdentityModel;
using IdentityModel.Client;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;

namespace Quasarel.AppDonneur.Core.Services
{
    public class OpenIdAuthentificationService : IAuthentificationService
    {
        private const string _authorizeRoute = "connect/authorize";
        private const string _endSessionRoute = "connect/endsession";
        private const string _revocationRoute = "connect/revocation";
        private static readonly string _tokenRoute = "connect/token";
        private static string _state;

        #region User token
        private static string _currentUserAccessToken;
        private static string _currentUserIdentityToken;
        #endregion

        private ILog _logService;
        private IBrowserService _browserService;
        private IAppPropertiesService _appPropertiesService;

        /// <summary>
        /// Dependencies come from App.Container, so the container must be built before this service
        /// is constructed.
        /// </summary>
        public OpenIdAuthentificationService()
        {
            _logService = App.Container.Resolve<ILog>();
            _browserService = App.Container.Resolve<IBrowserService>();
            _appPropertiesService = App.Container.Resolve<IAppPropertiesService>();
        }

        #region App Infos
        public string CurrentAppAccessToken { get; private set; }

        [Obsolete]
        public string CurrentUserAccessToken { get => _currentUserAccessToken; private set => _currentUserAccessToken = value; }
        [Obsolete]
        public string CurrentUserIdentityToken { get => _currentUserIdentityToken; private set => _currentUserIdentityToken = value; }

        public string Username { get; private set; }
        #endregion

        public async Task LoginAsAppAsync()
        {
            // The route is joined by plain string concatenation, so AuthAppServerUrl must end with
            // '/'.
            var url = Config.AppConfig.AuthAppServerUrl + _tokenRoute;
            var clientId = Config.AppConfig.AuthAppClientId;
            var scope = Config.AppConfig.AuthAppScope;
            TokenClient client = new TokenClient(new HttpClient(), new TokenClientOptions { Address = url, ClientId = clientId, ClientSecret = Config.AppConfig.AuthAppClientSecret, ClientCredentialStyle = ClientCredentialStyle.PostBody });

            var response = await client.RequestClientCredentialsTokenAsync(scope);
            // A null or error response throws, with the raw JSON and inner exception in the
            // message. CurrentAppAccessToken then keeps its previous value.
            if (response == null || response.IsError)
            {
                string messsage = $"An error occured while authenticating the app:\n'{response?.Json}',\n'{response?.Exception}',\n'{response?.Exception?.Message}',\nclient.Address='{url}'";
                throw new Exception(messsage, response?.Exception);
            }
            CurrentAppAccessToken = response.AccessToken;
        }

        public async Task LogoutAsAppAsync()
        {
            // RevokeTokenAsync skips empty tokens and logs failures instead of throwing, so the
            // token is cleared even when revocation fails.
            await RevokeTokenAsync(Config.AppConfig.AuthAppClientId, Config.AppConfig.AuthAppClientSecret, CurrentAppAccessToken);
            CurrentAppAccessToken = null;
        }

        [Obsolete()]
        public void LoginAsUserAsync()
        {
            _browserService.Open(GetAuthUrlAsync());
        }

        [Obsolete()]
        public void LogoutAsUserAsync()
        {
            _browserService.Open(GetLogoutUrlAsync());
        }

        [Obsolete()]
        public void LogoutAndLoginAsUserAsync()
        {
            string url = null;
            // Without an identity token, the browser goes straight to the authorize page.
            // Otherwise it first ends the session and is then redirected to a freshly built
            // authorize URL.
            if (string.IsNullOrEmpty(CurrentUserIdentityToken))
            {
                url = GetAuthUrlAsync();
            }
            else
            {
                url = GetLogoutUrlAsync(GetAuthUrlAsync());
            }
            _browserService.Open(url);
        }

        [Obsolete()]
        public string GetAuthUrlAsync()
        {
            // Every authorize or logout URL overwrites the shared state, so ProcessUserAuth
            // accepts only a redirect carrying the most recently generated value.
            _state = CryptoRandom.CreateUniqueId(32);

            // The hint is the user name saved by ProcessToken after an earlier login.
            string login_hint = _appPropertiesService.GetValue<string>("LOGIN_HINT_KEY");

            var authorizeUri = Config.AppConfig.ClassicUserAuthServerUrl + _authorizeRoute;
            string nonce = CryptoRandom.CreateUniqueId(32);
#pragma warning disable CS0618 // Le type ou le membre est obsolète
            // The response type asks for a token returned directly in the redirect. prompt=login
            // asks the server to show its login page even when a session already exists.
            string prompt = "login";
            var authorizeUrl = new RequestUrl(authorizeUri);
            return authorizeUrl.CreateAuthorizeUrl(
                clientId: Config.AppConfig.ClassicUserAuthClientId,
                responseType: OidcConstants.ResponseTypes.Token,
                scope: Config.AppConfig.ClassicUserAuthScope,
                redirectUri: Config.AppConfig.ClassicUserAuthLoginReturnUrl,
                state: _state,
                nonce: nonce,
                loginHint: login_hint,
                prompt: prompt);
#pragma warning restore CS0618 // Le type ou le membre est obsolète
        }

        [Obsolete()]
        public string GetLogoutUrlAsync()
        {
            return GetLogoutUrlAsync(Config.AppConfig.ClassicUserAuthLogoutReturnUrl);
        }

        [Obsolete()]
        public void ProcessUserAuth(string responseUrl)
        {
            // Redirects to any other URL are ignored. On a state mismatch or an error response,
            // only a log entry is written and no token is stored.
            if (responseUrl.Contains(Config.AppConfig.ClassicUserAuthLoginReturnUrl))
            {
                var authResponse = new AuthorizeResponse(responseUrl);
                var returnedState = authResponse.Values["state"];
                if (returnedState != _state)
                {
                    _logService.Log(LogLevel.Error, () => "CSRF check error", null);
                }

                else if (!string.IsNullOrEmpty(authResponse.Error))
                {
                    _logService.Log(LogLevel.Error, () => authResponse.Error + " - " + authResponse.ErrorDescription, null);
                }
                else
                {
                    CurrentUserAccessToken = authResponse.AccessToken;
                    CurrentUserIdentityToken = authResponse.IdentityToken;
                    ProcessToken(CurrentUserAccessToken);
                }
            }
        }

        [Obsolete()]
        public async Task RevokeUserTokenAsync()
        {
            await RevokeTokenAsync(Config.AppConfig.ClassicUserAuthClientId, Config.AppConfig.ClassicUserAuthClientSecret, CurrentUserAccessToken);
            ClearUserData();
        }

        [Obsolete()]
        private void ClearUserData()
        {
            CurrentUserAccessToken = null;
            CurrentUserIdentityToken = null;
            Username = null;
        }

        [Obsolete()]
        private void ProcessToken(string token)
        {
            if (token != null)
            {
                // The token's claims are decoded to read the first idMdd claim. That claim becomes
                // Username, or null if it is absent, and is saved as the login hint for the next
                // authorize URL.
                var jwtToken = new JwtSecurityTokenHandler().ReadJwtToken(token);
                
                Username = jwtToken.Claims
                    .Where(c => c.Type == "idMdd")
                    .Select(c => c.Value)
                        .FirstOrDefault();
                _appPropertiesService.SetValue("LOGIN_HINT_KEY", Username, true);
            }
        }

        [Obsolete()]
        private string GetLogoutUrlAsync(string redirectUrl)
        {
            _state = CryptoRandom.CreateUniqueId(32);
            RequestUrl url = new RequestUrl(Config.AppConfig.ClassicUserAuthServerUrl + _endSessionRoute);
            var logoutUrl = url.CreateEndSessionUrl(
                idTokenHint: CurrentUserIdentityToken,
                postLogoutRedirectUri: redirectUrl,

                state: _state);
            // The end-session URL carries the identity token under an access_token parameter,
            // because the id_token_hint= name produced by the library is rewritten in the final
            // string.
            return logoutUrl.Replace("id_token_hint=", "access_token=");
        }

        /// <summary>
        /// Static, so it needs no instance. The address is always UserAuthServerUrl plus the
        /// revocation route, whichever client's credentials are passed. Any exception is logged
        /// through a freshly resolved ILog instead of propagating.
        /// </summary>
        private static async Task RevokeTokenAsync(string clientId, string clientSecret, string token)
        {
            if (!string.IsNullOrEmpty(token))
            {
                var client = new HttpClient();
                try
                {
                    await client.RevokeTokenAsync(new TokenRevocationRequest
                    {
                        Address = Config.AppConfig.UserAuthServerUrl + _revocationRoute,
                        ClientCredentialStyle = ClientCredentialStyle.PostBody,
                        Token = token,
                        ClientId = clientId,
                        ClientSecret = clientSecret,
                        TokenTypeHint = OidcConstants.TokenTypes.AccessToken
                    });

                }
                catch (Exception ex)
                {
                    App.Container.Resolve<ILog>()?.Log(LogLevel.Error, null, ex);
                }
            }
        }
    }
}
