using System;
using System.Threading.Tasks;

namespace Brilenex.Threading
{
    /// <summary>
    /// Pauses between requests to a site, so they do not come at a fixed rhythm.
    /// </summary>
    public static class WaitHelper
    {
        private const int MinDelayMilliseconds = 200;
        private const int MaxDelayMilliseconds = 700;
        private static readonly Random Random = new Random();

        /// <summary>
        /// Waits a random time between 200 and 700 milliseconds.
        /// </summary>
        public static Task WaitRandomAsync()
        {
            int delay;
            lock (Random)
            {
                delay = Random.Next(MinDelayMilliseconds, MaxDelayMilliseconds + 1);
            }

            return Task.Delay(delay);
        }
    }
}
