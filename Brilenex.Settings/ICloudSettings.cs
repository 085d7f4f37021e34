/*
 * Contract for the cloud section: two tokens, a folder name and an auth flag.
 */
namespace Brilenex.Settings
{
    public interface ICloudSettings
    {
        string DropboxToken { get; set; }

        string OneDriveToken { get; set; }

        string GoogleDriveFolder { get; set; }

        bool IsGoogleDriveAuth { get; set; }
    }
}
