/*
 * Exception for failed cloud authentication; the constructors that take no message fall back to a
 * fixed default text, and one of them can also wrap an inner exception.
 */
using System;

namespace Brilenex.Cloud.Exceptions
{
    public class CloudAuthenticateException : Exception
    {
        /// <summary>
        /// Default text shared by both constructors that take no message argument.
        /// </summary>
        private const string AuthenticationExceptionMessage = "Authentication failed";

        public CloudAuthenticateException() : base(AuthenticationExceptionMessage)
        {
        }

        public CloudAuthenticateException(Exception innerException) : base(AuthenticationExceptionMessage, innerException)
        {
        }

        public CloudAuthenticateException(string message) : base(message)
        {
        }

        public CloudAuthenticateException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
