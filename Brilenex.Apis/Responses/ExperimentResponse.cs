/*
 * Experiment reply mapped onto public fields: the active flag and the raw data text.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class ExperimentResponse
    {
        [JsonProperty("isActive")]
        public bool IsActive;

        [JsonProperty("data")]
        public string Data;
    }
}
