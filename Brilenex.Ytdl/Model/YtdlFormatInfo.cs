/*
 * Maps one entry of a format list in the tool's JSON output through Newtonsoft attributes; the
 * serializer matches the JsonProperty keys, not the property names. Numeric fields are nullable,
 * so a key missing from the JSON leaves null rather than zero, and the debugger shows id, format,
 * extension and size.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brilenex.Ytdl.Model
{
    [ExcludeFromCodeCoverage]
    [DebuggerDisplay("id = {Id}; format = {Format}; ext = {Ext}; height = {Height}; width = {Width}")]
    public class YtdlFormatInfo
    {
        [JsonProperty("format_id")]
        public string Id { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("format_note")]
        public string FormatNote { get; set; }

        /// <summary>
        /// Request headers as a key/value map; stays null when the JSON has no such key.
        /// </summary>
        [JsonProperty("http_headers")]
        public Dictionary<string, string> HttpHeaders { get; set; }

        [JsonProperty("ext")]
        public string Ext { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("fps")]
        public double? Fps { get; set; }

        [JsonProperty("filesize")]
        public long? FileSize { get; set; }

        [JsonProperty("player_url")]
        public string PlayerUrl { get; set; }

        [JsonProperty("asr")]
        public int? AudioSampleRate { get; set; }

        [JsonProperty("acodec")]
        public string AudioCodec { get; set; }

        [JsonProperty("vcodec")]
        public string VideoCodec { get; set; }

        [JsonProperty("height")]
        public int? Height { get; set; }

        [JsonProperty("width")]
        public int? Width { get; set; }
        
        [JsonProperty("abr")]
        public double? AudioBitRate { get; set; }
        
        /// <summary>
        /// Filled from the "tbr" key, whatever the property name suggests.
        /// </summary>
        [JsonProperty("tbr")]
        public double? VideoAudioBitrate { get; set; }
        
        
        [JsonProperty("protocol")]
        public string? Protocol { get; set; }
        
        [JsonProperty("container")]
        public string? Container { get; set; }
    }
}
