/*
 * Nested metadata block of a stored item. Duration and Date are non-nullable, so a block that
 * omits them reads as TimeSpan.Zero and DateTime.MinValue, and the record's fallbacks apply only
 * when the whole block is missing.
 */
using System;
using Newtonsoft.Json;

namespace Brilenex.JsonStorage.Models
{
    public class JsonStorageItemDescription
    {
        [JsonProperty("Title")]
        public string? Title { get; set; }

        [JsonProperty("PreviewUrl")]
        public Uri? PreviewUrl { get; set; }

        [JsonProperty("Duration")]
        public TimeSpan Duration { get; set; }

        [JsonProperty("Size")]
        public long Size { get; set; }

        [JsonProperty("Date")]
        public DateTime Date { get; set; }

        [JsonProperty("Artist", NullValueHandling = NullValueHandling.Ignore)]
        public string? Artist { get; set; }

        [JsonProperty("SongTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string? SongTitle { get; set; }

        [JsonProperty("Id")]
        public string? Id { get; set; }
    }
}
