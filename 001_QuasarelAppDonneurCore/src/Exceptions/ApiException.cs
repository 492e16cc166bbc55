using System;
using System.Net;

namespace Quasarel.AppDonneur.Core.Exceptions
{
    /// <summary>
    /// An API call that failed: the HTTP status and the body the server answered with.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message, HttpStatusCode statusCode, string content) : base(message)
        {
            StatusCode = statusCode;
            Content = content;
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// The reply body, shown to the user as the server's message on a 400.
        /// </summary>
        public string Content { get; }
    }
}
