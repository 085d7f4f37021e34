using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Brilenex.Convert.Models;
using Brilenex.MediaSources;
using Toqe.Downloader.Business.Contract;
using Toqe.Downloader.Business.Contract.Events;
using Toqe.Downloader.Business.Download;

namespace Brilenex.Logic.Download.Model.Decorators
{
	/// <summary>
	/// Builds the multi-part downloads of the download items and saves their data into the local
	/// file. While the speed is faked, a new download is held to the fake speed of its kind (audio
	/// or video), in kilobits per second.
	/// </summary>
	public class MultiPartDownloadFactory : IMultiPartDownloadFactory
	{
		private const int BufferSize = 64 * 1024;
		private const int NumberOfParts = 4;

		public bool IsSpeedFaked { get; set; }
		public int FakeSpeedInKbps { get; set; }
		public int FakeAudioSpeedInKbps { get; set; }
		public int FreeDownloadsLeft { get; set; }

		public MultiPartDownload CreateDownload(string directVideoUrl, string localFilePath, List<DownloadRange> alreadyDownloadedRanges, ConversionFormat format, IMediaSource videoHost, bool throwOnSupportResumeFailed = true, IReadOnlyDictionary<HttpRequestHeader, string> requestHeaders = null, CookieCollection cookieCollection = null)
		{
			var download = new MultiPartDownload(new Uri(directVideoUrl), BufferSize, NumberOfParts,
				request => PrepareRequest(request, requestHeaders, cookieCollection),
				alreadyDownloadedRanges, throwOnSupportResumeFailed);

			if (IsSpeedFaked)
			{
				download.MaxBytesPerSecond = (format.IsAudio() ? FakeAudioSpeedInKbps : FakeSpeedInKbps) * 1000L / 8;
			}

			new FileSaver(localFilePath).Attach(download);

			return download;
		}

		private static void PrepareRequest(HttpWebRequest request, IReadOnlyDictionary<HttpRequestHeader, string> requestHeaders, CookieCollection cookieCollection)
		{
			if (cookieCollection != null)
			{
				request.CookieContainer = new CookieContainer();
				request.CookieContainer.Add(cookieCollection);
			}

			if (requestHeaders == null)
			{
				return;
			}

			foreach (var header in requestHeaders)
			{
				// These headers can only be set through their properties.
				switch (header.Key)
				{
					case HttpRequestHeader.UserAgent:
						request.UserAgent = header.Value;
						break;
					case HttpRequestHeader.Referer:
						request.Referer = header.Value;
						break;
					case HttpRequestHeader.Accept:
						request.Accept = header.Value;
						break;
					default:
						request.Headers[header.Key] = header.Value;
						break;
				}
			}
		}

		/// <summary>
		/// Writes each block at its offset. A download that starts with nothing kept begins a new
		/// file; the file is closed when the download ends in any way.
		/// </summary>
		private sealed class FileSaver
		{
			private readonly string _path;
			private readonly object _sync = new object();
			private FileStream _stream;

			public FileSaver(string path)
			{
				_path = path;
			}

			public void Attach(MultiPartDownload download)
			{
				download.DownloadStarted += Open;
				download.DataReceived += Write;
				download.DownloadCompleted += args => Close();
				download.DownloadStopped += args => Close();
				download.DownloadCancelled += args => Close();
			}

			private void Open(DownloadStartedEventArgs args)
			{
				lock (_sync)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
					_stream = new FileStream(_path, args.AlreadyDownloadedSize == 0 ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
					if (args.FileSize >= 0)
					{
						_stream.SetLength(args.FileSize);
					}
				}
			}

			private void Write(DownloadDataReceivedEventArgs args)
			{
				lock (_sync)
				{
					_stream.Seek(args.Offset, SeekOrigin.Begin);
					_stream.Write(args.Data, 0, args.Count);
				}
			}

			private void Close()
			{
				lock (_sync)
				{
					_stream?.Dispose();
					_stream = null;
				}
			}
		}
	}
}
