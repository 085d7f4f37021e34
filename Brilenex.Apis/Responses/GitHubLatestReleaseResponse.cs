/*
 * Maps the parts of a GitHub latest-release reply that are read here: release identity, tag,
 * timestamps and the downloadable assets. Each GitHubAssets item describes one asset, including
 * its direct download address in BrowserDownloadUrl. Assets has no JsonProperty attribute. It is
 * filled by Json.NET's default name matching, which ignores case, so the reply's assets field
 * still lands there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    [JsonObject("assets")]
    public class GitHubAssets
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("content_type")]
        public string ContentType { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("browser_download_url")]
        public string BrowserDownloadUrl { get; set; }
    }

    [JsonObject]
    public class GitHubLatestReleaseResponse
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("tag_name")]
        public string TagName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("published_at")]
        public DateTime PublishedAt { get; set; }

        public List<GitHubAssets> Assets { get; set; }
    }
}
