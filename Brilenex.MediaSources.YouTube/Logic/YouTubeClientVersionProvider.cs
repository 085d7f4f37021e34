/*
 * Holds the client version string sent with requests, starting from a value stored in the
 * registry-backed app settings and falling back to a configured constant when none is held.
 * UpdateClientVersionIfNeed reads a version from a player config JSON object and checks it against
 * a digits-and-dots pattern. The first accepted value that differs from the current one replaces
 * it in memory and is written back to the settings. Once a value is stored or found equal,
 * _isUpdated makes every later call return at once, so the update happens at most once per
 * instance.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Extensions;
using Brilenex.OperatingSystem.Registry;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public class YouTubeClientVersionProvider : IYouTubeClientVersionProvider
    {
        /// <summary>
        /// Needs a digit at both ends with only digits and dots between, so "2.3.1" passes while
        /// "7", "2." or "v2" fail.
        /// </summary>
        private const string ClientVersionRegexPattern = @"^\d[\d\.]*\d$";
        private const string YouTubeClientVersionRegistryKeyName = "YoutubeClientVersion";
        private const string ClientVersionJsonKey = "innertubeContextClientVersion";
        /// <summary>
        /// Static, so this lock is shared by every instance of the class.
        /// </summary>
        private static readonly object LockObject = new object();

        private readonly IRegistryAppSettingsProvider _registryAppSettingsProvider;

        private bool _isUpdated;
        private string _clientVersion = string.Empty;

        public YouTubeClientVersionProvider(
            IRegistryAppSettingsProvider registryAppSettingsProvider
            )
        {
            _registryAppSettingsProvider = registryAppSettingsProvider;

            var registryClientVersionResult = _registryAppSettingsProvider
                .TryGetValue(YouTubeClientVersionRegistryKeyName);

            // A stored value that fails the pattern is ignored and the field stays empty, so
            // GetClientVersion falls back to the constant.
            if (registryClientVersionResult.IsFound && IsValidClientVersion(registryClientVersionResult.Value))
                _clientVersion = registryClientVersionResult.Value;
        }

        public string GetClientVersion()
        {
            if (!_clientVersion.IsNullOrWhiteSpace()) 
                return _clientVersion;

            return ConfigurationTokens.RequestHeaderVersionValue;
        }

        public void UpdateClientVersionIfNeed(JObject? webPlayerContextConfigJObject)
        {
            if (_isUpdated)
                return;

            // An exception while reading or storing is swallowed and leaves _isUpdated unset, so a
            // later call can retry.
            try
            {
                var clientVersion = webPlayerContextConfigJObject
                    ?.GetAllTokensWithName(ClientVersionJsonKey)
                    ?.FirstOrDefault()
                    ?.ToString()
                    ?.Trim();

                // An empty or malformed value returns without setting _isUpdated, letting a later
                // call try another object.
                if (clientVersion.IsNullOrWhiteSpace()) 
                    return;

                if (!IsValidClientVersion(clientVersion!)) 
                    return;

                // A case-insensitive match with the current value ends updating without writing to
                // the settings.
                if (clientVersion.IsEqualsIgnoreCase(_clientVersion))
                {
                    _isUpdated = true;
                    return;
                }

                lock (LockObject)
                {
                    // Rechecked under the lock so a concurrent call that already stored a version
                    // is neither overwritten nor written twice.
                    if (_isUpdated)
                        return;

                    _clientVersion = clientVersion!;

                    _registryAppSettingsProvider
                        .TrySetValue(YouTubeClientVersionRegistryKeyName, clientVersion!);

                    _isUpdated = true;
                }
            }
            catch
            {
                // ignored
            }
        }

        private bool IsValidClientVersion(string clientVersionString)
        {
            return Regex.IsMatch(clientVersionString, ClientVersionRegexPattern);
        }
    }
}
