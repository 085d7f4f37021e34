using Brilenex.Convert.Models;

namespace Brilenex.Logic.Download
{
	/// <summary>
	/// Temporary and final file names of downloads and moving finished files.
	/// </summary>
	public interface IDownloadFileHelper
	{
		string BuildTempFilePath(string id, bool hd, ConversionFormat format, bool unique = true, bool isVideoStream = true);

		string MoveFile(string title, string videoId, string oldPath, string targetDirectory, ConversionFormat extension);

		string GetCopyFilename(string title, string videoId, string directory, ConversionFormat extension, string copySuffixText = " - Copy ");
	}
}
