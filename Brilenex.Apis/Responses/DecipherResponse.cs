/*
 * Reply of the decoder lookup: the decoder scripts for a video and the backend's latest decoder
 * hash.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class DecipherResponse
    {
        [JsonProperty("decoders")]
        public List<Decoder> Decoders { get; set; }

        [JsonProperty("latestHash")]
        public string LatestHash { get; set; }
    }
}
