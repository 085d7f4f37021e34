using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Brilenex.Framework
{
    /// <summary>
    /// Lets a <see cref="TimeSpan"/> be awaited as a delay.
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Awaiter of <see cref="Task.Delay(TimeSpan)"/>.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this TimeSpan delay)
        {
            return Task.Delay(delay).GetAwaiter();
        }
    }
}
