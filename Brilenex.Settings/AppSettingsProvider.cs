/*
 * Loads the settings once, on first access, and saves them as indented JSON to settings.json in
 * the app data folder. The first read tries sources in order: the settings file, if it exists and
 * parses to a non-null object; then settings found by the old-settings provider; then fresh
 * defaults. Save passes the write to a ConcurrentExecutor keyed by the file path. Listeners on
 * AppSettingsSaved are notified only after a successful write, and any failure surfaces as
 * SaveSettingsException.
 */
using System;
using System.IO;
using Brilenex.Framework;
using Brilenex.OperatingSystem.IO;
using Brilenex.Settings.Exceptions;
using Brilenex.Threading;
using Newtonsoft.Json;

namespace Brilenex.Settings
{
    public class AppSettingsProvider : IAppSettingsProvider
    {
        private const string SettingsFileName = "settings.json";

        private readonly ConcurrentExecutor _concurrentExecutor;
        private readonly IOldSettingsProvider _oldSettingsProvider;
        private readonly IFileProvider _fileProvider;
        private readonly IDirectoryProvider _directoryProvider;
        private readonly string _settingsFilePath;

        private IAppSettings _appSettings;
        /// <summary>
        /// Cached after the first load. Saving also reads this property, so a Save before any read
        /// first loads and then writes what was loaded.
        /// </summary>
        public IAppSettings AppSettings => _appSettings ?? (_appSettings = LoadSettings());

        public AppSettingsProvider(IOldSettingsProvider oldSettingsProvider, IFileProvider fileProvider, IDirectoryProvider directoryProvider)
        {
            _oldSettingsProvider = oldSettingsProvider;
            _fileProvider = fileProvider;
            _directoryProvider = directoryProvider;

            _concurrentExecutor = new ConcurrentExecutor();

            // Computed once here, so the file location is fixed for the provider's lifetime.
            _settingsFilePath = Path.Combine(_directoryProvider.GetAppDataFolder(), SettingsFileName);
        }

        public event EventHandler AppSettingsSaved;

        public void Save()
        {
            _concurrentExecutor.Execute(_settingsFilePath, SaveSettingsAction);
        }

        private void SaveSettingsAction()
        {
            try
            {
                // Serializes through the property, so a first-time save still writes a complete
                // object.
                var settingsJson = JsonConvert.SerializeObject(AppSettings, Formatting.Indented);
                var dir = Path.GetDirectoryName(_settingsFilePath);
                // Creates the folder when the path has a directory part, so the first save into a
                // new app data folder does not fail on a missing directory.
                if (!dir.IsNullOrWhiteSpace())
                    dir.CreateDirectoryIfMissing();
                _fileProvider.WriteAllText(_settingsFilePath, settingsJson);

                // Handlers run inside the try, so an exception thrown by a handler is also wrapped
                // as SaveSettingsException.
                AppSettingsSaved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                throw new SaveSettingsException(ex);
            }
        }

        private IAppSettings LoadSettings()
        {
            // A missing file, or one that fails to read or parse, falls through to the old
            // settings, and the read error is dropped.
            if (_fileProvider.FileExists(_settingsFilePath))
            {
                TryResult<IAppSettings> appSettingsResult = TryReadSettings();

                if (appSettingsResult.IsFaulted == false)
                    return appSettingsResult.Value;
            }

            var oldSettingsTryResult = _oldSettingsProvider.TryGetOldSettings();
            if (oldSettingsTryResult.IsFound == false)
            {
                // The nested initializer sets DownloadPath on the DownloadSettings instance that
                // AppSettings already created, so its other defaults stay.
                return new AppSettings
                {
                    Download =
                    {
                        DownloadPath = _directoryProvider.GetDefaultDownloadFolder()
                    }
                };
            }

            // Migrated values are returned as converted and reach settings.json only on the next
            // Save.
            return oldSettingsTryResult.Value;
        }

        private TryResult<IAppSettings> TryReadSettings()
        {
            try
            {
                var jsonTryResult = _fileProvider.ReadAllText(_settingsFilePath);
                // Rethrowing lets the catch below wrap a read failure the same way as a parse
                // failure.
                if (jsonTryResult.IsFaulted)
                    throw jsonTryResult.Exception;

                // A blank file deserializes to null and fails the same way.
                return new TryResult<IAppSettings>(
                    JsonConvert.DeserializeObject<AppSettings>(jsonTryResult.Value) ?? throw new JsonSerializationException("Settings file is empty"));
            }
            catch (Exception ex)
            {
                // LoadSettings checks only IsFaulted, so the inner exception is not used there.
                return new TryResult<IAppSettings>(new Exception("Can't read settings", ex));
            }
        }
    }
}
