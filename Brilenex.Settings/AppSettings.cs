/*
 * Root settings object that groups five sections, each created with its defaults. The JsonProperty
 * names set the top-level JSON keys. The initializers give Json.NET existing concrete objects to
 * fill in, since it cannot build the interface types itself.
 */
using Newtonsoft.Json;

namespace Brilenex.Settings
{
    public class AppSettings : IAppSettings
    {
        [JsonProperty(PropertyName = "CommonSettings")]
        public ICommonSettings Common { get; set; } = new CommonSettings();

        [JsonProperty(PropertyName = "PlayerSettings")]
        public IPlayerSettings Player { get; set; } = new PlayerSettings();

        [JsonProperty(PropertyName = "CloudSettings")]
        public ICloudSettings Cloud { get; set; } = new CloudSettings();

        [JsonProperty(PropertyName = "DownloadSettings")]
        public IDownloadSettings Download { get; set; } = new DownloadSettings();

        [JsonProperty(PropertyName = "SubscriptionSettings")]
        public ISubscriptionSettings Subscription { get; set; } = new SubscriptionSettings();
    }
}
