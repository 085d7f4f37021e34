namespace Brilenex.MediaSources.Enums
{
    /// <summary>
    /// What a host makes of a URL. Each host uses its own subset: Unsupported, NotSupported,
    /// Unknown, NotValid and Incorrect mean the host does not handle the URL; the other check
    /// results mean it does (a video, a collection, or a link to resolve first). Value, IdFromUrl,
    /// VideoUrl, PlaylistUrl and ChannelUrl mark the kind of a URL found in search results and
    /// channel lookups.
    /// </summary>
    public enum MediaSourceUrlCheckResult
    {
        Unknown,
        Supported,
        Unsupported,
        NotSupported,
        NotValid,
        Incorrect,
        Ok,
        Track,
        Id,
        OriginUrl,
        NeedRedirect,
        Redirect,
        RedirectUrl,
        IsPlaylist,
        IsChannel,
        IsUser,
        IsSearchQuery,
        Value,
        IdFromUrl,
        VideoUrl,
        PlaylistUrl,
        ChannelUrl
    }
}
