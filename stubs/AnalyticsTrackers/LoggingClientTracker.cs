// Stand-in for the in-app purchase tracker: writes each event to a log file (see EventLog)
// instead of sending it.
using Brilenex.Analytics.Amplitude;

namespace AnalyticsTrackers
{
    public class LoggingClientTracker : IClientTracker
    {
        private readonly EventLog _log;

        public LoggingClientTracker(string logFilePath)
        {
            _log = new EventLog(logFilePath, "inapp");
        }

        public void TrackInAppEvent(string category, string action)
        {
            _log.Append("inapp", EventLog.Pairs("category", category, "action", action));
        }
    }
}
