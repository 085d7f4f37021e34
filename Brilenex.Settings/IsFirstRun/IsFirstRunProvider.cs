/*
 * Copies the first-run flag from the settings once, at construction, which forces the settings to
 * load. SetupIsFirstRun changes only this copy, never the saved settings.
 */
namespace Brilenex.Settings.IsFirstRun
{
    public class IsFirstRunProvider : IIsFirstRunProvider
    {
        public bool IsFirstRun { get; private set; }

        public IsFirstRunProvider(IAppSettingsProvider appSettingsProvider)
        {
            IsFirstRun = appSettingsProvider.AppSettings.Common.IsFirstRun;
        }

        public void SetupIsFirstRun(bool isFirstRun)
        {
            IsFirstRun = isFirstRun;
        }
    }
}
