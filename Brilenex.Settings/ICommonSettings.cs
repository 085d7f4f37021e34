/*
 * Contract for general application options: a set of on/off flags, the culture, the update policy
 * and the last successful update-check date. Every member can be both read and written.
 */
using System;
using System.Globalization;
using Brilenex.Settings.Enums;

namespace Brilenex.Settings
{
    public interface ICommonSettings
    {
        bool IsFirstRun { get; set; }

        bool MinimizeToTrayOnClose { get; set; }

        bool ShowTrayNotifyOnce { get; set; }

        bool ShowUpdateSettingsDialogOnce { get; set; }
        
        bool IsShowPopups { get; set; }

        bool IsWindowsStartup { get; set; }

        bool RemoveFromDisk { get; set; }

        CultureInfo Locale { get; set; }
        
        UpdateModeEnum UpdateMode { get; set; }

        DateTime LastSuccessUpdateCheck { get; set; }
    }
}
