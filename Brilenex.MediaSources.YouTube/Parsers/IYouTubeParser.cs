/*
 * Declares string-based parsing of page and player sources: an InnerTube API key and context, a
 * next-content link, several JObject extractions, some wrapped in TryResult, NFunction name and
 * parameters, and a relative script URL.
 */
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    public interface IYouTubeParser
    {
        string GetInnerTubeApiKey(string page);

        JToken GetInnerTubeContext(string page);

        /// <summary>
        /// Its three inputs match the return types of GetInitialDataJObject, GetInnerTubeApiKey and
        /// GetInnerTubeContext.
        /// </summary>
        YouTubeNextLinkRequestData GetLinkToNextContent(
            JToken initialDataJObject,
            string innerTubeApiKey,
            JToken innerTubeContext);

        TryResult<JObject> GetYtInitialPlayerResponse(string pageSource);

        JObject GetInitialDataJObject(string page);

        TryResult<JObject> GetYtPlayerConfig(string pageSource);

        TryResult<JObject> GetYtPlayerWebPlayerContextConfig(string pageSource);

        string GetNFunctionName(string jsPlayerSource);

        /// <summary>
        /// The functionName can be the result of GetNFunctionName on the same source.
        /// </summary>
        NFunctionParams GetNFunctionParams(string jsPlayerSource, string functionName);

        string GetRelativeJsUrl(string source);
    }
}
