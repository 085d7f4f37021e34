/*
 * Exception type with a message only; the Paddle price service throws it when the price API
 * reports an unsuccessful result.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.InApps.Paddle.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class PaddleUnsuccessfulOperationResultException : Exception
    {
        public PaddleUnsuccessfulOperationResultException(string message) : base(message) { }
    }
}
