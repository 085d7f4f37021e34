using Brilenex.Framework;

namespace Brilenex.OperatingSystem.Registry
{
    /// <summary>
    /// Text values under the application's registry key (current user), by bare value name.
    /// </summary>
    public interface IRegistryAppSettingsProvider
    {
        /// <summary>
        /// The value; not found when missing or unreadable.
        /// </summary>
        TryGetResult<string> TryGetValue(string valueName);

        /// <summary>
        /// Writes the value as a string.
        /// </summary>
        TryResult TrySetValue(string valueName, string value);

        /// <summary>
        /// Deletes the value; a missing one fails only when <paramref name="throwOnMissingValue"/> is true.
        /// </summary>
        TryResult TryDeleteKey(string valueName, bool throwOnMissingValue);
    }
}
