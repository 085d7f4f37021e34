/*
 * Contract for download options: a target path, three flags and an integer download limit, all
 * settable.
 */
namespace Brilenex.Settings
{
    public interface IDownloadSettings
    {
        string DownloadPath { get; set; }

        bool IsTempInDownloadFolder { get; set; }

        bool UseSubfolders { get; set; }

        bool IsHDQuality { get; set; }

        int MaxDownloads { get; set; }
    }
}
