/*
 * A host-specific error whose message always starts with "Dailymotion error: ". The host throws it
 * for bad URLs, blank ids and unusable formats.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Dailymotion.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class DailymotionException : Exception
    {
        public DailymotionException(string message)
            : base($"Dailymotion error: {message}")
        {
        }

        public DailymotionException(string message, Exception innerException)
            : base($"Dailymotion error: {message}", innerException)
        {
        }
    }
}
