/*
 * Downloads the video and audio streams of one media task in parallel into temporary files,
 * reporting combined progress. Each stream is wrapped in a DownloadItem watched by its own loop,
 * which checks every 3 seconds and restarts the transfer when no new bytes have arrived. The loop
 * gives up when five restarts in a row bring no progress. StartDownloadAsync catches every
 * exception, detaches and disposes both items, and returns the temp paths together with any error
 * in a DownloadTrackResult.
 */
using Brilenex.Framework;
using Brilenex.Logic.Download.Exceptions;
using Brilenex.Logic.Download.Model;
using Brilenex.Logic.Download.Model.Decorators;
using Brilenex.Logic.Workflow.Models;
using Brilenex.MediaSources;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.Models;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Toqe.Downloader.Business.Contract.Events;


namespace Brilenex.Logic.Download
{
    public class DownloadTrack
    {
        /// <summary>
        /// Watchdog poll interval; a stream counts as stalled when its byte count is unchanged
        /// across one interval.
        /// </summary>
        private static readonly TimeSpan DelayBetweenDownloadCheck = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Restarts allowed in a row without progress; the count resets whenever new bytes are
        /// seen.
        /// </summary>
        private const int DefaultStuckCountValue = 5;

        private readonly MediaTaskDecoratorBase _mediaTask;
        private readonly CombinedDownloadMediaInfo _combinedDownloadMediaInfo;
        private readonly IMediaSource _videoHost;
        private readonly IDownloadFileHelper _downloadFileHelper;
        private readonly ICookieProvider _cookieProvider;
        private readonly IMultiPartDownloadFactory _multiPartDownloadFactory;

        /// <summary>
        /// Each is null when the media info lacks that stream; progress and pausing treat null as
        /// absent.
        /// </summary>
        private DownloadItem _videoStream;
        private DownloadItem _audioStream;
        /// <summary>
        /// Also read by the data handler, which pauses both streams once cancellation is requested.
        /// </summary>
        private CancellationToken _cancellationToken;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public DownloadTrack(MediaTaskDecoratorBase mediaTask,
            CombinedDownloadMediaInfo downloadMediaInfo,
            IMediaSource videoHost,
            IDownloadFileHelper downloadFileHelper,
            ICookieProvider cookieProvider,
            IMultiPartDownloadFactory multiPartDownloadFactory,
            CancellationToken cancellationToken = new CancellationToken())
        {
            _mediaTask = mediaTask;
            _combinedDownloadMediaInfo = downloadMediaInfo;
            _videoHost = videoHost;
            _downloadFileHelper = downloadFileHelper;
            _cookieProvider = cookieProvider;
            _multiPartDownloadFactory = multiPartDownloadFactory;
            _cancellationToken = cancellationToken;
        }

        public async Task<DownloadTrackResult> StartDownloadAsync()
        {
            try
            {
                _cancellationToken.ThrowIfCancellationRequested();

                // Cookies are fetched once and shared by both streams; without a provider they are
                // null.
                var cookies = _cookieProvider?.GetCookieCollection();

                if (_combinedDownloadMediaInfo.VideoStream != null)
                {
                    // The two temp-path calls differ only in the last argument: true for the video
                    // stream, false for audio.
                    _videoStream = new DownloadItem(
                        _combinedDownloadMediaInfo.VideoStream,
                        _downloadFileHelper.BuildTempFilePath(_mediaTask.Id.ToString(), _mediaTask.ConversionParameters.IsHd, _mediaTask.ConversionFormat, true, true),
                        _mediaTask.ConversionFormat,
                        _videoHost,
                        _multiPartDownloadFactory,
                        cookies);
                }

                if (_combinedDownloadMediaInfo.AudioStream != null)
                {
                    _audioStream = new DownloadItem(
                        _combinedDownloadMediaInfo.AudioStream,
                        _downloadFileHelper.BuildTempFilePath(_mediaTask.Id.ToString(), _mediaTask.ConversionParameters.IsHd, _mediaTask.ConversionFormat, true, false),
                        _mediaTask.ConversionFormat,
                        _videoHost,
                        _multiPartDownloadFactory,
                        cookies);
                }

                // If an item reports an initialized download right after construction, nothing is
                // started and null is returned instead of a result.
                if (_videoStream?.IsDownloadInitialized == true || _audioStream?.IsDownloadInitialized == true)
                {
                    return null;
                }

                // Items that are already completed are not initialized again.
                if (_videoStream != null && !_videoStream.IsCompleted)
                {
                    InitializeDownload(_videoStream);
                }
                if (_audioStream != null && !_audioStream.IsCompleted)
                {
                    InitializeDownload(_audioStream);
                }

                // WhenAll waits for both watchdogs, a null item finishing at once, then rethrows
                // the first failure into the catch below.
                await Task.WhenAll(
                        StartDownloadAndWaitCompletionAsync(_videoStream),
                        StartDownloadAndWaitCompletionAsync(_audioStream))
                    .ConfigureAwait(false);

                // Handlers are detached before disposal so late data events no longer reach this
                // track.
                _videoStream?.DetachAllHandlers();
                _videoStream?.DisposeDownload();

                _audioStream?.DetachAllHandlers();
                _audioStream?.DisposeDownload();

                return new DownloadTrackResult(_videoStream?.LocalTempFilePath, _audioStream?.LocalTempFilePath, null);
            }
            catch (Exception exc)
            {
                _videoStream?.DetachAllHandlers();
                _videoStream?.DisposeDownload();

                _audioStream?.DetachAllHandlers();
                _audioStream?.DisposeDownload();

                // Failures, including cancellation, are returned rather than thrown; the caller
                // decides whether to rethrow.
                return new DownloadTrackResult(_videoStream?.LocalTempFilePath, _audioStream?.LocalTempFilePath, exc);
            }
        }

