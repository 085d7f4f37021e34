namespace Brilenex.Apis
{
    /// <summary>
    /// Shared settings for the backend clients; timeouts are whole seconds and converted with
    /// TimeSpan.FromSeconds by callers.
    /// </summary>
    public static class ConfigurationTokens
    {
        public static readonly string DefaultBaseUrl = "https://api.downloader.example/";
        public static readonly string ShopBaseUrl = "https://store.downloader.example";
        public static readonly string PaymentInfoUrl = "https://stripe.com/legal/end-users";
        public static readonly int DefaultTimeoutSeconds = 10;
        public static readonly int FastTimeoutSeconds = 3;

        /// <summary>
        /// Sent as the app parameter on update and licence calls and as the first word of the
        /// User-Agent header.
        /// </summary>
        public static readonly string ApiAppName = "YouTubeDownloaderWindowsRedesign";

        /// <summary>
        /// Path key and stamp key of the search-partner lookup service.
        /// </summary>
        public static readonly string SearchPartnersApiKey = "YOUR_SEARCH_PARTNERS_API_KEY";
        public static readonly string SearchPartnersPrivateKey = "YOUR_SEARCH_PARTNERS_PRIVATE_KEY";

        /// <summary>
        /// How many days back the search add-on's last use still counts.
        /// </summary>
        public static readonly int MaxDaysForSearchLicense = 14;
    }
}
