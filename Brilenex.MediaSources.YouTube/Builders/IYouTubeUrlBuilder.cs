/*
 * Builds the YouTube URLs this library requests, each from an ID, key, query or path.
 * YouTubeApiProvider passes GetYoutubePlayerApiUrl's result to new Uri, so that method must return
 * an absolute URL.
 */
namespace Brilenex.MediaSources.YouTube.Builders
{
    public interface IYouTubeUrlBuilder
    {
        string GetVideoUrl ( string      videoId );
        string GetDetailVideoInfoUrl ( string      videoId );
        string GetPreviewSourceUrl ( string  videoId );
        string GetPlaylistUrl ( string       playlistId , string videoId = null );
        string GetYoutubeSearchQueryUrl ( string query );
        string GetYoutubeSearchApiUrl ( string innerTubeApiKey );
        string GetYoutubePlayerApiUrl ( string innerTubeApiKey );
        string GetChannelUrl ( string           channelId );
        string GetUserUrl ( string              userUrl );
        string GetUrlFromRelativePath ( string  relativePath );
    }
}
