using System;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers.Exceptions
{
    /// <summary>
    /// Carries the video id in its message when raised by NSigDecoder.
    /// </summary>
    public class NSigDecoderException : Exception
    {
        public NSigDecoderException(string message) : base(message)
        {
        }

        public NSigDecoderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
