/*
 * Binds the "$type"/"$values" wrapper, which is used both for the file root and for each item's
 * Children.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brilenex.JsonStorage.Models
{
    public class JsonStorage
    {
        [JsonProperty("$type")]
        public string? Type { get; set; }

        [JsonProperty("$values")]
        public List<JsonStorageItem>? Values { get; set; }
    }
}
