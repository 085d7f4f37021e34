/*
 * Immutable set of values kept for requesting a following page, including a Json.NET context
 * token. The constructor stores each argument as given, so the JToken reference is shared with the
 * caller.
 */
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Models
{
    public class YouTubeNextLinkRequestData
    {
        public string NextLink { get; }
        public string NextRequestToken { get; }
        public string InnerTubeApiKey { get; }
        public JToken InnerTubeContext { get; }
        public string ClickTrackingParams { get; }

        public YouTubeNextLinkRequestData(string nextLink, string nextRequestToken, string innerTubeApiKey, JToken innerTubeContext, string clickTrackingParams)
        {
            this.NextLink = nextLink;
            this.NextRequestToken = nextRequestToken;
            this.InnerTubeApiKey = innerTubeApiKey;
            this.InnerTubeContext = innerTubeContext;
            this.ClickTrackingParams = clickTrackingParams;
        }
    }
}
