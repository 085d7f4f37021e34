using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Exceptions
{
    /// <summary>
    /// Parse failures always carry the underlying exception.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class YoutubeParseException : Exception
    {
        public YoutubeParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
