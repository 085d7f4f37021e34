/*
 * Both constructors prefix the message with a fixed label, e.g. "Wrong id" becomes "TikTok error:
 * Wrong id".
 */
using System;

namespace Brilenex.MediaSources.TikTok.Exceptions
{
    public class TikTokException : Exception
    {
        public TikTokException(string message) : base("TikTok error: " + message)
        {
        }

        public TikTokException(string message, Exception innerException) : base("TikTok error: " + message, innerException)
        {
        }
    }
}
