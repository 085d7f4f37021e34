/*
 * Exception for this media source that puts "Facebook error: " in front of every message, with or
 * without an inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Facebook.Exceptions
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class FacebookException : Exception
    {
        public FacebookException(string message) : base($"Facebook error: {message}")
        {
        }

        public FacebookException(string message, Exception innerException) : base($"Facebook error: {message}", innerException)
        {
        }
    }
}
