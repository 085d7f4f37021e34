using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers.Exceptions
{
    /// <summary>
    /// Raised when no usable rule set can be obtained. The message is the same whatever the cause,
    /// so read the inner exception for details.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ApiDeciphererException : Exception
    {
        public ApiDeciphererException() : base("Can't decipher signature, try again later.")
        {
        }

        public ApiDeciphererException(Exception innerException) : base("Can't decipher signature, try again later.", innerException)
        {
        }
    }
}
