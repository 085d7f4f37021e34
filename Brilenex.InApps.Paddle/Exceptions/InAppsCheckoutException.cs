/*
 * Exception type that carries only a message, or a message plus the inner exception that caused
 * it.
 */
using System;

namespace Brilenex.InApps.Paddle.Exceptions
{
    public class InAppsCheckoutException : Exception
    {
        public InAppsCheckoutException(string message) : base(message){}
        public InAppsCheckoutException(string message, Exception innerException) : base(message, innerException){}
    }
}
