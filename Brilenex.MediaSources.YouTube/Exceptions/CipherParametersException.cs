using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Exceptions
{
    /// <summary>
    /// Raised when cipher parameters cannot be obtained. The message tells the user to retry.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CipherParametersException : Exception
    {
        public CipherParametersException() : base("Can't get cipher parameters, try again later.")
        {
        }

        public CipherParametersException(Exception innerException) : base("Can't get cipher parameters, try again later.", innerException)
        {
        }
    }
}
