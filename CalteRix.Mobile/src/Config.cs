/*
 * Holds app-wide settings as static read-only properties, plus a settable class that groups one
 * gateway's tenant, application, secret and URI values.
 */
namespace CalteRix.Mobile
{
    public static class Config
    {
        public static string DefaultEndpointHost { get; } = "endpoint.example";
        public static bool IsDebug { get; } = false;
        public static AzureGatewayConfig GatewayConfig { get; }

        /// <summary>
        /// Packs one value per mobile platform into a single string as semicolon-separated
        /// name=value pairs.
        /// </summary>
        public static string AppCenterSecret { get; } = "android=<ANDROID_APP_SECRET>;ios=<IOS_APP_SECRET>";

        public class AzureGatewayConfig
        {
            public string TenantId { get; set; }
            public string ApplicationId { get; set; }
            public string Secret { get; set; }
            public string ApplicationIdUri { get; set; }
        }
    }
}
