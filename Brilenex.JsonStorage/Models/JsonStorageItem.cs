/*
 * Newtonsoft binding for one entry in the stored list. An entry's Children is another JsonStorage
 * wrapper, so playlists nest to any depth.
 */
using System;
using Brilenex.Convert.Models;
using Brilenex.JsonStorage.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brilenex.JsonStorage.Models
{
    public class JsonStorageItem
    {
        [JsonProperty("type")]
        public string? Type { get; set; }

        [JsonProperty("Name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        /// <summary>
        /// Format and Status are non-nullable enums read by name. Ignoring null keeps a JSON null
        /// from failing the bind, and an absent value leaves the enum's default member.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("Format", NullValueHandling = NullValueHandling.Ignore)]
        public ConversionFormat Format { get; set; }

        /// <summary>
        /// Hd stays null when absent, and the extension groups children by this nullable value, so
        /// null forms a group of its own.
        /// </summary>
        [JsonProperty("Hd", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Hd { get; set; }

        [JsonProperty("TargetDirectory", NullValueHandling = NullValueHandling.Ignore)]
        public string? TargetDirectory { get; set; }

        [JsonProperty("TagsEdited", NullValueHandling = NullValueHandling.Ignore)]
        public bool? TagsEdited { get; set; }

        [JsonProperty("Id")]
        public string? Id { get; set; }

        [JsonProperty("Description", NullValueHandling = NullValueHandling.Ignore)]
        public JsonStorageItemDescription? Description { get; set; }

        [JsonProperty("DownloadUrl", NullValueHandling = NullValueHandling.Ignore)]
        public Uri? DownloadUrl { get; set; }

        [JsonProperty("ReadyPath")]
        public string? ReadyPath { get; set; }

        /// <summary>
        /// Under the same rule as Format, a missing Status reads as the enum's first member,
        /// Initialized.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("Status", NullValueHandling = NullValueHandling.Ignore)]
        public DownloadStatus Status { get; set; }

        [JsonProperty("LastErrorMessage", NullValueHandling = NullValueHandling.Ignore)]
        public string? LastErrorMessage { get; set; }
        
        [JsonProperty("Children", NullValueHandling = NullValueHandling.Ignore)]
        public JsonStorage? Children { get; set; }
    }
}
