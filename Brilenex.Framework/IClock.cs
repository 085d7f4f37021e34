using System;

namespace Brilenex.Framework
{
    /// <summary>
    /// Source of the current time, injected so that time can be set in tests.
    /// </summary>
    public interface IClock
    {
        /// <summary>
        /// The current local time.
        /// </summary>
        DateTime Now { get; }

        /// <summary>
        /// The current UTC time.
        /// </summary>
        DateTime UtcNow { get; }
    }
}
