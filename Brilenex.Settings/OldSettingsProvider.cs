/*
 * Finds settings stored in the older XML user.config format under two local app-data folders and
 * converts them into the current settings object. TryGetOldSettings picks the most recently
 * accessed user.config beneath those folders. It parses the file through ReadOldSettings and
 * LoadSetting into an OldSettings object, then converts that with ToAppSettings; any exception
 * along the way yields NotFound. Parsing is lenient: unknown elements and keys are skipped, a
 * value that fails to parse keeps its default, and one bad setting does not stop the rest.
 * RemoveOldSettings recursively deletes both folders inside ActionHelper.SafeCall.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.Settings.Enums;

namespace Brilenex.Settings
{
    public class OldSettingsProvider : IOldSettingsProvider
    {
        private const string OldSettingsFileName = "user.config";

        private static readonly IReadOnlyCollection<string> LocalAppDataDirs = new[]
        {
            "MP3Studio",
            "Flvto.biz"
        };

        public TryGetResult<IAppSettings> TryGetOldSettings()
        {
            try
            {
                var localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Missing folders are filtered out before GetFiles, which throws on them. Example:
                // with a user.config in each folder, the one with the later last-access time wins.
                var oldSettingsFilename = LocalAppDataDirs
                    .Select(d => Path.Combine(localAppDataFolder, d))
                    .Where(Directory.Exists)
                    .SelectMany(p => Directory.GetFiles(p, OldSettingsFileName, SearchOption.AllDirectories))
                    .OrderByDescending(File.GetLastAccessTime)
                    .FirstOrDefault();

                // FirstOrDefault returns null when nothing was found; the File.Exists check also
                // covers a file removed since the search.
                if (oldSettingsFilename.IsNullOrWhiteSpace() || File.Exists(oldSettingsFilename) == false)
                    return TryGetResult.NotFound<IAppSettings>();

                var oldSettings = ReadOldSettings(oldSettingsFilename);
                return TryGetResult.Found<IAppSettings>(oldSettings.ToAppSettings());
            }
            catch
            {
                // Malformed XML, unreadable folders and similar failures all count as not found,
                // so loading falls back to defaults.
                return TryGetResult.NotFound<IAppSettings>();
            }
        }

        public void RemoveOldSettings()
        {
            ActionHelper.SafeCall(() =>
            {
                var localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                LocalAppDataDirs.Select(w => Path.Combine(localAppDataFolder, w)).ForEach(w =>
                {
                    ActionHelper.SafeCall(() =>
                    {
                        // Recursive delete removes all files and subfolders, and it throws if the
                        // folder is already gone; each folder gets its own SafeCall.
                        Directory.Delete(w, true);
                    });
                });
            });
        }

        private OldSettings ReadOldSettings(string filename)
        {
            var xml = File.ReadAllText(filename);
            // The whole file is parsed as one XML tree; the root element's name is not checked.
            var doc = XElement.Parse(xml);

            var oldSettings = new OldSettings();

            // Only the two known groups and, inside them, the two known sections are read, matched
            // by local name so namespaces are ignored. When a key repeats, the last occurrence
            // wins.
            foreach (var settingsGroup in doc.Elements())
            {
                if (settingsGroup.Name.LocalName != "userSettings" && settingsGroup.Name.LocalName != "applicationSettings")
                    continue;

                foreach (var settingsSection in settingsGroup.Elements())
                {
                    if (settingsSection.Name.LocalName != "FlvtoYoutubeDownloader.Redesign.Properties.Settings" && settingsSection.Name.LocalName != "MediaDownloader.Redesign.Properties.Settings")
                        continue;

                    foreach (var setting in settingsSection.Elements())
                    {
                        try
                        {
                            // Each setting gets its own try, so one failure, such as an unknown
                            // culture name, drops only that entry.
                            LoadSetting(setting, oldSettings);
                        }
                        catch { }

                    }
                }
            }

            return oldSettings;
        }

        /// <summary>
        /// Reads one setting element with name and serializeAs attributes and a value child.
        /// serializeAs must be non-blank but is otherwise unused; the name alone decides how the
        /// value is parsed.
        /// </summary>
        private void LoadSetting(XElement setting, OldSettings oldSettings)
        {
            string key = null;
            string type = null;
            string data = null;

            if (setting.Name.LocalName != "setting")
                return;
            var nameAttr = setting.Attribute("name");
            if (nameAttr != null)
            {
                key = nameAttr.Value;
            }
            var serializeAsAttr = setting.Attribute("serializeAs");
            if (serializeAsAttr != null)
            {
                type = serializeAsAttr.Value;
            }

            var value = setting.Element("value");
            if (value != null)
            {
                data = value.Value;
            }

            // An element missing any of the three parts, or with a blank value, leaves the field
            // at its default, so a string field cannot be set to empty.
            if (key.IsNullOrWhiteSpace() || type.IsNullOrWhiteSpace() || data.IsNullOrWhiteSpace())
                return;

            // Key matching is exact and case-sensitive; unknown keys have no effect.
            switch (key)
            {
                case "DownloadPath":
                    oldSettings.DownloadPath = data ;
                    break;
                case "HDQuality":
                    StringToBool(data, ref oldSettings.HDQuality);
                    break;
                case "IsSubfolders":
                    StringToBool(data, ref oldSettings.IsSubfolders);
                    break;
                case "IsPopup":
                    StringToBool(data, ref oldSettings.IsPopup);
                    break;
                case "IsWindowsStartup":
                    StringToBool(data, ref oldSettings.IsWindowsStartup);
                    break;
                case "Volume":
                    // Settings files store numbers in the invariant culture, so "0.5" reads the
                    // same whatever the current culture.
                    if (double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out var volume))
                    {
                        oldSettings.Volume = volume;
                    }
                    else
                    {
                        // These early returns end LoadSetting just as break does, leaving the
                        // field unchanged.
                        return;
                    }
                    break;
                case "IsRemoveFromHDD":
                    StringToBool(data, ref oldSettings.IsRemoveFromHDD);
                    break;
                case "DropboxToken":
                    oldSettings.DropboxToken = data ;
                    break;
                case "GoogleDriveFolder":
                    oldSettings.GoogleDriveFolder = data ;
                    break;
                case "IsGoogleDriveAuth":
                    StringToBool(data, ref oldSettings.IsGoogleDriveAuth);
                    break;
                case "Today":
                    // Uses the current culture, unlike Volume; on failure Today stays
                    // default(DateTime).
                    if (DateTime.TryParse(data, out var today))
                    {
                        oldSettings.Today = today;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case "FreeDownloadsLeft":
                    // For example "5" sets 5; text that is not a number keeps the configured
                    // initial value.
                    if (int.TryParse(data, out var freeDownloadsLeft))
                    {
                        oldSettings.FreeDownloadsLeft = freeDownloadsLeft;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case "SubscriptionLicenseStatus":
                    oldSettings.SubscriptionLicenseStatus = data;
                    break;
                case "SelectedCulture":
                    // GetCultureInfo throws for an unknown name; the catch in ReadOldSettings
                    // drops it, and "en" stays.
                    oldSettings.SelectedCulture = CultureInfo.GetCultureInfo(data);
                    break;
                case "NotFirstTime":
                    StringToBool(data, ref oldSettings.NotFirstTime);
                    break;
                case "UpdateMode":
                    // Case-insensitive, so "onlycritical" maps to OnlyCritical; numeric text such
                    // as "2" also parses, to DontUpdate.
                    if (Enum.TryParse(data, true, out UpdateModeEnum updateMode))
                    {
                        oldSettings.UpdateMode = updateMode;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case "OneDriveToken":
                    oldSettings.OneDriveToken = data;
                    break;
            }
        }

        /// <summary>
        /// Assigns only for "true" or "false", ignoring case; any other text keeps the existing
        /// value.
        /// </summary>
        private void StringToBool(string value, ref bool parameter)
        {
            if(bool.TryParse(value, out var parsedValue))
                parameter = parsedValue;
        }
    }
}
