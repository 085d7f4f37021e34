namespace Brilenex.MediaSources.Enums
{
    /// <summary>
    /// The site a media source host serves. The name is reported to analytics and shown in error
    /// texts. Video is what the Vimeo host reports.
    /// </summary>
    public enum MediaSourceHostType
    {
        Instagram,
        TikTok,
        Dailymotion,
        Facebook,
        Video,
        YouTube,
        SoundCloud
    }
}
