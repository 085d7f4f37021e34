using Brilenex.Common;
using Brilenex.Framework;

namespace Brilenex.OperatingSystem.Registry
{
    /// <summary>
    /// <see cref="IRegistryAppSettingsProvider"/> over <see cref="IRegistryProvider"/>, under
    /// <c>HKEY_CURRENT_USER\</c> + <see cref="ConfigurationTokens.RegistrySettingsSubKey"/>.
    /// </summary>
    public class RegistryAppSettingsProvider : IRegistryAppSettingsProvider
    {
        /// <summary>
        /// Built once per type. Every value of this provider lives under this one key, so changing
        /// the subkey leaves values stored under the old one unread.
        /// </summary>
        private static readonly string RegistrySettingsKey = RegistryRootTokens.HKEY_CURRENT_USER + "\\" + ConfigurationTokens.RegistrySettingsSubKey;

        private readonly IRegistryProvider _registryProvider;

        public RegistryAppSettingsProvider(IRegistryProvider registryProvider)
        {
            _registryProvider = registryProvider;
        }

        /// <inheritdoc />
        public TryGetResult<string> TryGetValue(string valueName)
        {
            return _registryProvider.TryGetValue(RegistrySettingsKey, valueName);
        }

        /// <inheritdoc />
        public TryResult TrySetValue(string valueName, string value)
        {
            return _registryProvider.TrySetValue(RegistrySettingsKey, valueName, value);
        }

        /// <inheritdoc />
        public TryResult TryDeleteKey(string valueName, bool throwOnMissingValue)
        {
            // Goes through TryDeleteValue, so only the named value is removed, never the settings
            // key itself.
            return _registryProvider.TryDeleteValue(RegistrySettingsKey, valueName, throwOnMissingValue);
        }
    }
}
