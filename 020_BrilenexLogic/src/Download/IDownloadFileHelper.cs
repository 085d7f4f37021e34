using Brilenex.Convert.Models;

namespace Brilenex.Logic.Download
{
	/// <summary>
	/// Temporary and final file names of downloads, moving finished files and removing temp files.
	/// </summary>
	public interface IDownloadFileHelper
	{
		void RemoveTempFilesSafe();

		string BuildTempFilePath(string id, bool hd, ConversionFormat format, bool unique = true, bool isVideoStream = true);

		string MoveFile(string title, string videoId, string oldPath, string targetDirectory, ConversionFormat extension);

		string GetCorrectTitle(string title, string videoId = null);

		string GetCopyFilename(string title, string videoId, string directory, ConversionFormat extension, string copySuffixText = " - Copy ");
	}
}