        /// <summary>
        /// Watchdog for one item. Each check compares the downloaded byte count with the previous
        /// check; no change pauses, re-initializes and restarts the item and decrements the
        /// countdown. Starting at 5, five stalled checks in a row cause five restarts, and a sixth
        /// throws with the item's last reported error as the inner exception.
        /// </summary>
        private async Task StartDownloadAndWaitCompletionAsync(DownloadItem item)
        {
            if (item == null) return; // Либо не запускалась загрузка, либо уже скачали на предыдущем этапе

            var retryAfterStuckCountDown = DefaultStuckCountValue;
            var lastCheckDownloadedBytes = 0L;
            Exception lastException = null;
            // The captured lastException lets the final error carry the item's most recent
            // reported failure.
            item.ExceptionThrown += (sender, args) =>
            {
                lastException = args.Exception;
            };
            item.Start();

            while (!item.IsCompleted)
            {
                _cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    if (lastCheckDownloadedBytes == item.DownloadProgress.BytesDownloaded)
                    {
                        if (retryAfterStuckCountDown <= 0)
                        {
                            // Thrown inside the try, but the catch rethrows it because the
                            // countdown is already at zero.
                            throw new Exception("Failed to get a response from the server. Try again later", lastException);
                        }
                        retryAfterStuckCountDown--;

                        item.Pause();

                        InitializeDownload(item);

                        // InitializeDownload calls DetachAllHandlers, hence the exception handler
                        // is attached again here.
                        item.ExceptionThrown += (sender, args) =>
                        {
                            lastException = args.Exception;
                        };
                        item.Start();
                    }
                    else
                    {
                        // есть прогресс
                        lastCheckDownloadedBytes = item.DownloadProgress.BytesDownloaded;
                        retryAfterStuckCountDown = DefaultStuckCountValue;
                    }
                }
                catch
                {
                    // Errors from pausing or restarting also use up the countdown; once it reaches
                    // zero the error propagates.
                    if (retryAfterStuckCountDown > 0)
                    {
                        retryAfterStuckCountDown--;
                    }
                    else
                    {
                        throw;
                    }
                }

                try
                {
                    // The delay observes the token; on cancellation the item is paused before the
                    // exception leaves the watchdog.
                    await Task.Delay(DelayBetweenDownloadCheck, _cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    item.Pause();

                    throw;
                }
            }
        }

        /// <summary>
        /// Repeats InitializeDownload until the item reports it is initialized, with no limit on
        /// attempts. The argument is false on a first initialization and true when an already
        /// initialized item is set up again.
        /// </summary>
        private void InitializeDownload(DownloadItem item)
        {
            var isMultiPart = item.IsDownloadInitialized; // повторная реинициализация

            do
            {
                item.InitializeDownload(isMultiPart);
            }
            while (!item.IsDownloadInitialized);

            // Handlers are reset first so repeated initializations never attach the data handler
            // twice.
            item.DetachAllHandlers();
            item.DownloadDataReceived += Download_DataReceived;
        }

        /// <summary>
        /// Shared by both items, so progress covers their sum: 30 of 100 video bytes plus 20 of 100
        /// audio bytes gives 50 * 100 / 200 = 25.
        /// </summary>
        private void Download_DataReceived(DownloadDataReceivedEventArgs args)
        {
            try
            {
                // Pausing stops data flow at once; the watchdog raises the cancellation at its
                // next delay or check.
                if (_cancellationToken.IsCancellationRequested)
                {
                    _videoStream?.Pause();
                    _audioStream?.Pause();
                }

                var downloaded = (_videoStream?.DownloadProgress.BytesDownloaded ?? 0) + (_audioStream?.DownloadProgress.BytesDownloaded ?? 0);
                var totalFileSize = (_videoStream?.DownloadProgress.FileSize ?? 0) + (_audioStream?.DownloadProgress.FileSize ?? 0);

                // Integer division truncates, and a total size of zero throws; the catch below
                // ignores it, so no progress event is raised.
                var progress = (int)(downloaded * 100 / totalFileSize);

                OnProgressChanged(progress);
            }
            catch
            {
                // do not stop download 
            }
        }

        private void OnProgressChanged(int progress)
        {
            // Raised on the thread that delivered the data, with no user state.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(progress, null));
        }
    }
}
