/*
 * Contract for fetching a video's player data as a JObject, with any failure reported in the
 * returned TryResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Api
{
    public interface IYouTubeApiProvider
    {
        Task < TryResult < JObject > > GetPlayerInfoAsAndroidAsync ( string videoId , string innerTubeApiKey , CancellationToken cancellationToken = default );
    }
}
