using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Brilenex.Framework.Tasks
{
    /// <summary>
    /// Task helpers.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets <paramref name="task"/> run on without waiting for it; its failure is written to the trace and swallowed.
        /// </summary>
        public static async void RunAndForgetSafeAsync(this Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Trace.TraceWarning("Fire-and-forget task failed: {0}", exception);
            }
        }
    }
}
