using System;

namespace Brilenex.Framework
{
    /// <summary>
    /// Date and time helpers.
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC; a local time is converted to UTC first.
        /// </summary>
        public static long GetUnixTimeStampSeconds(this DateTime value)
        {
            var utc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
            return (long)Math.Floor((utc - UnixEpoch).TotalSeconds);
        }
    }
}
