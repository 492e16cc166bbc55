/*
 * Builds an ApiException, only through the async Create factory, for a reply whose content could
 * not be used. The exception keeps the reply's status and raw body.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Exceptions
{
    /// <summary>
    /// Thrown when a reply arrived but its content cannot be used.
    /// </summary>
    public class ApiResponseException : ApiException
    {
        private ApiResponseException(string message, HttpStatusCode statusCode, string content) : base(message, statusCode, content)
        {
        }

        public static async Task<ApiResponseException> Create(HttpRequestMessage request, HttpResponseMessage response, string message)
        {
            // The body is read before the exception is built, because a constructor cannot await.
            // A reply without content keeps null.
            string content = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            // A null request leaves the method and address blank in the message instead of
            // throwing.
            return new ApiResponseException($"{request?.Method} {request?.RequestUri} : {message}", response.StatusCode, content);
        }
    }
}
