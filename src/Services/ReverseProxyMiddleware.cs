/*
 * Forwards each request whose path begins with the ReverseProxyPath segment to ReverseProxyUrl
 * through one static HttpClient, then streams the target's status, headers and body back; all
 * other requests go on down the pipeline. The settings are read once, in the constructor, so later
 * option changes are not seen. A failed send is rethrown as an HttpStatusCodeException carrying
 * 502, which HttpStatusCodeExceptionMiddleware turns into a plain-text answer.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Options;
using Microsoft.Net.Http.Headers;
using Prirenor.Cloud.Sites.Services.Exceptions;

namespace Prirenor.Cloud.Sites.Services
{
    /// <summary>
    /// Sends the requests under ReverseProxyPath to ReverseProxyUrl and answers with its response
    /// </summary>
    public class ReverseProxyMiddleware
    {
        // Redirects and cookies belong to the client, so the shared client follows and keeps none.
        private static readonly HttpClient HttpClient = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false });

        private readonly RequestDelegate _next;
        private readonly AppSettings _settings;

        public ReverseProxyMiddleware(RequestDelegate next, IOptions<AppSettings> settings)
        {
            _next = next;
            _settings = settings.Value;
        }

        /// <summary>
        /// If either setting is empty the proxy is off. StartsWithSegments matches whole segments,
        /// ignoring case: with /proxy, the path /proxy/a/b gives rest /a/b, while /proxied/a does
        /// not match.
        /// </summary>
        public async Task Invoke(HttpContext context)
        {
            if (string.IsNullOrEmpty(_settings.ReverseProxyPath) || string.IsNullOrEmpty(_settings.ReverseProxyUrl)
                || !context.Request.Path.StartsWithSegments(_settings.ReverseProxyPath, out var rest))
            {
                await _next(context);
                return;
            }

            // The target is the base URL with any trailing slash cut off, plus the rest and the
            // query. For example, a base ending in / and the request /proxy/a/b?x=1 give the base
            // followed by /a/b?x=1.
            var request = new HttpRequestMessage(new HttpMethod(context.Request.Method),
                _settings.ReverseProxyUrl.TrimEnd('/') + rest + context.Request.QueryString);
            // The body is streamed on only when the server says the request can carry one, so a
            // GET is sent with no content.
            if (context.Features.Get<IHttpRequestBodyDetectionFeature>()?.CanHaveBody == true)
            {
                request.Content = new StreamContent(context.Request.Body);
            }
            foreach (var header in context.Request.Headers.Where(h => h.Key != HeaderNames.Host))
            {
                // The request message refuses content headers such as Content-Type, so they go
                // onto the content instead; without a body they are dropped.
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value.AsEnumerable()))
                {
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value.AsEnumerable());
                }
            }

            HttpResponseMessage response;
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body streams
                // rather than being buffered. A client abort cancels the call.
                response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, context.RequestAborted);
            }
            catch (HttpRequestException ex)
            {
                // The HttpClient message is passed on unchanged; the proxy tests compare it to a
                // direct call's message.
                throw new HttpStatusCodeException(StatusCodes.Status502BadGateway, ex.Message);
            }

            using (response)
            {
                context.Response.StatusCode = (int)response.StatusCode;
                // Headers the pipeline already set keep its value. Kestrel frames the body itself,
                // so the target's Transfer-Encoding stays behind.
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                {
                    if (header.Key != HeaderNames.TransferEncoding && !context.Response.Headers.ContainsKey(header.Key))
                    {
                        context.Response.Headers[header.Key] = header.Value.ToArray();
                    }
                }
                // This first write to the body starts the response, so every header has to be set
                // before it.
                await response.Content.CopyToAsync(context.Response.Body, context.RequestAborted);
            }
        }
    }
}
