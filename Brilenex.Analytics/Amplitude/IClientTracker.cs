namespace Brilenex.Analytics.Amplitude
{
    /// <summary>
    /// Reports in-app purchase steps.
    /// </summary>
    public interface IClientTracker
    {
        void TrackInAppEvent(string category, string action);
    }
}
