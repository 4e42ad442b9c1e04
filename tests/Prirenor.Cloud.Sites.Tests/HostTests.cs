/*
 * Starts the real host through SitesHost, with settings given per test, and checks its observable
 * behaviour: which host ExecutionEnvironment picks, security headers and XSRF cookies, antiforgery
 * on MVC posts, cache headers on API paths, gzip, and the service registrations. Each test
 * disposes its host before the next one starts.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services;
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services.DA;
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services.TableStorage;
using Xunit;

namespace Prirenor.Cloud.Sites.Tests
{
    public class HostTests
    {
        /// <summary>
        /// Looks in the response headers and then the content headers. A missing header gives null,
        /// and a header sent with an empty value gives the empty string, which the Server
        /// assertions rely on.
        /// </summary>
        internal static string Header(HttpResponseMessage response, string name)
        {
            // The raw values, as the host sent them, not as HttpClient parses them.
            return response.Headers.NonValidated.TryGetValues(name, out var values)
                || response.Content.Headers.NonValidated.TryGetValues(name, out values) ? values.ToString() : null;
        }

        /// <summary>
        /// True when any Set-Cookie value starts with XSRF-TOKEN=; the client keeps no cookies, so
        /// each response is checked on its own.
        /// </summary>
        private static bool SetsXsrfToken(HttpResponseMessage response)
        {
            return response.Headers.TryGetValues("Set-Cookie", out var cookies) && cookies.Any(c => c.StartsWith("XSRF-TOKEN="));
        }

        /// <summary>
        /// Matching is exact and case-sensitive. ONPREMISES leaves Kestrel's body limit null,
        /// meaning no limit, while lowercase onpremises falls to the cloud host's 30000000-byte
        /// limit.
        /// </summary>
        [Fact]
        public async Task ExecutionEnvironmentPicksTheBranchExactly()
        {
            using (var onPremises = await SitesHost.StartAsync("ExecutionEnvironment=ONPREMISES"))
            {
                Assert.Null(onPremises.Host.Services.GetRequiredService<IOptions<KestrelServerOptions>>().Value.Limits.MaxRequestBodySize);
            }
            using (var cloud = await SitesHost.StartAsync("ExecutionEnvironment=onpremises"))
            {
                Assert.Equal(30000000, cloud.Host.Services.GetRequiredService<IOptions<KestrelServerOptions>>().Value.Limits.MaxRequestBodySize);
            }
        }

        /// <summary>
        /// Checks the default headers on pages, then how the two settings replace them.
        /// </summary>
        [Fact]
        public async Task PagesGetSecurityHeadersTokensAndCharset()
        {
            using (var sites = await SitesHost.StartAsync())
            {
                var root = await sites.Client.GetAsync("/");
                Assert.Equal(HttpStatusCode.OK, root.StatusCode);
                Assert.Contains("<title>Sites</title>", await root.Content.ReadAsStringAsync());
                Assert.EndsWith("; charset=utf-8", Header(root, "Content-Type"));
                Assert.Equal("nosniff", Header(root, "X-Content-Type-Options"));
                // Server is sent with an empty value, not left out, so Header returns the empty
                // string rather than null.
                Assert.Equal("", Header(root, "Server"));
                Assert.Contains("frame-src 'self' login.microsoftonline.com", Header(root, "Content-Security-Policy"));
                // Both the root and editor.html hand out the XSRF cookie.
                Assert.True(SetsXsrfToken(root));
                Assert.True(SetsXsrfToken(await sites.Client.GetAsync("/editor.html")));

                // Antiforgery adds its own X-Frame-Options where it hands out a token, so this
                // page, which gets none, shows the setting alone.
                var other = await sites.Client.GetAsync("/other.html");
                Assert.False(SetsXsrfToken(other));
                Assert.Null(Header(other, "X-Frame-Options"));
            }
            // Settings become AppConfiguration keys, as SitesHost.StartAsync builds them.
            using (var sites = await SitesHost.StartAsync("ContentSecurityPolicy=default-src 'none'", "EnableXiFrameOptionsSameOrigin=true"))
            {
                // The global antiforgery filter lets a GET to an MVC action through and stops a
                // POST that carries no token.
                sites.Host.Services.GetRequiredService<ApplicationPartManager>().ApplicationParts.Add(new AssemblyPart(typeof(PingController).Assembly));
                Assert.Equal("pong", await sites.Client.GetStringAsync("/api/ping"));
                Assert.Equal(HttpStatusCode.BadRequest, (await sites.Client.PostAsync("/api/ping", null)).StatusCode);

                var other = await sites.Client.GetAsync("/other.html");
                // A non-empty setting replaces the whole default policy rather than adding to it.
                Assert.Equal("default-src 'none'", Header(other, "Content-Security-Policy"));
                Assert.Equal("SAMEORIGIN", Header(other, "X-Frame-Options"));
            }
        }

        /// <summary>
        /// API paths get three no-cache headers; the private sites path gets none of them.
        /// </summary>
        [Fact]
        public async Task ApiResponsesAreUncacheableButPrivateSites()
        {
            using (var sites = await SitesHost.StartAsync())
            {
                var api = await sites.Client.GetAsync("/api/sites");
                Assert.Equal("no-cache, no-store", Header(api, "Cache-Control"));
                Assert.Equal("0", Header(api, "Expires"));
                Assert.Equal("no-cache", Header(api, "Pragma"));

                var privateSite = await sites.Client.GetAsync("/api/sites/private/page");
                Assert.Null(Header(privateSite, "Cache-Control"));
                Assert.Null(Header(privateSite, "Expires"));
                Assert.Null(Header(privateSite, "Pragma"));
            }
        }

        /// <summary>
        /// SitesHost turns off automatic decompression, so Content-Encoding stays visible and the
        /// body has to be unzipped here.
        /// </summary>
        [Fact]
        public async Task PagesAreGzipped()
        {
            using (var sites = await SitesHost.StartAsync())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "/index.html");
                request.Headers.Add("Accept-Encoding", "gzip");
                var response = await sites.Client.SendAsync(request);
                Assert.Equal("gzip", Header(response, "Content-Encoding"));
                using (var reader = new StreamReader(new GZipStream(await response.Content.ReadAsStreamAsync(), CompressionMode.Decompress)))
                {
                    Assert.Contains("<title>Sites</title>", await reader.ReadToEndAsync());
                }
            }
        }

        /// <summary>
        /// Rebuilds the registration list from ConfigureIoC in a separate collection and resolves
        /// each type-based entry in a scope of the running host. Factory and instance
        /// registrations, which have no ImplementationType, are skipped.
        /// </summary>
        [Fact]
        public async Task RegisteredServicesResolveToTheirClasses()
        {
            using (var sites = await SitesHost.StartAsync())
            using (var scope = sites.Host.Services.CreateScope())
            {
                var registered = new ServiceCollection();
                new Startup(new ConfigurationBuilder().Build()).ConfigureIoC(registered);
                foreach (var service in registered.Where(s => s.ImplementationType != null))
                {
                    // IsType demands the exact class, so a subclass or decorator would fail.
                    Assert.IsType(service.ImplementationType, scope.ServiceProvider.GetRequiredService(service.ServiceType));
                }

                var resolver = scope.ServiceProvider.GetRequiredService<AuditLoggerServiceResolver>();
                Assert.IsType<DataBaseLoggerService>(resolver("DataBase"));
                Assert.IsType<TableStorageLoggerService>(resolver("TableStorage"));
                // A key with no backend throws rather than returning null.
                Assert.Throws<KeyNotFoundException>(() => resolver("Blob"));
            }
        }
    }
}
