using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Exceptions
{
    /// <summary>
    /// Thrown for every reply whose status is not 2xx.
    /// </summary>
    public class ApiHttpStatusCodeException : ApiException
    {
        private ApiHttpStatusCodeException(string message, HttpStatusCode statusCode, string content) : base(message, statusCode, content)
        {
        }

        /// <summary>
        /// Reads the reply body into Content. The token only tells in the message whether one was
        /// held; its value is never written there.
        /// </summary>
        public static async Task<ApiHttpStatusCodeException> Create(HttpRequestMessage request, HttpResponseMessage response, string accessToken)
        {
            string content = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            string message = $"{request?.Method} {request?.RequestUri} a répondu {(int)response.StatusCode} {response.ReasonPhrase}"
                + (string.IsNullOrEmpty(accessToken) ? " (sans jeton d'application)" : string.Empty);
            return new ApiHttpStatusCodeException(message, response.StatusCode, content);
        }
    }
}
