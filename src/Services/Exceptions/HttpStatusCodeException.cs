using System;

namespace Prirenor.Cloud.Sites.Services.Exceptions
{
    /// <summary>
    /// Exception answered to the client with its status code and message
    /// </summary>
    public class HttpStatusCodeException : Exception
    {
        public HttpStatusCodeException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
