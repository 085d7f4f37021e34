/*
 * Read-only view of the five settings sections; the values inside each section stay writable.
 */
namespace Brilenex.Settings
{
    public interface IAppSettings
    {
        ICommonSettings Common { get; }

        IPlayerSettings Player { get; } 

        ICloudSettings Cloud { get; }

        IDownloadSettings Download { get; }

        ISubscriptionSettings Subscription { get; }
    }
}
