/*
 * General cloud exception that always needs a message and can wrap the exception that caused it.
 */
using System;

namespace Brilenex.Cloud.Exceptions {
    public class CloudException : Exception {
        public CloudException (string message) : base (message) { }
        public CloudException (string message, Exception innerException) : base (message, innerException) { }
    }
}
