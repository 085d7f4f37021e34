using System.Collections.Generic;
using System.Net;
using Brilenex.Convert.Models;
using Brilenex.Logic.Download.Exceptions;
using Brilenex.Logic.Download.Model.Decorators;
using Brilenex.MediaSources;
using Brilenex.MediaSources.Models;
using Toqe.Downloader.Business.Contract;
using Toqe.Downloader.Business.Contract.Events;
using Toqe.Downloader.Business.Download;

namespace Brilenex.Logic.Download.Model
{
    /// <summary>
    /// One stream of a task, downloaded into its temp file by a multi-part download from the
    /// factory. A download that is initialized again continues from the ranges the previous one
    /// received.
    /// </summary>
    public class DownloadItem
    {
        private readonly DownloadMediaInfo _mediaInfo;
        private readonly ConversionFormat _format;
        private readonly IMediaSource _videoHost;
        private readonly IMultiPartDownloadFactory _multiPartDownloadFactory;
        private readonly CookieCollection _cookies;

        private MultiPartDownload _download;

        public DownloadItem(DownloadMediaInfo mediaInfo,
            string localTempFilePath,
            ConversionFormat format,
            IMediaSource videoHost,
            IMultiPartDownloadFactory multiPartDownloadFactory,
            CookieCollection cookies)
        {
            _mediaInfo = mediaInfo;
            LocalTempFilePath = localTempFilePath;
            _format = format;
            _videoHost = videoHost;
            _multiPartDownloadFactory = multiPartDownloadFactory;
            _cookies = cookies;
        }

        public event ExceptionThrownEventHandler ExceptionThrown;

        public event DownloadDelegates.DownloadDataReceivedHandler DownloadDataReceived;

        public bool IsDownloadInitialized => _download != null;

        public bool IsCompleted { get; private set; }

        public string LocalTempFilePath { get; }

        public DownloadProgress DownloadProgress { get; } = new DownloadProgress();

        /// <summary>
        /// The first initialization starts from the beginning; a later one (isMultiPart) resumes
        /// with the ranges already in the temp file.
        /// </summary>
        public void InitializeDownload(bool isMultiPart)
        {
            List<DownloadRange> downloadedRanges = isMultiPart ? _download?.AlreadyDownloadedRanges : null;
            DisposeDownload();

            var download = _multiPartDownloadFactory.CreateDownload(_mediaInfo.DownloadUrl, LocalTempFilePath,
                downloadedRanges, _format, _videoHost, false, _mediaInfo.DownloadHttpHeaders, _cookies);

            download.DownloadStarted += args => DownloadProgress.Reset(args.FileSize, args.AlreadyDownloadedSize);
            download.DataReceived += args =>
            {
                DownloadProgress.Add(args.Count);
                DownloadDataReceived?.Invoke(args);
            };
            download.DownloadCompleted += args => IsCompleted = true;
            download.DownloadCancelled += args => ExceptionThrown?.Invoke(this, new ExceptionThrownEventArgs(args.Exception));

            _download = download;
        }

        public void Start()
        {
            _download.Start();
        }

        /// <summary>
        /// Returns once the download has stopped writing.
        /// </summary>
        public void Pause()
        {
            _download?.Stop();
        }

        /// <summary>
        /// Removes the handlers added from outside; the item's own handling of the download stays.
        /// </summary>
        public void DetachAllHandlers()
        {
            ExceptionThrown = null;
            DownloadDataReceived = null;
        }

        public void DisposeDownload()
        {
            _download?.Dispose();
        }
    }
}
