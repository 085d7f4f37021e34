/*
 * Contract for loading and saving settings objects stored per ID.
 */
namespace Brilenex.Growth.Settings
{
    public interface IGrowthSettingsProvider
    {
        T GetSettings<T>(string id) where T : new();

        void Save<T>(string id, T settings);
    }
}
