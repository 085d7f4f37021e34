using System.Collections.Generic;

namespace Brilenex.Analytics.Amplitude
{
    /// <summary>
    /// Product analytics: events and properties of the user.
    /// </summary>
    public interface IAmplitudeTracker
    {
        /// <summary>
        /// Sets one user property, adding it when it is new.
        /// </summary>
        void AddOrUpdateUserField(string name, object value);

        void AddOrUpdateUserFields(IDictionary<string, object> fields);

        /// <summary>
        /// Sends an event; the properties object's public properties become the event properties.
        /// </summary>
        void TrackEvent(string category, object properties);
    }
}
