/*
 * Reply of both license calls: an active flag and the license details object.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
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
