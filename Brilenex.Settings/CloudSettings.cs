/*
 * Cloud section of the saved settings; every value starts as null or false.
 */
namespace Brilenex.Settings
{
    internal class CloudSettings : ICloudSettings
    {
        public string DropboxToken { get; set; }

        public string OneDriveToken { get; set; }

        public string GoogleDriveFolder { get; set; }

        public bool IsGoogleDriveAuth { get; set; }
    }
}
