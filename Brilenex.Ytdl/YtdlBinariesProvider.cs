/*
 * Resolves where each downloader executable and its download staging file live under the roaming
 * application data folder. Configurations are read once from the provider at construction. Lookups
 * by YtdlType take the first matching configuration and return an empty string when none matches,
 * which callers treat as "no path".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Brilenex.Ytdl.Model;

namespace Brilenex.Ytdl
{
    [ExcludeFromCodeCoverage]
    public class YtdlBinariesProvider : IYtdlBinariesProvider
    {
        private readonly IReadOnlyCollection<YtdlConfiguration> _configurations;
        private readonly string _appLocation;
        private readonly string _msvcr100DllPath;

        public YtdlBinariesProvider(IYtdlConfigurationProvider configurationProvider)
        {
            // Example: a configuration whose relative path is "tool.exe" resolves to <roaming
            // AppData>\<app folder name>\tool.exe.
            _appLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Common.ConfigurationTokens.ApplicationAppDataRoamingName);

            _configurations = configurationProvider.GetConfigurations();
            _msvcr100DllPath = Path.Combine(_appLocation, ConfigurationTokens.Msvcr100DllName);
        }

        public string GetFullPath(YtdlType ytdlType)
        {
            var selectedConfig = _configurations.FirstOrDefault(w => w.YtdlType == ytdlType);

            if (selectedConfig != null)
            {
                return Path.Combine(_appLocation, selectedConfig.YtdlRelativePath);
            }

            return string.Empty;
        }

        public string GetFullTempPath(YtdlType ytdlType)
        {
            var selectedConfig = _configurations.FirstOrDefault(w => w.YtdlType == ytdlType);

            if (selectedConfig != null)
            {
                // The staging path is the final path plus ".tmp", e.g. tool.exe.tmp, so a download
                // never overwrites the live executable; the update service moves it into place
                // later.
                return Path.Combine(_appLocation, selectedConfig.YtdlRelativePath + ".tmp");
            }

            return string.Empty;
        }

        public string GetMsvcr100DllPath() => _msvcr100DllPath;
    }
}
