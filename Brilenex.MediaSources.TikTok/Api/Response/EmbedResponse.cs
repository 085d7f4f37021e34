/*
 * Holds the reply of the oembed endpoint, which TikTokEmbedApi deserializes with Newtonsoft.Json;
 * each property maps to the snake_case JSON key named in its attribute.
 */
using Newtonsoft.Json;
using System;

namespace Brilenex.MediaSources.TikTok.Api.Response
{
    public class EmbedResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// TikTokHost builds a full video link from this value by trimming a trailing slash and
        /// appending "/video/" and the id.
        /// </summary>
        [JsonProperty("author_url")]
        public string AuthorUrl { get; set; }

        [JsonProperty("author_name")]
        public string AuthorName { get; set; }

        [JsonProperty("width")]
        public string Width { get; set; }

        [JsonProperty("height")]
        public string Height { get; set; }

        [JsonProperty("html")]
        public string Html { get; set; }

        /// <summary>
        /// Thumbnail sizes bind as integers, while Width and Height above keep the JSON value as
        /// text.
        /// </summary>
        [JsonProperty("thumbnail_width")]
        public long ThumbnailWidth { get; set; }

        [JsonProperty("thumbnail_height")]
        public long ThumbnailHeight { get; set; }

        [JsonProperty("thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        [JsonProperty("provider_url")]
        public string ProviderUrl { get; set; }

        [JsonProperty("provider_name")]
        public string ProviderName { get; set; }
    }
}
