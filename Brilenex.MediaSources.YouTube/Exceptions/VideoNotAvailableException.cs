using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Exceptions
{
    /// <summary>
    /// Raised with a caller-supplied message when a video cannot be used.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class VideoNotAvailableException : Exception
    {
        public VideoNotAvailableException(string message) : base(message)
        {
        }
    }
}
