/*
 * General application options with their defaults. Most flags start true. Locale starts as the
 * "en" culture, and UpdateMode as AutoUpdate, its zero value. LastSuccessUpdateCheck starts as the
 * local date at the moment the object is created.
 */
using System;
using System.Globalization;
using Brilenex.Settings.Enums;

namespace Brilenex.Settings
{
    internal class CommonSettings : ICommonSettings
    {
        public bool IsFirstRun { get; set; } = true;

        public bool MinimizeToTrayOnClose { get; set; } = true;

        public bool ShowTrayNotifyOnce { get; set; }

        public bool ShowUpdateSettingsDialogOnce { get; set; }

        public bool IsShowPopups { get; set; } = true;

        public bool IsWindowsStartup { get; set; } = true;

        public bool RemoveFromDisk { get; set; }

        public CultureInfo Locale { get; set; } = CultureInfo.GetCultureInfo("en");

        public UpdateModeEnum UpdateMode { get; set; }

        public DateTime LastSuccessUpdateCheck { get; set; } = DateTime.Today;
    }
}
