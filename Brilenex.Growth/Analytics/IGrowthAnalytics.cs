/*
 * Contract for sending growth events, Amplitude event properties and the user's experiment group
 * field.
 */
namespace Brilenex.Growth.Analytics
{
    public interface IGrowthAnalytics
    {
        void SendEvent(string id, string? metric = null, int? value = null);

        void SendAmplitudeEvent(object properties);

        void AddOrUpdateAmplitudeTestFields(string testId, string groupName);
    }
}
