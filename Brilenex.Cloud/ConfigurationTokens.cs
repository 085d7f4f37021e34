/*
 * Holds constant string tokens naming three cloud storage providers: OneDrive, Google Drive and
 * Dropbox.
 */
namespace Brilenex.Cloud {
    public static class ConfigurationTokens {
        public const string OneDriveCloud = "OneDrive";
        public const string GoogleCloud = "GoogleDrive";
        public const string DropboxCloud = "Dropbox";
    }
}
