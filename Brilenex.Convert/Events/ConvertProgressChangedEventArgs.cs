using System;

namespace Brilenex.Convert.Events
{
    /// <summary>
    /// How much of the media has been converted so far, out of its whole length.
    /// </summary>
    public class ConvertProgressChangedEventArgs : EventArgs
    {
        public ConvertProgressChangedEventArgs(TimeSpan processedDuration, TimeSpan totalDuration)
        {
            ProcessedDuration = processedDuration;
            TotalDuration = totalDuration;
        }

        public TimeSpan ProcessedDuration { get; }

        public TimeSpan TotalDuration { get; }
    }
}
