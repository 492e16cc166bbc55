/*
 * Talks to the user authentication server's token, revocation and two-factor endpoints.
 * GetAuthenticationResult performs a password grant: it posts form fields built from the
 * credentials and the app's client settings, then parses the JSON reply into an
 * AuthenticationResult. RevokeToken posts a token to the revocation endpoint. CheckPhoneNumber
 * submits a verification code as query parameters and reports the server's success flag.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Entities.WebDonneur;
using Xamarin.Forms;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Models.Authentication;

namespace Quasarel.AppDonneur.Core.Services
{
    public class OidcTokenService : WebClientServiceBase, IOidcTokenService
    {
        private readonly Uri _baseUri;
        private readonly ILog _log;
        string _authenticateActionName = "/connect/token";
        string _revokeTokenActionName = "/connect/revocation";
        string _phoneCheckActionName = "/TwoFactor/Post";

        public OidcTokenService(IAuthentificationService authentificationService, ILog log) : base(authentificationService)
        {
            _baseUri = new Uri(Config.AppConfig.UserAuthServerUrl);
            _log = log;
        }


        public async Task<AuthenticationResult> GetAuthenticationResult(AuthenticationCredentials credentials)
        {

            var actionUri = new Uri($"{_baseUri.ToString().TrimEnd('/')}{_authenticateActionName}");
            var url = actionUri.ToString();
            var requestContent = new Dictionary<string, string>(){
                {"grant_type","password"},
                {"username", credentials.Identifier},
                {"password", credentials.Password},
                {"client_id", Config.AppConfig.UserAuthClientId},
                {"client_secret", Config.AppConfig.UserAuthClientSecret },
                {"scope", Config.AppConfig.UserAuthScope }
            };

            var request = CreateHttpRequestMessage(HttpMethod.Post, url);
            request.Content = new FormUrlEncodedContent(requestContent);
            var response = await HttpClient.SendAsync(request);
            var responseContent = await response.Content.ReadAsStringAsync();

            if (responseContent != null)
            {
                var result = JsonConvert.DeserializeObject<AuthenticationResult>(responseContent);

                // Any parsed result whose code is not Bad_request_or_syntax is returned whatever
                // the HTTP status, so callers must check Code themselves. A body that deserializes
                // to null, or that code, falls through to the exception built from the request and
                // response.
                if (result != null && result.Code != AuthenticationResult.AuthenticationResultCode.Bad_request_or_syntax)
                {
                    return result; 
                }
            }
            
            throw await ApiResponseException.Create(request, response, $"Problème lors de l'authent utilisateur. Le contenu de la réponse est invalide :'{responseContent}'");

        }

        public async Task RevokeToken(string token)
        {
            // Unlike the token route, this route is resolved with Uri's relative rules. Because it
            // starts with '/', it replaces any path in the base URL rather than extending it.
            var actionUri = new Uri(_baseUri, _revokeTokenActionName);
            var url = actionUri.ToString();
            var requestContent = new Dictionary<string, string>(){
                {"token",token},
                {"client_id", Config.AppConfig.UserAuthClientId},
                {"client_secret", Config.AppConfig.UserAuthClientSecret },
                {"scope", Config.AppConfig.UserAuthScope }
            };

            var request = CreateHttpRequestMessage(HttpMethod.Post, url);
            request.Content = new FormUrlEncodedContent(requestContent);
            var response = await HttpClient.SendAsync(request);
            var responseContent = await response.Content.ReadAsStringAsync();
            return;
        }

        public async Task<bool> CheckPhoneNumber(string identifier, string code)
        {
            var actionUri = new Uri(_baseUri, _phoneCheckActionName);
            UriBuilder uri = new UriBuilder(actionUri);

            // ParseQueryString yields a collection whose ToString URL-encodes the values. The user
            // name and code are therefore escaped when written back, giving a query of the form
            // ?redirect=false&username=...&code=....
            var query = HttpUtility.ParseQueryString(uri.Query);

            query["redirect"] = "false";
            query["username"] = identifier;
            query["code"] = code;

            uri.Query = query.ToString();
            string actionUriWithParam = uri.ToString();



            var result = await Post<AuthenticationPhoneResult, object>(actionUriWithParam, null, false);
            return result.Succes;
        }


    }
}
