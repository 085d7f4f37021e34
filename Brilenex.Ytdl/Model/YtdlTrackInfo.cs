/*
 * JSON model of one track's metadata, with each property mapped to a Newtonsoft key name,
 * including nested lists of format and thumbnail entries.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brilenex.Ytdl.Model
{
    [ExcludeFromCodeCoverage]
    public class YtdlTrackInfo
    {
        [JsonProperty("format_id")]
        public string DefaultFormatId { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Bound to the underscore-prefixed _filename key, not a plain filename key.
        /// </summary>
        [JsonProperty("_filename")]
        public string FileName { get; set; }

        [JsonProperty("ext")]
        public string DefaultExt { get; set; }

        [JsonProperty("thumbnail")]
        public string DefaultThumbnail { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("fulltitle")]
        public string FullTitle { get; set; }

        [JsonProperty("webpage_url")]
        public string WebPageUrl { get; set; }

        /// <summary>
        /// Duration is a non-nullable double, so NullValueHandling.Ignore skips a JSON null instead
        /// of failing and leaves 0; when serializing, a 0 duration is omitted.
        /// </summary>
        [JsonProperty("duration", DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public double Duration { get; set; }

        [JsonProperty("extractor")]
        public string Extractor { get; set; }

        [JsonProperty("formats")]
        public List<YtdlFormatInfo> Formats { get; set; }

        [JsonProperty("thumbnails")]
        public List<YtdlThumbnailInfo> Thumbnails { get; set; }

        [JsonProperty("uploader")]
        public string Uploader { get; set; }

        /// <summary>
        /// Nullable, so a missing or null timestamp stays null, unlike Duration, which falls back
        /// to 0.
        /// </summary>
        [JsonProperty("timestamp")]
        public long? Timestamp { get; set; }

        [JsonProperty("upload_date")]
        public string UploadDate { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
