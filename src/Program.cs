/*
 * Builds the web host and runs it. Settings come from an optional appsettings.json in the working
 * directory, then environment variables, then command-line arguments, and later sources override
 * earlier ones. The AppConfiguration section is bound once here to choose between two host setups.
 * Both setups use Startup, the same configuration, wwwroot as web root and IIS integration.
 */
using System.IO;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Prirenor.Cloud.Sites.Services;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace Prirenor.Cloud.Sites
{
    /// <summary>
    /// Startup class of APP
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Main startup entry point
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            // Run blocks the calling thread until the host shuts down.
            BuildWebHost(args).Run();
        }

        /// <summary>
        /// Instantiate a Web Host
        /// </summary>
        /// <param name="args"></param>
        /// <returns>IWebHost</returns>
        public static IWebHost BuildWebHost(string[] args)
        {
            var appConfiguration = new ConfigurationBuilder()
            .SetBasePath(Directory.GetCurrentDirectory())
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
            .AddEnvironmentVariables()
            .AddCommandLine(args)
            .Build();

            var appSettings = new AppSettings();
            // Binding happens before the host exists, so the branch is chosen from the same merged
            // configuration that UseConfiguration later hands to the host.
            appConfiguration.GetSection("AppConfiguration").Bind(appSettings);
            // The comparison is exact and case-sensitive, so "onpremises", any other value, or a
            // missing setting takes the second branch.
            if (appSettings.ExecutionEnvironment == "ONPREMISES")
            {
                return WebHost.CreateDefaultBuilder(args)
                    .UseKestrel(options =>
                    {
                        // Null removes Kestrel's request body size cap, but only in this branch;
                        // the other branch keeps the default limit.
                        options.Limits.MaxRequestBodySize = null;
                    })
                    .UseWebRoot("wwwroot")
                    .UseContentRoot(Directory.GetCurrentDirectory())
                    .UseStartup<Startup>()
                    .UseConfiguration(appConfiguration)
                    .ConfigureLogging((hostingContext, conf) =>
                    {
                        // Removes every logging provider, including those CreateDefaultBuilder
                        // registers, so this branch writes no framework log output unless
                        // providers are added later.
                        conf.ClearProviders();
                    })
                    .UseIISIntegration()
                    .Build();
            }
            else
            {
                return WebHost.CreateDefaultBuilder(args)
                    .UseKestrel()
                    .UseWebRoot("wwwroot")
                    .UseContentRoot(Directory.GetCurrentDirectory())
                    .UseStartup<Startup>()
                    .UseConfiguration(appConfiguration)
                    .UseApplicationInsights() //Start Azure ApplicationInsights service
                    .UseIISIntegration()
                    .Build();
            }
        }
    }
}
