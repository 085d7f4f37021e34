/*
 * JSON reply shape: an isActive flag plus license details under info.
 */
using Newtonsoft.Json;

namespace Brilenextool.Apis.Responses
{
    [JsonObject]
    public class ActiveStatusResponse
    {
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        [JsonProperty("info")]
        public LicenseInfo Info { get; set; }
    }
}
