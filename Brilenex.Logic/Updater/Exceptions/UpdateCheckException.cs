/*
 * Signals a failed update check, prefixing each message with "UpdateCheck Failed:" and optionally
 * wrapping a cause.
 */
using System;

namespace Brilenex.Logic.Updater.Exceptions
{
    public class UpdateCheckException : Exception
    {
        public UpdateCheckException(string message, Exception innerException = null) : base(
            $"UpdateCheck Failed: {message}", innerException)
        {
        }
    }
}
