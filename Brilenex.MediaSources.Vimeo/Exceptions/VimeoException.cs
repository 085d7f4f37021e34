using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Vimeo.Exceptions
{
    /// <summary>
    /// Prefixes every message with "Vimeo error: " so host failures are recognizable once wrapped
    /// by MediaSourceException.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class VimeoException : Exception
    {
        public VimeoException(string message) 
            : base ("Vimeo error: " + message)
        {
        }
        
        public VimeoException(string message, Exception innerException) 
            : base ("Vimeo error: " + message, innerException)
        {}
    }
}
