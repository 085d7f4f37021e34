/*
 * Contract for a first-run flag that is read once and can be overridden at runtime.
 */
namespace Brilenex.Settings.IsFirstRun
{
    public interface IIsFirstRunProvider
    {
        bool IsFirstRun { get; }

        void SetupIsFirstRun(bool isFirstRun);
    }
}
