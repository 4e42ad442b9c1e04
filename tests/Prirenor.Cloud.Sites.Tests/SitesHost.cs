/*
 * Wraps the real host built by Program.BuildWebHost on a free loopback port, passing each setting
 * as an AppConfiguration command-line key. It exposes an HttpClient aimed at the address the
 * server actually bound. Dispose releases the client first, then the host.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Prirenor.Cloud.Sites.Tests
{
    /// <summary>
    /// The real host started by Program.BuildWebHost on a free port of 127.0.0.1
    /// </summary>
    public sealed class SitesHost : IDisposable
    {
        public IWebHost Host { get; }
        public HttpClient Client { get; }

        private SitesHost(IWebHost host)
        {
            Host = host;
            var address = host.ServerFeatures.Get<IServerAddressesFeature>().Addresses.First();
            // Cookies and decompression are off, so tests see the raw Set-Cookie values and the
            // gzip Content-Encoding.
            Client = new HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.None }) { BaseAddress = new Uri(address) };
        }

        public static async Task<SitesHost> StartAsync(params string[] settings)
        {
            // Each setting such as X=Y becomes the argument --AppConfiguration:X=Y.
            var host = Program.BuildWebHost(new[] { "--urls", "http://127.0.0.1:0" }.Concat(settings.Select(s => "--AppConfiguration:" + s)).ToArray());
            await host.StartAsync();
            return new SitesHost(host);
        }

        public void Dispose()
        {
            Client.Dispose();
            Host.Dispose();
        }
    }
}
