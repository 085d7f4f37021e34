// Stand-in for the Google Analytics sender behind IAnalyticsTracker: writes each event to a log
// file (see EventLog) instead of sending it.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Analytics;
using Brilenex.Framework;

namespace AnalyticsTrackers
{
    public class LoggingAnalyticsTracker : IAnalyticsTracker
    {
        private readonly EventLog _log;

        public LoggingAnalyticsTracker(string logFilePath)
        {
            _log = new EventLog(logFilePath, "ga");
        }

        public Task<TryResult> SendEventGa4Async(string eventName, IDictionary<string, string> eventParameters)
        {
            return Task.FromResult(SendGa4(eventName, eventParameters));
        }

        public void SendEventGa4(string eventName, IDictionary<string, string> eventParameters)
        {
            SendGa4(eventName, eventParameters);
        }

        public Task<TryResult> SendExceptionAsync(string category, string action, string label = null, int? value = null)
        {
            return Task.FromResult(_log.Append("exception",
                EventLog.Pairs("category", category, "action", action, "label", label, "value", value)));
        }

        public Task<TryResult> SendEventAsync(string category, string action, string label = null, int? value = null)
        {
            return Task.FromResult(Send(category, action, label, value));
        }

        public void SendEvent(string category, string action, string label = null, int? value = null)
        {
            Send(category, action, label, value);
        }

        public Task<TryResult> SendDownloadEventAsync(string hostType, bool isAudio, long trackDuration, string format,
            long downloadDuration, bool isEncryptedParameterExist)
        {
            return Task.FromResult(_log.Append("download",
                EventLog.Pairs("hostType", hostType, "isAudio", isAudio, "trackDuration", trackDuration,
                    "format", format, "downloadDuration", downloadDuration,
                    "isEncryptedParameterExist", isEncryptedParameterExist)));
        }

        private TryResult Send(string category, string action, string label, int? value)
        {
            return _log.Append("event", EventLog.Pairs("category", category, "action", action, "label", label, "value", value));
        }

        private TryResult SendGa4(string eventName, IDictionary<string, string> eventParameters)
        {
            return _log.Append(eventName, eventParameters.Select(p => new KeyValuePair<string, object>(p.Key, p.Value)));
        }
    }
}
