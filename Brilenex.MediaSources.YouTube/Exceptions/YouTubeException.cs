using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Exceptions
{
    /// <summary>
    /// General error for this source, with an optional inner exception.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class YouTubeException : Exception
    {
        public YouTubeException(string message)
            : base(message)
        {
        }
        public YouTubeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
