/*
 * Sets up dependency injection and the request pipeline for the web app. ConfigureServices binds
 * the AppConfiguration and Features sections to options and sets form, antiforgery, MVC and
 * compression options, then calls ConfigureIoC to register the application services. Configure
 * builds the middleware chain. An inline middleware first adds security and cache headers and
 * issues the antiforgery cookie, and compression, exception handling, the reverse proxy, default
 * and static files and MVC follow it. The antiforgery header name set here must match the header
 * that clients send back with the value of the XSRF-TOKEN cookie.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Prirenor.Cloud.Sites.Services;
using Prirenor.Cloud.Sites.Services.Interfaces;
using Prirenor.Cloud.Sites.Services.Logic;
using Prirenor.Cloud.Sites.Services.Logic.SiteOperations;
using Prirenor.Cloud.Sites.Services.Util.SiteOperations;
using Prirenor.Cloud.Sites.Services.Logic.Workportal;
using Prirenor.Cloud.Sites.Services.Logic.InternalResources;
using Prirenor.Cloud.Sites.Services.Interfaces.InternalResources;
using Prirenor.Cloud.Sites.Services.Logger;
using Prirenor.Cloud.Sites.Services.Interfaces.Font;
using System.Net;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.AspNetCore.Mvc;
using Prirenor.Cloud.Sites.Services.Util;
using Prirenor.Cloud.Sites.Services.Interfaces.Theme;
using Prirenor.Cloud.Sites.Services.Logic.Theme;
using Prirenor.Cloud.Sites.Services.Logic.Font;
using Prirenor.Cloud.Sites.Services.Interfaces.SiteOperations;
using Prirenor.Cloud.Sites.Services.Interfaces.Workportal;
using Prirenor.Cloud.Sites.Services.Interfaces.Logger;
using Prirenor.Cloud.Sites.Services.Exceptions;
using Prirenor.Cloud.Sites.Services.RetryPolicy;
using Prirenor.Cloud.Sites.Services.Filters;
using System.IO.Compression;
using System.Linq;
using Microsoft.AspNetCore.Server.IISIntegration;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.StaticFiles;
using Prirenor.Cloud.Sites.Services.Interfaces.RestHandler;
using Prirenor.Cloud.Sites.Services.Data;
using Prirenor.Cloud.Sites.Services.Audit.Logs;
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services.DA.Util;
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services;
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services.DA;
using Prirenor.Cloud.Sites.Services.Audit.Logs.Services.TableStorage;
using Microsoft.Extensions.Options;

namespace Prirenor.Cloud.Sites
{
    /// <summary>
    /// The host finds ConfigureServices and Configure by name and calls ConfigureServices first, so
    /// services registered there, such as IAntiforgery, can be injected into Configure.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Startup class constructor
        /// </summary>
        /// <param name="configuration"></param>
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Configuration entity sections
        /// </summary>
        public IConfiguration Configuration { get; }

        /// <summary>
        /// Used only when the configured ContentSecurityPolicy is null or empty. A configured value
        /// replaces this string entirely instead of merging with it.
        /// </summary>
        private const string DefaultContentSecurityPolicy = "base-uri 'self' data: *; default-src 'self' data:; style-src 'self' 'unsafe-inline'; style-src-elem * 'unsafe-inline' data: blob:; img-src 'self' data: *; script-src 'self' 'unsafe-inline' 'unsafe-eval'; frame-src 'self' login.microsoftonline.com; font-src * 'self' 'unsafe-inline' data: blob:;";

        /// <summary>
        /// Configures all inyections entities used by the APP
        /// </summary>
        /// <param name="services"></param>
        public void ConfigureServices(IServiceCollection services)
        {
            // Sets the process-wide protocol list that ServicePointManager uses for outgoing
            // connections, here TLS 1.2 and 1.1.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;
            // Makes AppSettings injectable as IOptions<AppSettings>. Configure in this class binds
            // its own separate copy instead of reading these options.
            services.Configure<AppSettings>(Configuration.GetSection("AppConfiguration"));
            services.Configure<Features>(features =>
            {
                // Binding runs inside the delegate, so Features is filled when the options are
                // first resolved, not at registration.
                Configuration.GetSection("Features").Bind(features);
            });
            services.Configure<IISOptions>(options =>
            {
                options.ForwardClientCertificate = false;
            });

            services.Configure<FormOptions>(options =>
            {
                // Caps multipart bodies at 80,000,000 bytes, about 76.3 MiB (80,000,000 /
                // 1,048,576).
                options.MultipartBodyLengthLimit = 80000000;
                // Setting this and the header limit below to int.MaxValue lifts those caps to the
                // largest value an int can hold.
                options.ValueLengthLimit = int.MaxValue;
                options.MultipartHeadersLengthLimit = int.MaxValue;
            });
            
            // Registers the CORS services only.
            services.AddCors();
            ConfigureIoC(services);
            // Antiforgery validation reads the request token from the header named here. The token
            // reaches the client through the XSRF-TOKEN cookie set in Configure.
            services.AddAntiforgery(options => {
                options.HeaderName = "X-XSRF-TOKEN";
                // SameAsRequest marks the antiforgery cookie Secure only when the request arrived
                // over HTTPS.
                options.Cookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;                
            });

            services.AddMvc(options =>
            {
                // app.UseMvc in Configure needs endpoint routing turned off.
                options.EnableEndpointRouting = false;
                // Makes MVC honour the request's Accept header even when it comes from a browser,
                // instead of falling back to the default formatter.
                options.RespectBrowserAcceptHeader = true;
                // Maps a format value such as ?format=png to an output media type. The format
                // "image" maps to image/jpeg.
                options.FormatterMappings.SetMediaTypeMappingForFormat("png", "image/png");
                options.FormatterMappings.SetMediaTypeMappingForFormat("image", "image/jpeg");
                // This is a global filter, so every MVC action but GET, HEAD, OPTIONS and TRACE
                // needs a valid token unless it opts out.
                options.Filters.Add(new AutoValidateAntiforgeryTokenAttribute());
            });

            services.Configure<GzipCompressionProviderOptions>(options =>
            {
                // Fastest gives up some compression ratio to save CPU time per response.
                options.Level = CompressionLevel.Fastest;
            });

            // EnableForHttps keeps its default value, so this middleware leaves responses sent
            // over HTTPS uncompressed.
            services.AddResponseCompression(options =>
            {
                var mimeTypes = new[]
                {
                    "text/plain",
                    "text/css",
                    "application/javascript",
                    "text/html",
                    "application/xml",
                    "text/xml",
                    "application/json",
                    "text/json",
                    "application/octet-stream",
                    "image/svg+xml", 
                    "image/png",
                    "image/apng",
                    "image/jpg",
                    "image/webp",
                    "image/*"
                };
                // Only responses whose content type appears in this list are candidates for
                // compression.
                options.MimeTypes = mimeTypes;  
            });
        }        

        /// <summary>
        /// Configures all the APP endpoints and Middlewares
        /// </summary>
        public void Configure(IApplicationBuilder app, IAntiforgery antiforgery)
        {
            var settings = new AppSettings();
            // Bound once at startup. The closure below reuses these values for every request, so
            // file changes picked up by reloadOnChange do not reach it.
            Configuration.GetSection("AppConfiguration").Bind(settings);

            // Registered first, so these headers are in place before any later middleware writes a
            // response. Headers.Add throws if a key already exists, and this works only because
            // the response is still empty at this point.
            app.Use(async (context, next) =>
            {
                //Security
                context.Response.Headers.Add("Feature-Policy", "accelerometer 'none'; camera 'none'; gyroscope 'none'; magnetometer 'none'; microphone 'none'; payment 'none'; usb 'none'");
                context.Response.Headers.Add("X-Content-Type-Options", "nosniff");
                // For example, an empty setting sends DefaultContentSecurityPolicy, while any
                // configured text is sent as it stands.
                context.Response.Headers.Add("Content-Security-Policy",
                    string.IsNullOrEmpty(settings.ContentSecurityPolicy)
                        ? DefaultContentSecurityPolicy
                        : settings.ContentSecurityPolicy);
                context.Response.Headers.Add("Referrer-Policy", "origin");
                context.Response.Headers.Add("Strict-Transport-Security", "max-age=31536000; includeSubDomains");
                context.Response.Headers.Remove("Server");
                // Replaces any existing Server value with an empty one.
                context.Response.Headers.Add("Server", new string[] { "" });
                context.Response.Headers.Add("X-XSS-Protection", "1");

                context.Response.Headers.Remove("X-Powered-By");
                // X-Frame-Options is sent only when this setting is true.
                if (settings.EnableXiFrameOptionsSameOrigin)
                    context.Response.Headers.Add("X-Frame-Options", "SAMEORIGIN");
                //End security

                //CACHE IN APIS
                string path = context.Request.Path.Value;
                // StartsWith here is case-sensitive. For example, "/api/users" gets the no-cache
                // headers, while "/api/sites/private/x" and "/API/users" do not.
                if (path.StartsWith("/api") && !path.Contains("/sites/private/"))
                {
                    context.Response.Headers.Add("Cache-Control", "no-cache, no-store");
                    context.Response.Headers.Add("Expires", "0");
                    context.Response.Headers.Add("Pragma", "no-cache");
                }

                // Matches "/" and "/Editor.HTML" but not "/index.html". This check runs before
                // UseDefaultFiles rewrites "/" to a default document, so root requests still
                // match.
                if (string.Equals(path, "/", StringComparison.OrdinalIgnoreCase) || string.Equals(path, "/editor.html", StringComparison.OrdinalIgnoreCase))
                {
                    // GetAndStoreTokens writes the antiforgery cookie token and returns the
                    // matching request token. That token is copied into a cookie with HttpOnly
                    // off, so client script can read it and send it in X-XSRF-TOKEN.
                    var tokens = antiforgery.GetAndStoreTokens(context);
                    context.Response.Cookies.Append("XSRF-TOKEN", tokens.RequestToken,
                        new CookieOptions { HttpOnly = false, Secure = context.Request.IsHttps });
                }

                // Later middleware runs only after all headers above have been added.
                await next.Invoke();
            });

            // Placed ahead of the remaining middleware so it wraps and compresses their output.
            app.UseResponseCompression();
            // Sits before the proxy, static files and MVC, so exceptions thrown in those stages
            // pass through it.
            app.UseMiddleware<HttpStatusCodeExceptionMiddleware>();
            app.UseMiddleware<ReverseProxyMiddleware>();            
            // Must precede UseStaticFiles. It rewrites a directory path such as "/" to a default
            // document, which the static file middleware then serves.
            app.UseDefaultFiles();
            app.UseStaticFiles(new StaticFileOptions()
            {
                OnPrepareResponse = delegate (StaticFileResponseContext x)
                {
                    //Security
                    if (x.Context.Response.ContentType?.Length > 0)
                    {
                        // Applies only when a content type is set, including images. For example,
                        // "text/css" becomes "text/css; charset=utf-8" and "image/png" becomes
                        // "image/png; charset=utf-8".
                        x.Context.Response.ContentType = $"{x.Context.Response.ContentType}; charset=utf-8";
                    }
                    //End security
                }
            });

            // Requests that static files do not serve reach MVC last, where the global antiforgery
            // filter applies.
            app.UseMvc();
        }

        /// <summary>
        /// Configures all the inyected classes of the APP
        /// </summary>
        /// <param name="services"></param>
        public void ConfigureIoC(IServiceCollection services)
        {            
            //DEFAULT SERVICES
            services.AddSingleton<IUtilsSites, UtilSites>();
            // Each singleton is created once per container and shared by all concurrent requests,
            // so these implementations are used from many threads at once.
            services.AddSingleton<ISitesCatalogCommon, SitesCatalogCommon>();
            services.AddSingleton<ISiteOperations, SiteOperations>();
            services.AddSingleton<IOperationsFactory, OperationsFactory>();
            services.AddSingleton<IInternalResourcesFactory, InternalResourcesManagerFactory>();
            services.AddSingleton<IActionsFactory, ActionsFactory>();
            services.AddSingleton<IRestHandler, Prirenor.Cloud.Sites.Services.Logic.RestHandler.RestHandler>();
            services.AddSingleton<IWorkportalDataManager, WorkportalDataManager>();
            services.AddSingleton<ILoggerManager, LoggerManager>();
            services.AddSingleton<IThemeManagerFactory, ThemeManagerFactory>();
            services.AddSingleton<IFontManagerFactory, FontManagerFactory>();
            services.AddSingleton<ISitesMigration, SitesMigration>();
            services.AddSingleton<IPublicationData, PublicationData>();
            services.AddSingleton<IAzureStorage, AzureStorage>();
            services.AddSingleton<IImageFileManager, ImageFileManager>();
            services.AddSingleton<ICultureManager, CultureManager>();
            services.AddSingleton<IPagesManager, PagesManager>();
            services.AddSingleton<ISiteResourceManager, SiteResourceManager>();
            services.AddSingleton<IPolicyManager, PolicyManager>();
            services.AddSingleton<IUserManager, UserManager>();
            services.AddSingleton<ICatalogData, CatalogData>();
            services.AddSingleton<ICatalogManager, Services.Catalog.CatalogManager>();
            services.AddSingleton<ISitesManager, SitesManager>();
            services.AddSingleton<ISitesControlsManager, SitesControlsManager>();
            services.AddSingleton<IAppVersionManager, AppVersionManager>();
            services.AddSingleton<IPrirenorAuth, PrirenorAuth>();
            services.AddSingleton<ISitePublicationManager, SitePublicationManager>();
            services.AddSingleton<ISitesInternalUpdates, SitesInternalUpdates>();

            //FILTERS
            services.AddScoped<oAuthAuthenticationAttribute>();

            //AUDIT LOGS
            services.AddSingleton<IAuditLogger, AuditLogger>();
            services.AddSingleton<IAuditLogDA, AuditLogDA>();
            // The audit helpers are singletons, while the logger services below are transient and
            // are created anew on each resolution.
            services.AddSingleton<IAuditLogHelper, AuditLogHelper>();
            #region Logger Implementation for AuditLog
            /*This implementation is to provide the flexibility about which logging service will be used*/
            services.AddTransient<DataBaseLoggerService>();
            services.AddTransient<TableStorageLoggerService>();
            // The resolver maps "DataBase" and "TableStorage" to a freshly resolved logger
            // service, and any other key throws KeyNotFoundException. The provider it captures is
            // the one that resolved the resolver.
            services.AddTransient(serviceProvider => new AuditLoggerServiceResolver(key => key switch
            {
                "DataBase" => serviceProvider.GetService<DataBaseLoggerService>(),
                "TableStorage" => serviceProvider.GetService<TableStorageLoggerService>(),
                _ => throw new KeyNotFoundException()
            }));
            #endregion
        }
    }
}
