using System;
using System.Diagnostics;

namespace Brilenex.Framework
{
    /// <summary>
    /// Runs actions whose failure must not stop the caller.
    /// </summary>
    public static class ActionHelper
    {
        /// <summary>
        /// Runs <paramref name="action"/>; any exception it throws is written to the trace and swallowed.
        /// </summary>
        public static void SafeCall(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Trace.TraceWarning("SafeCall swallowed: {0}", exception);
            }
        }
    }
}
