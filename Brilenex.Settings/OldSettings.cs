/*
 * Holds values from the earlier settings format while they are parsed. Its members are fields
 * rather than properties, so the parser can pass them by ref. The constructor sets the same
 * defaults the new sections use (HDQuality, subfolders, popups and startup on, volume 0.5, the
 * "en" culture, AutoUpdate), so a key missing from the old file keeps that default. Today has no
 * initializer and stays default(DateTime).
 */
using System;
using System.Globalization;
using Brilenex.Common;
using Brilenex.Settings.Enums;

namespace Brilenex.Settings
{
    public class OldSettings
    {
        public string DownloadPath;

        public bool HDQuality;

        public bool IsSubfolders;

        public bool IsPopup;

        public bool IsWindowsStartup;

        public double Volume;

        public bool IsRemoveFromHDD;

        public string DropboxToken;

        public string GoogleDriveFolder;

        public bool IsGoogleDriveAuth;

        public DateTime Today;

        public int FreeDownloadsLeft;

        public string SubscriptionLicenseStatus;

        public CultureInfo SelectedCulture;

        /// <summary>
        /// False means the old data counts as a first run; ToAppSettings inverts this into
        /// IsFirstRun.
        /// </summary>
        public bool NotFirstTime;

        public UpdateModeEnum UpdateMode;

        public string OneDriveToken;

        public OldSettings()
        {
            HDQuality = true;
            IsSubfolders = true;
            IsPopup = true;
            IsWindowsStartup = true;
            Volume = 0.5;
            
            FreeDownloadsLeft = ConfigurationTokens.FreeDownloadsLeftInitialValue;
            SelectedCulture = CultureInfo.GetCultureInfo("en");
            UpdateMode = UpdateModeEnum.AutoUpdate;
            NotFirstTime = false;
        }
    }
}
