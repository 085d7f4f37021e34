/*
 * Contract for finding settings stored in the earlier format, and for deleting them.
 */
using Brilenex.Framework;

namespace Brilenex.Settings
{
    public interface IOldSettingsProvider
    {
        TryGetResult<IAppSettings> TryGetOldSettings();

        void RemoveOldSettings();
    }
}
