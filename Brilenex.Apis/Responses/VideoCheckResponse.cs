/*
 * Reply of the ban check; IsBanned is true when the backend flags the link.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    [JsonObject]
    public class VideoCheckResponse
    {
        [JsonProperty("isBanned")]
        public bool IsBanned { get; set; }
    }
}
