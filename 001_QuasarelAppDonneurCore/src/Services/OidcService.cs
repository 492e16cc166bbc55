/*
 * Exposes account operations on the OIDC API server through one facade that forwards every call to
 * one of two nested clients. Password change and account deletion go through a client built on the
 * user-authenticated base class. Account creation and the forgotten password and username requests
 * go through a client built on the app-level base class. Both clients resolve relative action
 * paths against Config.AppConfig.OidcApiServer, which each one reads when the facade is
 * constructed.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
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

namespace Quasarel.AppDonneur.Core.Services
{
    public class OidcService : IOidcService
    {
        private OidcAppAuthService _oidcAppAuthService;
        private OidcUserAuthService _oidcUserAuthService;

        /// <summary>
        /// Both nested clients are created here and kept for the facade's lifetime. The facade
        /// holds no other state.
        /// </summary>
        public OidcService(IUserAuthentificationService userAuthentificationService, IAuthentificationService authentificationService)
        {
            _oidcAppAuthService = new OidcAppAuthService(authentificationService);
            _oidcUserAuthService = new OidcUserAuthService(userAuthentificationService, authentificationService);
        }

        public async Task ChangePassword(string currentPassword, string newPassword)
        {
            await _oidcUserAuthService.ChangePassword(currentPassword, newPassword);
        }

        public async Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input)
        {
            return await _oidcAppAuthService.CreateDonneur(input);
        }

        public async Task<bool> DeleteMe()
        {
            return await _oidcUserAuthService.DeleteMe();
        }

        public async Task ForgotPassword(string userName)
        {
            await _oidcAppAuthService.ForgotPassword(userName);
        }

        public async Task ForgotUsername(string email)
        {
            await _oidcAppAuthService.ForgotUsername(email);
        }

        /// <summary>
        /// Handles calls that act on the signed-in user's own account, and is built with both the
        /// user and the app authentication services.
        /// </summary>
        class OidcUserAuthService : WebDonneurClientServiceBase
        {
            private string _changePasswordActionName = "Account/ChangeMyPassword";
            private string _deleteMeActionName = "Account/DeleteMe";
            private readonly Uri _baseUri;

            public OidcUserAuthService(IUserAuthentificationService userAuthentificationService, IAuthentificationService authentificationService)
                : base(userAuthentificationService, authentificationService)
            {
                _baseUri = new Uri(Config.AppConfig.OidcApiServer);
            }

            public async Task ChangePassword(string currentPassword, string newPassword)
            {
                var actionUri = new Uri(_baseUri, _changePasswordActionName);
                // The body is serialized up front to a JSON object carrying password, which is the
                // new one, and currentPassword.
                var data = JsonConvert.SerializeObject(new { password = newPassword, currentPassword = currentPassword });
                var result = await Post<string, string>(actionUri.ToString(), data, true);
            }


            public async Task<bool> DeleteMe()
            {
                var actionUri = new Uri(_baseUri, _deleteMeActionName);
                var result = await Delete<IdentityResult>(actionUri.ToString(), true);
                // A null response and a response whose Succeeded is false both yield false.
                return result?.Succeeded ?? false;
            }
        }

        class OidcAppAuthService : WebClientServiceBase
        {
            private string _createDonneurActionName = "Account/CreateDonneur";
            private string _forgotPasswordActionName = "Account/ForgotPassword";
            private string _forgotUsernameActionName = "Account/ForgotUsername";
            private readonly Uri _baseUri;

            public OidcAppAuthService(IAuthentificationService authentificationService) : base(authentificationService)
            {
                _baseUri = new Uri(Config.AppConfig.OidcApiServer);
            }

            /// <summary>
            /// Maps the server's refusal codes to a creation status instead of throwing. 409 gives
            /// ErrorAlreadyExists, 404 and 498 give ErrorNotFound, and any other status carried by
            /// ApiHttpStatusCodeException gives ErrorOther. Exceptions of other types still
            /// propagate, and reaching the end without one means Created.
            /// </summary>
            public async Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input)
            {
                try
                {
                    var actionUri = new Uri(_baseUri, _createDonneurActionName);
                    var result = await Post<string, CreateDonneurInputOidc>(actionUri.ToString(), new CreateDonneurInputOidc(input), true);

                }
                catch (ApiHttpStatusCodeException ex)
                {
                    switch ((int)ex.StatusCode)
                    {
                        case 409:
                            return DonneurCreationStatus.ErrorAlreadyExists;
                        case 404:
                        case 498:
                            return DonneurCreationStatus.ErrorNotFound;
                        default:
                            return DonneurCreationStatus.ErrorOther;
                    }
                }
                return DonneurCreationStatus.Created;
            }

            public async Task ForgotPassword(string userName)
            {
                // The user name is appended as an extra path segment, for example
                // Account/ForgotPassword/jdoe. The response is read as an untyped object and not
                // inspected.
                var actionUri = new Uri(_baseUri, _forgotPasswordActionName + "/" + userName);
                await Get<object>(actionUri.ToString(), true);
            }

            public async Task ForgotUsername(string email)
            {
                var actionUri = new Uri(_baseUri, _forgotUsernameActionName + "/" + email);
                await Get<object>(actionUri.ToString(), true);
            }
        }
    }
}
