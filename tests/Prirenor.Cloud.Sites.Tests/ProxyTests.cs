/*
 * Starts a throwaway target app on a free loopback port that answers 201 and echoes the method,
 * path, query, X-Test header and body. The real host's proxy is pointed at it, and the test checks
 * forwarding, header precedence, segment matching, and the 502 answer given when nothing listens.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Prirenor.Cloud.Sites.Tests
{
    public class ProxyTests
    {
        [Fact]
        public async Task RequestsUnderThePathReachTheTarget()
        {
            var builder = WebApplication.CreateBuilder();
            // Port 0 lets the OS pick a free port; target.Urls gives the bound address once the
            // app has started.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            await using (var target = builder.Build())
            {
                target.Run(async context =>
                {
                    var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                    context.Response.StatusCode = StatusCodes.Status201Created;
                    // The pipeline sets this header too, and Kestrel sends its own Server header.
                    context.Response.Headers["X-Content-Type-Options"] = "target";
                    await context.Response.WriteAsync($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} {context.Request.Headers["X-Test"]} {body}");
                });
                await target.StartAsync();

                using (var sites = await SitesHost.StartAsync("ReverseProxyPath=/proxy", "ReverseProxyUrl=" + target.Urls.First()))
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, "/proxy/a/b?x=1");
                    request.Headers.Add("X-Test", "sent");
                    var get = await sites.Client.SendAsync(request);
                    Assert.Equal(HttpStatusCode.Created, get.StatusCode);
                    // The /proxy prefix is stripped, the query is kept, and the trailing space
                    // means the GET carried no body.
                    Assert.Equal("GET /a/b?x=1 sent ", await get.Content.ReadAsStringAsync());
                    // Headers the host's pipeline set win over the target's: nosniff over target,
                    // and the empty Server over Kestrel's own.
                    Assert.Equal("nosniff", HostTests.Header(get, "X-Content-Type-Options"));
                    Assert.Equal("", HostTests.Header(get, "Server"));

                    var post = await sites.Client.PostAsync("/proxy/c", new StringContent("payload"));
                    // The double space is the empty X-Test value, since this request sends none.
                    Assert.Equal("POST /c  payload", await post.Content.ReadAsStringAsync());

                    var outside = await sites.Client.GetAsync("/proxied/a");
                    // /proxied is not a /proxy segment, so the request falls through to the host,
                    // which answers 404.
                    Assert.Equal(HttpStatusCode.NotFound, outside.StatusCode);
                }
            }
        }

        [Fact]
        public async Task UnreachableTargetAnswersBadGateway()
        {
            // Binds a free port and releases it, so nothing listens there. The direct call then
            // captures the exact error message the proxy must relay.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var error = await Assert.ThrowsAsync<HttpRequestException>(() => new HttpClient().GetAsync(url));

            using (var sites = await SitesHost.StartAsync("ReverseProxyPath=/proxy", "ReverseProxyUrl=" + url))
            {
                var response = await sites.Client.GetAsync("/proxy/a");
                Assert.Equal(HttpStatusCode.BadGateway, response.StatusCode);
                Assert.Equal(error.Message, await response.Content.ReadAsStringAsync());
                // Headers set before the exception stay on the 502 answer.
                Assert.Equal("nosniff", HostTests.Header(response, "X-Content-Type-Options"));
            }
        }
    }
}
