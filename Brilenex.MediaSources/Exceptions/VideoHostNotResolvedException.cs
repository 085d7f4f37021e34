namespace Brilenex.MediaSources.Exceptions
{
    /// <summary>
    /// No known host handles the URL.
    /// </summary>
    public class VideoHostNotResolvedException : MediaSourceException
    {
        public VideoHostNotResolvedException(string url)
            : base(url, $"No media source host handles {url}")
        {
        }
    }
}
