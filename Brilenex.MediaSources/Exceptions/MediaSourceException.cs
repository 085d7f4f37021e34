using System;

namespace Brilenex.MediaSources.Exceptions
{
    /// <summary>
    /// A media source could not handle a URL.
    /// </summary>
    public class MediaSourceException : Exception
    {
        public MediaSourceException(string url, string message)
            : base(message)
        {
            Url = url;
        }

        public MediaSourceException(string url, string message, Exception innerException)
            : base(message, innerException)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
