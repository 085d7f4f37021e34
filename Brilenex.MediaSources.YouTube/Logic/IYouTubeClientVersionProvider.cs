/*
 * Declares getting a client version string and conditionally updating it from a JObject.
 */
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public interface IYouTubeClientVersionProvider
    {
        string GetClientVersion();

        void UpdateClientVersionIfNeed(JObject webPlayerContextConfigJObject);
    }
}
