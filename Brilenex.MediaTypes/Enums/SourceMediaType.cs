namespace Brilenex.MediaTypes.Enums
{
    /// <summary>
    /// Kind of a downloadable stream as a media source reports it: a container, a stream layout or
    /// the kind of link it is reached through. Unknown comes first so it is the default value.
    /// </summary>
    public enum SourceMediaType
    {
        Unknown,
        Video,
        Audio,
        MuxedStream,
        Mp4,
        WebM,
        Flv,
        ThreeGp,
        AudioDownloadUrl,
        DownloadUrl,
        M3U8
    }
}
