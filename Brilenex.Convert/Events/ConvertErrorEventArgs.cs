using System;

namespace Brilenex.Convert.Events
{
    /// <summary>
    /// Why a conversion failed.
    /// </summary>
    public class ConvertErrorEventArgs : EventArgs
    {
        public ConvertErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
