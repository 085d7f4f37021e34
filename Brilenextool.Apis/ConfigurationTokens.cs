namespace Brilenextool.Apis
{
    public static class ConfigurationTokens
    {
        /// <summary>
        /// Base address used by the convenience constructor of BrilenextoolApiClient; request paths
        /// are resolved relative to it.
        /// </summary>
        public static readonly string DefaultBaseUrl = "https://service.example";
        public static readonly string ShopBaseUrl = "https://shop.example";
    }
}
