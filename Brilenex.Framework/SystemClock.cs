using System;

namespace Brilenex.Framework
{
    /// <summary>
    /// <see cref="IClock"/> over the machine's clock.
    /// </summary>
    public sealed class SystemClock : IClock
    {
        /// <inheritdoc />
        public DateTime Now => DateTime.Now;

        /// <inheritdoc />
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
