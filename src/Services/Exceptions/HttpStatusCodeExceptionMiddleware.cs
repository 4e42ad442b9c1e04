using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Prirenor.Cloud.Sites.Services.Exceptions
{
    /// <summary>
    /// Answers an HttpStatusCodeException with its status code and message as plain text
    /// </summary>
    public class HttpStatusCodeExceptionMiddleware
    {
        private readonly RequestDelegate _next;

        public HttpStatusCodeExceptionMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                await _next(context);
            }
            // Once the response has started its status can't change, so the exception goes on.
            // The headers already set, the security headers among them, stay on the answer.
            catch (HttpStatusCodeException ex) when (!context.Response.HasStarted)
            {
                context.Response.StatusCode = ex.StatusCode;
                context.Response.ContentType = "text/plain";
                await context.Response.WriteAsync(ex.Message);
            }
        }
    }
}
