namespace Brilenex.MediaSources
{
    public interface IHostUrlResolver
    {
        /// <summary>
        /// The host that handles the URL, or null when none does.
        /// </summary>
        IMediaSource GetHostByUrl(string url);
    }
}
