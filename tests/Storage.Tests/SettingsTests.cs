using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brilenex.OperatingSystem.IO;
using Brilenex.Settings;
using Brilenex.Settings.Enums;
using Brilenex.Settings.IsFirstRun;
using Xunit;

namespace Storage.Tests
{
    public class SettingsTests : AppDataTest
    {
        /// <summary>
        /// Each provider reads from disk again, so a second one shows only what was saved.
        /// </summary>
        private static AppSettingsProvider NewProvider() =>
            new AppSettingsProvider(new OldSettingsProvider(), new FileProvider(), new DirectoryProvider());

        [Fact]
        public void SavesAndReloadsSettingsAndFirstRunFlag()
        {
            var provider = NewProvider();
            var settings = provider.AppSettings;
            // With no settings file the download path is the default folder.
            Assert.Equal(new DirectoryProvider().GetDefaultDownloadFolder(), settings.Download.DownloadPath);
            Assert.True(new IsFirstRunProvider(provider).IsFirstRun);
            settings.Common.IsFirstRun = false;
            settings.Common.Locale = CultureInfo.GetCultureInfo("fr-FR");
            settings.Common.UpdateMode = UpdateModeEnum.DontUpdate;
            settings.Cloud.DropboxToken = "token-1";
            settings.Download.MaxDownloads = 7;
            var saved = 0;
            // Attached after the changes, so only the Save below is counted; one Save raises one
            // event.
            provider.AppSettingsSaved += (s, e) => saved++;

            provider.Save();

            // A new provider, so the values come from the saved file.
            var reloaded = NewProvider();
            var again = reloaded.AppSettings;
            Assert.Equal(1, saved);
            Assert.Equal(new object[] { "fr-FR", UpdateModeEnum.DontUpdate, "token-1", 7 },
                new object[] { again.Common.Locale.Name, again.Common.UpdateMode, again.Cloud.DropboxToken, again.Download.MaxDownloads });
            Assert.False(new IsFirstRunProvider(reloaded).IsFirstRun);
        }

        [Fact]
        public void BlankSettingsFileFallsBackToDefaults()
        {
            var appData = Directory.CreateDirectory(new DirectoryProvider().GetAppDataFolder()).FullName;
            // A whitespace-only file gives defaults, the same as a missing one.
            File.WriteAllText(Path.Combine(appData, "settings.json"), " \n");

            Assert.Equal(new DirectoryProvider().GetDefaultDownloadFolder(), NewProvider().AppSettings.Download.DownloadPath);
        }

        [Fact]
        public void CorruptSettingsFileFallsBackToOldUserConfig()
        {
            // The folder names under local application data are the code's own.
            var dirs = (IReadOnlyCollection<string>)typeof(OldSettingsProvider)
                .GetField("LocalAppDataDirs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Under Root/local, the XDG_DATA_HOME set by AppDataTest, using the last listed folder
            // name.
            var configDir = Directory.CreateDirectory(Path.Combine(Root, "local", dirs.Last(), "App_Url_x1", "2.1.0.0")).FullName;
            // NotFirstTime True is checked as IsFirstRun false; Volume "loud" is not a number and
            // ends as 0.5.
            File.WriteAllText(Path.Combine(configDir, "user.config"), @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <userSettings>
    <MediaDownloader.Redesign.Properties.Settings>
      <setting name=""DownloadPath"" serializeAs=""String""><value>/home/u/Music</value></setting>
      <setting name=""NotFirstTime"" serializeAs=""String""><value>True</value></setting>
      <setting name=""SelectedCulture"" serializeAs=""String""><value>de-DE</value></setting>
      <setting name=""UpdateMode"" serializeAs=""String""><value>OnlyCritical</value></setting>
      <setting name=""Volume"" serializeAs=""String""><value>loud</value></setting>
      <setting name=""DropboxToken"" serializeAs=""String""><value>old-token</value></setting>
    </MediaDownloader.Redesign.Properties.Settings>
  </userSettings>
</configuration>");
            var appData = Directory.CreateDirectory(new DirectoryProvider().GetAppDataFolder()).FullName;
            // Cut-off JSON, so the settings file is corrupt and the old user.config is read
            // instead.
            File.WriteAllText(Path.Combine(appData, "settings.json"), "{\"CommonSettings\": {");

            var settings = NewProvider().AppSettings;

            Assert.Equal(new object[] { "/home/u/Music", false, "de-DE", UpdateModeEnum.OnlyCritical, 0.5, "old-token" },
                new object[] { settings.Download.DownloadPath, settings.Common.IsFirstRun, settings.Common.Locale.Name,
                    settings.Common.UpdateMode, settings.Player.Volume, settings.Cloud.DropboxToken });
        }
    }
}
