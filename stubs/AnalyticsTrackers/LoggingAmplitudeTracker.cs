// Stand-in for the Amplitude tracker: writes each event and user property to a log file (see
// EventLog) instead of sending it.
using System.Collections.Generic;
using Brilenex.Analytics.Amplitude;

namespace AnalyticsTrackers
{
    public class LoggingAmplitudeTracker : IAmplitudeTracker
    {
        private readonly EventLog _log;

        public LoggingAmplitudeTracker(string logFilePath)
        {
            _log = new EventLog(logFilePath, "amplitude");
        }

        public void AddOrUpdateUserField(string name, object value)
        {
            _log.Append("user", EventLog.Pairs(name, value));
        }

        public void AddOrUpdateUserFields(IDictionary<string, object> fields)
        {
            _log.Append("user", fields);
        }

        public void TrackEvent(string category, object properties)
        {
            _log.Append(category, EventLog.PropertiesOf(properties));
        }
    }
}
