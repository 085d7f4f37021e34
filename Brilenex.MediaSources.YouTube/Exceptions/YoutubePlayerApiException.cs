using System;

namespace Brilenex.MediaSources.YouTube.Exceptions
{
    /// <summary>
    /// Errors from the player API, with or without an inner exception.
    /// </summary>
    public class YoutubePlayerApiException : Exception
    {
        public YoutubePlayerApiException(string message) : base(message)
        {
        }

        public YoutubePlayerApiException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
