namespace Brilenex.MediaSources.Enums
{
    /// <summary>
    /// A single video or a playlist of videos.
    /// </summary>
    public enum MediaSourceType
    {
        Video,
        Playlist
    }
}
