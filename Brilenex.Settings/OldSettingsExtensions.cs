/*
 * Converts parsed old-format settings into the current settings object, field by field.
 */
namespace Brilenex.Settings
{
    public static class OldSettingsExtensions
    {
        public static AppSettings ToAppSettings(this OldSettings oldSettings)
        {
            // Each section is built fresh, so values the old format lacks keep the new defaults:
            // MinimizeToTrayOnClose and IsPlayNext true, MaxDownloads from its constant,
            // LastSuccessUpdateCheck today, and the two once-flags, IsTempInDownloadFolder and
            // IsExternalPlayer false. Subscription Today is copied as is, so an old file without a
            // readable date carries default(DateTime) in place of today's date. An old file
            // without NotFirstTime yields IsFirstRun true.
            return new AppSettings
            {
                Cloud = new CloudSettings
                {
                    DropboxToken = oldSettings.DropboxToken, 
                    GoogleDriveFolder = oldSettings.GoogleDriveFolder, 
                    IsGoogleDriveAuth = oldSettings.IsGoogleDriveAuth,
                    OneDriveToken = oldSettings.OneDriveToken
                },
                Common = new CommonSettings
                {
                    IsFirstRun = !oldSettings.NotFirstTime, 
                    IsShowPopups = oldSettings.IsPopup, 
                    IsWindowsStartup = oldSettings.IsWindowsStartup,
                    Locale = oldSettings.SelectedCulture, 
                    RemoveFromDisk = oldSettings.IsRemoveFromHDD, 
                    UpdateMode = oldSettings.UpdateMode
                },
                Download = new DownloadSettings
                {
                    DownloadPath = oldSettings.DownloadPath, 
                    IsHDQuality = oldSettings.HDQuality, 
                    UseSubfolders = oldSettings.IsSubfolders
                },
                Player = new PlayerSettings
                {
                    Volume = oldSettings.Volume
                },
                Subscription = new SubscriptionSettings
                {
                    FreeDownloadsLeft = oldSettings.FreeDownloadsLeft,
                    LicenseStatus = oldSettings.SubscriptionLicenseStatus,
                    Today = oldSettings.Today
                }
            };
        }
    }
}
