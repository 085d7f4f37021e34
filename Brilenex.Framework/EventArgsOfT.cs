using System;

namespace Brilenex.Framework
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Creates the arguments for <paramref name="value"/>.
        /// </summary>
        public EventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// The value the event is about.
        /// </summary>
        public T Value { get; }
    }
}
