/*
 * Sends growth-experiment analytics to two trackers and tags every event with the same fixed
 * category. Plain events go to the general tracker, and property objects and user fields go to the
 * Amplitude tracker.
 */
using Brilenex.Analytics;
using Brilenex.Analytics.Amplitude;

namespace Brilenex.Growth.Analytics
{
    public class GrowthAnalytics : IGrowthAnalytics
    {
        private const string Category = "GrowthHacking";

        private readonly IAnalyticsTracker _analyticsTracker;
        private readonly IAmplitudeTracker _amplitudeTracker;

        public GrowthAnalytics(IAnalyticsTracker analyticsTracker, IAmplitudeTracker amplitudeTracker)
        {
            _analyticsTracker = analyticsTracker;
            _amplitudeTracker = amplitudeTracker;
        }

        public void SendEvent(string id, string? metric = null, int? value = null)
        {
            _analyticsTracker.SendEvent(Category, id, metric, value);
        }

        public void SendAmplitudeEvent(object properties)
        {
            _amplitudeTracker.TrackEvent(Category, properties);
        }

        public void AddOrUpdateAmplitudeTestFields(string testId, string groupName)
        {
            var valueToSend = testId;

            // Only IDs of nine or more characters are shortened, and the tail after the first
            // eight must parse as an int. For example, "abcdefgh0042" sends "42", so leading zeros
            // are lost, and "abcdefghxyz" keeps the whole ID.
            if (testId.Length >= 9 && int.TryParse(testId.Substring(8), out var testNameNumbersOnly))
            {
                valueToSend = testNameNumbersOnly.ToString();
            }

            _amplitudeTracker.AddOrUpdateUserField(valueToSend, groupName);
        }
    }
}
