/*
 * Exception for Instagram failures whose message always begins with "Instagram error: ", with or
 * without a wrapped inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Instagram.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InstagramException : Exception
    {
        public InstagramException(string message) : base("Instagram error: " + message)
        {

        }

        public InstagramException(string message, Exception innerException) : base("Instagram error: " + message, innerException)
        {

        }
    }
}
