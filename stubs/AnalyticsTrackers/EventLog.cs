// Stand-in for the analytics servers: appends each tracked event, with its properties, as one
// line to a log file instead of sending it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brilenex.Framework;

namespace AnalyticsTrackers
{
    /// <summary>
    /// One tab-separated line per event: UTC time, tracker, event, then name=value pairs.
    /// </summary>
    internal sealed class EventLog
    {
        private static readonly object Sync = new object();

        private readonly string _path;
        private readonly string _tracker;

        public EventLog(string path, string tracker)
        {
            _path = path;
            _tracker = tracker;
        }

        public TryResult Append(string name, IEnumerable<KeyValuePair<string, object>> properties)
        {
            var fields = new[] { DateTime.UtcNow.ToString("o"), _tracker, name }
                .Concat(properties.Select(p => $"{p.Key}={Format(p.Value)}"));
            try
            {
                lock (Sync)
                {
                    File.AppendAllText(_path, string.Join("\t", fields) + Environment.NewLine);
                }

                return TryResult.Success;
            }
            catch (Exception e)
            {
                return new TryResult(e);
            }
        }

        public static IEnumerable<KeyValuePair<string, object>> Pairs(params object[] namesAndValues)
        {
            for (var i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                yield return new KeyValuePair<string, object>((string)namesAndValues[i], namesAndValues[i + 1]);
            }
        }

        /// <summary>
        /// The object's public properties.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, object>> PropertiesOf(object properties)
        {
            return properties.GetType().GetProperties()
                .Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(properties)));
        }

        private static string Format(object value)
        {
            return (Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty)
                .Replace("\t", " ").Replace("\r", " ").Replace("\n", " ");
        }
    }
}
