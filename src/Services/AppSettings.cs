namespace Prirenor.Cloud.Sites.Services
{
    /// <summary>
    /// Settings of the section AppConfiguration
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// ONPREMISES starts the on-premises host; any other value the cloud host
        /// </summary>
        public string ExecutionEnvironment { get; set; }

        /// <summary>
        /// Replaces the default Content-Security-Policy header when not empty
        /// </summary>
        public string ContentSecurityPolicy { get; set; }

        /// <summary>
        /// Adds the header X-Frame-Options SAMEORIGIN to every response
        /// </summary>
        public bool EnableXiFrameOptionsSameOrigin { get; set; }

        /// <summary>
        /// Path prefix whose requests are sent to ReverseProxyUrl, such as /proxy
        /// </summary>
        public string ReverseProxyPath { get; set; }

        /// <summary>
        /// Base address of the reverse proxy target, such as http://127.0.0.1:8081
        /// </summary>
        public string ReverseProxyUrl { get; set; }
    }
}
