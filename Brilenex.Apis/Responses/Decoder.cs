/*
 * One decoder entry; Script holds its script text as received.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class Decoder
    {
        [JsonProperty("script")]
        public string Script { get; set; }
    }
}
