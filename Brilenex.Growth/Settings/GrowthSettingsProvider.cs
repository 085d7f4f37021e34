/*
 * Reads and writes one JSON settings file per id in a subfolder of the roaming application data
 * folder. Each read and write goes through a ConcurrentExecutor keyed by that file's path.
 */
using Brilenex.Common;
using Brilenex.Framework;
using Brilenex.Threading;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Brilenex.Growth.Settings
{
    public class GrowthSettingsProvider : IGrowthSettingsProvider
    {
        private readonly ConcurrentExecutor _concurrentExecutor;

        public GrowthSettingsProvider()
        {
            _concurrentExecutor = new ConcurrentExecutor();
        }

        /// <summary>
        /// A missing file gives new T(); for HypothesisCheckResult that is the inactive value,
        /// while malformed JSON throws to the caller.
        /// </summary>
        public T GetSettings<T>(string id) where T: new()
        {
            var settingsFileName = GetSettingsFileName(id);
            return _concurrentExecutor.Execute(settingsFileName, () =>
            {
                if (File.Exists(settingsFileName) == false)
                {
                    return new T();
                }

                using var streamReader = File.OpenText(settingsFileName);
                return JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd());
            });
        }

        public void Save<T>(string id, T settings)
        {
            var settingsFileName = GetSettingsFileName(id);
            _concurrentExecutor.Execute(settingsFileName, () => 
            {
                var json = JsonConvert.SerializeObject(settings, Formatting.Indented);
                // File.Create truncates an existing file, so each save replaces the whole content.
                using var fileStream = File.Create(GetSettingsFileName(id));
                using var streamWriter = new StreamWriter(fileStream);
                streamWriter.Write(json);
            });
        }

        private static string GetSettingsFileName(string id)
        {
            // The fully qualified name selects the Brilenex.Common class; unqualified, it would
            // resolve to Brilenex.Growth.ConfigurationTokens.
            var appDataStorageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Brilenex.Common.ConfigurationTokens.ApplicationAppDataRoamingName);
            // Runs on every read and save, so the folder exists before any file access.
            appDataStorageFolder.CreateDirectoryIfMissing();
            return Path.Combine(appDataStorageFolder, id + ".json");
        }
    }
}
