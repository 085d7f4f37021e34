/*
 * Update-check reply: a collection of changes, each describing one version. Each change has a
 * critical flag, the version text and number, a single download link plus a list of links, info
 * text and an args string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class UpdateInfoResponse
    {
        [JsonProperty("isCritical")]
        public bool IsCriticalVersion { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("downloadLink")]
        public string Link { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonProperty("downloadLinks")]
        public IReadOnlyCollection<string> Links { get; set; }

        [JsonProperty("versionNumber")]
        public int VersionNumber { get; set; }

        [JsonProperty("args")]
        public string Arguments { get; set; }
    }

    [JsonObject]
    public class UpdateResponse
    {
        [JsonProperty("changes")]
        public IReadOnlyCollection<UpdateInfoResponse> Changes { get; set; }
    }
}
