/*
 * Exchanges credentials for an AuthenticationResult and revokes a token string. It also checks an
 * identifier against a code, returning a bool.
 */
using Quasarel.AppDonneur.Core.Models.Authentication;
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IOidcTokenService
    {
        Task<AuthenticationResult> GetAuthenticationResult(AuthenticationCredentials credentials);
        Task RevokeToken(String token);
        Task<bool> CheckPhoneNumber(string identifier, string code);
    }
}
