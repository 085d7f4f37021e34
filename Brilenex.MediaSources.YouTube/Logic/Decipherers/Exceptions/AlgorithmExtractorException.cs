using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers.Exceptions
{
    /// <summary>
    /// Raised when the unscrambling script cannot be taken from the player script. The message
    /// always starts with the same fixed prefix.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AlgorithmExtractorException : Exception
    {
        public AlgorithmExtractorException(string message)
            : base($"Extract script for decipher failed: {message}")
        {
        }

        public AlgorithmExtractorException(Exception innerException)
            : base("Extract script for decipher failed.", innerException)
        {
        }
    }
}
