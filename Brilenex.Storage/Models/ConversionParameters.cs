/*
 * Holds conversion options, which here are only an HD flag, and round-trips them through JSON with
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Brilenex.Storage.Models
{
    public class ConversionParameters
    {
        public readonly bool IsHd;

        /// <summary>
        /// Newtonsoft.Json builds instances through this constructor, matching the isHd parameter
        /// to the IsHd field.
        /// </summary>
        [JsonConstructorAttribute]
        public ConversionParameters(
            bool isHd = true
        )
        {
            IsHd = isHd;
        }

        /// <summary>
        /// Bad JSON falls back to IsHd true, as does the text null, which parses to a null object
        /// and throws inside the try.
        /// </summary>
        public ConversionParameters(
            string json
        )
        {
            try
            {
                var conversionParameters = JsonConvert.DeserializeObject<ConversionParameters>(json);
                IsHd = conversionParameters.IsHd;
            }
            catch
            {
                IsHd = true;
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
