/*
 * Contract for creating a Toqe MultiPartDownload from a direct URL into a local file, with
 * settable fake-speed and free-download values held on the factory.
 */
using System.Collections.Generic;
using System.Net;
using Brilenex.Convert.Models;
using Brilenex.MediaSources;
using Toqe.Downloader.Business.Contract;
using Toqe.Downloader.Business.Download;

namespace Brilenex.Logic.Download.Model.Decorators
{
	public interface IMultiPartDownloadFactory
	{
		bool IsSpeedFaked { get; set; }
		int FakeSpeedInKbps { get; set; }
		int FakeAudioSpeedInKbps { get; set; }
		int FreeDownloadsLeft { get; set; }
		/// <summary>
		/// alreadyDownloadedRanges lets a download resume; headers and cookies default to null, and
		/// a failed resume-support check throws unless throwOnSupportResumeFailed is false.
		/// </summary>
		MultiPartDownload CreateDownload(string directVideoUrl, string localFilePath, List<DownloadRange> alreadyDownloadedRanges, ConversionFormat format, IMediaSource videoHost, bool throwOnSupportResumeFailed = true, IReadOnlyDictionary<HttpRequestHeader, string> requestHeaders = null, CookieCollection cookieCollection = null);
	}
}
