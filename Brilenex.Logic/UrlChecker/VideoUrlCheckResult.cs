namespace Brilenex.Logic.UrlChecker
{
    /// <summary>
    /// Result of checking a URL for a supported video.
    /// </summary>
    public class VideoUrlCheckResult
    {
    }
}
