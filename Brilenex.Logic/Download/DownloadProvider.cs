/*
 * Runs a download queue: callers enqueue media tasks and get back a task that completes with a
 * TryResult, while a background loop polls every 500 ms and starts waiting work on the thread
 * pool, up to a concurrency limit. Each started work resolves the host, checks YouTube bans and
 * fetches stream info. It then downloads through a DownloadTrack, converts or moves the file,
 * sends an analytics event and tags audio files. The limit comes from settings and license status
 * and is recomputed when either changes. The running count and the limit are guarded by one static
 * lock, and every queue change raises DownloadQueueChanged with the waiting plus running total.
 */
using Brilenex.Analytics;
using Brilenex.Analytics.Models;
using Brilenex.Apis.Responses;
using Brilenex.Common;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.Framework.Extensions;
using Brilenex.Framework.Wpf;
using Brilenex.ID3Tags;
using Brilenex.ID3Tags.Models;
using Brilenex.Logic.Download.Factories;
using Brilenex.Logic.Download.Model;
using Brilenex.Logic.InApps;
using Brilenex.Logic.Parsers;
using Brilenex.MediaSources;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.OperatingSystem.IO;
using Brilenex.Providers;
using Brilenex.Settings;
using Brilenex.Threading;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Logic.Workflow.Models;
using Brilenex.Storage.Models;

namespace Brilenex.Logic.Download
{
    public partial class DownloadProvider : IDownloadProvider, IDisposable
    {
        /// <summary>
        /// Static, so one lock object is shared by every DownloadProvider instance; it guards
        /// _maxDownloads, _currentInWork and the queue reads in the counting and removal methods.
        /// </summary>
        private static readonly object Sync = new object();

        private readonly IAppSettingsProvider _appSettingsProvider;
        private readonly ILicensingService _licensingService;
        private readonly IDownloadParameters _downloadParameters;
        private readonly IHostUrlResolver _hostUrlResolver;
        private readonly IAnalyticsTracker _analyticsTracker;
        private readonly IDownloadTrackFactory _downloadTrackFactory;
        private readonly IDownloadFileHelper _downloadFileHelper;
        private readonly IID3TagsEditor _id3TagsEditor;
        private readonly IDirectoryProvider _directoryProvider;
        private readonly IArtistParser _artistParser;
        private readonly IVideoCheckProvider _videoCheckProvider;

        /// <summary>
        /// Waiting work keyed by media task, so a task has at most one waiting entry; DoWork takes
        /// entries with the keyless Dequeue, while removal uses the keyed one.
        /// </summary>
        private readonly QueueDictionary<MediaTaskDecoratorBase, DownloadWork> _waitQueue;
        private readonly BackgroundWorker _downloadWorker;

        /// <summary>
        /// Concurrency limit for licensed use, written only by SetupMaxDownloads; unlicensed passes
        /// of DoWork use FreeDownloadsLeft instead.
        /// </summary>
        private int _maxDownloads;
        /// <summary>
        /// Counts works between the increment and decrement in StartDownloadWork; it is added to
        /// the waiting entries in every total reported to listeners.
        /// </summary>
        private int _currentInWork;

        public event EventHandler<DownloadQueueChangedEventArgs> DownloadQueueChanged;
        

        public DownloadProvider(IAppSettingsProvider appSettingsProvider,
            ILicensingService licensingService,
            IDownloadParameters downloadParameters,
            IHostUrlResolver hostUrlResolver,
            IAnalyticsTracker analyticsTracker,
            IDownloadTrackFactory downloadTrackFactory,
            IDownloadFileHelper downloadFileHelper,
            IID3TagsEditor id3TagsEditor,
            IDirectoryProvider directoryProvider,
            IArtistParser artistParser,
            IVideoCheckProvider videoCheckProvider)
        {
            _appSettingsProvider = appSettingsProvider;
            _licensingService = licensingService;
            _downloadParameters = downloadParameters;
            _hostUrlResolver = hostUrlResolver;
            _analyticsTracker = analyticsTracker;
            _downloadTrackFactory = downloadTrackFactory;
            _downloadFileHelper = downloadFileHelper;
            _id3TagsEditor = id3TagsEditor;
            _directoryProvider = directoryProvider;
            _artistParser = artistParser;
            _videoCheckProvider = videoCheckProvider;

            _waitQueue = new QueueDictionary<MediaTaskDecoratorBase, DownloadWork>();
            // The loop starts here, before SetupMaxDownloads runs below, so a pass that runs first
            // sees a limit of zero and starts nothing until the next 500 ms round.
            _downloadWorker = new BackgroundWorker { WorkerSupportsCancellation = true};
            _downloadWorker.DoWork += DoWork;
            _downloadWorker.RunWorkerAsync();

            // Both handlers only recompute the limit, so a saved setting or license change takes
            // effect on the loop's next pass.
            _appSettingsProvider.AppSettingsSaved += AppSettingsProvider_OnAppSettingsSaved;
            _licensingService.StatusChanged += LicensingService_OnStatusChanged;

            SetupMaxDownloads();
        }

        private void LicensingService_OnStatusChanged(object sender, LicenseStatusChangedEventArgs e)
        {
            SetupMaxDownloads();
        }

        private void AppSettingsProvider_OnAppSettingsSaved(object sender, System.EventArgs e)
        {
            SetupMaxDownloads();   
        }

        /// <summary>
        /// Clamps the user setting to a range that depends on the license; out-of-range values are
        /// replaced rather than cut to the nearest bound.
        /// </summary>
        private void SetupMaxDownloads()
        {
            var isLicensed = _licensingService.GetIsLicensed();
            var settingValue = _appSettingsProvider.AppSettings.Download.MaxDownloads;

            var defaultMaxDownloads = isLicensed ? 
                ConfigurationTokens.MaxDownloadsWithLicenseInitialValue : 
                ConfigurationTokens.MaxDownloadsNoLicenseInitialValue;

            // Licensed, the upper bound grows to the processor count when that exceeds the
            // licensed initial value; unlicensed, it is exactly the unlicensed initial value.
            var maxAvailableDownloads = isLicensed ?
                Math.Max(Environment.ProcessorCount, ConfigurationTokens.MaxDownloadsWithLicenseInitialValue) :
                ConfigurationTokens.MaxDownloadsNoLicenseInitialValue;

            // Zero, negative or too-large settings fall back to the default: licensed, with 16
            // processors exceeding the licensed initial value, a setting of 12 is kept but 20
            // becomes the licensed initial value.
            var resultValue = settingValue >= 1 && settingValue <= maxAvailableDownloads ? settingValue : defaultMaxDownloads;

            lock (Sync)
            {
                _maxDownloads = resultValue;
            }
        }

        public int GetTotalDownloadsCount()
        {
            lock (Sync)
            {
                // Waiting plus running, the same sum that OnDownloadQueueChanged reports.
                return _waitQueue.Count() + _currentInWork;
            }
        }

        /// <summary>
        /// Returns a task that completes when the work succeeds, fails or is cancelled, with the
        /// outcome carried in the TryResult; starting is left to the loop, so the task stays
        /// pending while all slots are busy.
        /// </summary>
        public Task<TryResult<bool>> DownloadMediaTaskAsync(MediaTaskDecoratorBase mediaTask,
            CancellationToken cancellationToken = new CancellationToken())
        {
            var taskCompletionSource = new TaskCompletionSource<TryResult<bool>>();
            // An already-cancelled token completes the task at once, and nothing is queued.
            if (cancellationToken.IsCancellationRequested)
            {
                taskCompletionSource.SetResult(new OperationCanceledException().ToFailedTryResult());
                return taskCompletionSource.Task;
            }
            // Queueing the same task again replaces its waiting entry. The earlier entry completes
            // with a cancellation failure.
            if (_waitQueue.ContainsKey(mediaTask))
            {
                _waitQueue.Dequeue(mediaTask).TaskCompletionSource.SetResult(new OperationCanceledException().ToFailedTryResult());
            }

            // The token travels with the work, so both the loop and the running download can
            // observe it.
            var downloadWork = new DownloadWork(mediaTask, taskCompletionSource, cancellationToken);
            _waitQueue.Enqueue(mediaTask, downloadWork);

            OnDownloadQueueChanged();

            return downloadWork.TaskCompletionSource.Task;
        }

        /// <summary>
        /// Cancels only waiting work; work the loop has already started is not touched here. A
        /// single task is removed by its own key and a playlist by each child's key, and listeners
        /// are told at most once per call.
        /// </summary>
        public void RemoveTask(MediaTaskDecoratorBase mediaTask)
        {
            lock (Sync)
            {
                switch (mediaTask)
                {
                    case MediaTaskSingleDecorator _:
                        if (_waitQueue.ContainsKey(mediaTask))
                        {
                            var work = _waitQueue.Dequeue(mediaTask);
                            work.TaskCompletionSource.SetResult(new OperationCanceledException().ToFailedTryResult());
                            OnDownloadQueueChanged();
                        }
                        break;
                    case MediaTaskPlaylistDecorator _:
                        // A playlist without children has nothing to remove.
                        if (mediaTask.Children == null)
                        {
                            break;
                        }
                        var dequeueCount = 0;
                        mediaTask.Children.Where(child => _waitQueue.ContainsKey(child)).ForEach(child =>
                        {
                            var work = _waitQueue.Dequeue(child);
                            work.TaskCompletionSource.SetResult(new OperationCanceledException().ToFailedTryResult());
                            dequeueCount++;
                        });

                        if(dequeueCount > 0) OnDownloadQueueChanged();
                        break;
                }
            }
            
        }

        /// <summary>
        /// Asks the loop to stop; running downloads also see the request at their next
        /// ThrowIfCancellationRequested check.
        /// </summary>
        public void StopProvider()
        {
            _downloadWorker?.CancelAsync();
        }

        /// <summary>
        /// Scheduler loop on the BackgroundWorker. Being async void, the handler hands control back
        /// to the worker at its first await and continues on thread-pool threads. Each pass
        /// computes free slots as limit minus running work, dequeues up to that many entries,
        /// starts those not cancelled, then sleeps 500 ms.
        /// </summary>
        private async void DoWork(object sender, DoWorkEventArgs e)
        {
            var bw = (BackgroundWorker)sender;

            while (!bw.CancellationPending)
            {
                // Unlicensed, the limit is the number of free downloads left: with 2 left and 1
                // running, one more starts; with 0 left, none start.
                var maxDownloadsDynamicValue = _licensingService.GetIsLicensed() ? 
                    _maxDownloads : 
                    _downloadParameters.FreeDownloadsLeft;

                int canStartCount;

                lock (Sync)
                {
                    // Zero or negative when running work already meets the limit, in which case
                    // the inner loop starts nothing this pass.
                    canStartCount = maxDownloadsDynamicValue - _currentInWork;
                }

                while (canStartCount > 0 && _waitQueue.IsAny() && !bw.CancellationPending)
                {
                    var workToStart = _waitQueue.Dequeue();

                    // Listeners are notified on every dequeue, including entries that are then
                    // completed as cancelled.
                    OnDownloadQueueChanged();

                    if (workToStart != null)
                    {
                        // Work whose token was cancelled while it waited completes as cancelled
                        // without starting.
                        if (!workToStart.CancellationToken.IsCancellationRequested)
                        {
                            lock (Sync)
                            {
                                // Only work that actually starts uses up a slot; the running count
                                // itself rises later, inside StartDownloadWork.
                                canStartCount--;
                            }
                            // Not awaited: the loop moves on while the download runs, and
                            // StartDownloadWork catches its own failures and completes the work's
                            // task.
                            Task.Run(() => StartDownloadWork(workToStart));
                            // A random pause between consecutive starts within one pass.
                            await WaitHelper.WaitRandomAsync().ConfigureAwait(false);
                        }
                        else
                        {
                            workToStart.TaskCompletionSource.SetResult(new OperationCanceledException().ToFailedTryResult());
                        }
                    }
                }
                // Poll interval; newly queued work can wait up to this long before a slot is
                // considered.
                await Task.Delay(500).ConfigureAwait(false);
            }
        }

        //!!!! Не выкидывать exception в async void
        private async Task StartDownloadWork(DownloadWork work)
        {
            // Every path ends in SetResult: success gives true, cancellation a fresh
            // OperationCanceledException, and any other failure its own exception.
            try
            {
                lock (Sync)
                {
                    // Raised on the thread-pool thread, after the loop has already taken the slot
                    // from its local canStartCount.
                    _currentInWork++;
                }

                OnDownloadQueueChanged();

                await DownloadTaskAsync(work.MediaTaskDecorator, work.CancellationToken)
                    .ConfigureAwait(false);

                work.TaskCompletionSource.SetResult(new TryResult<bool>(true));
            }
            catch (OperationCanceledException)
            {
                work.TaskCompletionSource.SetResult(new OperationCanceledException().ToFailedTryResult());
            }
            catch (Exception ex)
            {
                work.TaskCompletionSource.SetResult(ex.ToFailedTryResult());
            }
            finally
            {
                lock (Sync)
                {
                    // Runs after failures too, freeing the slot for the loop's next pass.
                    _currentInWork--;
                }
            }

            // Raised after the count drops, so listeners see the finished work gone from the
            // total.
            OnDownloadQueueChanged();
        }

        /// <summary>
        /// Takes one task through its stages, setting Status to Prepare, Download and Convert in
        /// turn and leaving the final path in mediaTask.FilePath. Any failure or cancellation calls
        /// ClearTempFiles with whatever paths were set so far, then rethrows to StartDownloadWork.
        /// </summary>
        private async Task DownloadTaskAsync(
            MediaTaskDecoratorBase mediaTask,
            CancellationToken cancellationToken = new CancellationToken())
        {
            // Declared outside the try so the catch blocks can pass them to ClearTempFiles; they
            // keep their empty or null values when the failing stage came before their assignment.
            DownloadTrackResult downloadTrackResult = null;
            var targetDirectory = string.Empty;
            var converterOutputFileName = string.Empty;
            var downloadStartTime = DateTime.Now;

            try
            {
                // Checks both the caller's token and the worker's stop request between stages.
                ThrowIfCancellationRequested(cancellationToken);

                mediaTask.Status = MediaTaskStatus.Prepare;

                var videoHost = _hostUrlResolver.GetHostByUrl(mediaTask.Url);
                if (videoHost == null)
                {
                    throw new VideoHostNotResolvedException(mediaTask.Url);
                }

                await CheckIsVideoCanDownloadedAsync(mediaTask.Url, videoHost).ConfigureAwait(false);

                // The two numbers are picked by IsHd: 1080 and 192 for HD, 480 and 128 otherwise.
                var downloadMediaInfo = await videoHost.GetDownloadMediaInfoAsync(
                        mediaTask.Url,
                        mediaTask.ConversionParameters.IsHd ? 1080 : 480,
                        mediaTask.ConversionParameters.IsHd ? 192 : 128,
                        mediaTask.ConversionFormat,
                        cancellationToken)
                    .ConfigureAwait(false);

                // An empty or whitespace task folder falls back to the download path from
                // settings.
                targetDirectory = mediaTask.OutputFolder.IsNullOrWhiteSpace()
                    ? _appSettingsProvider.AppSettings.Download.DownloadPath
                    : mediaTask.OutputFolder;

                var dir = _directoryProvider.CreateDirectoryIfMissing(targetDirectory);
                // When the created directory reports a different full name, that name is used for
                // the output paths instead.
                if (dir.Exists && !dir.FullName.IsEqualsIgnoreCase(targetDirectory))
                {
                    targetDirectory = dir.FullName;
                }

                // Computed before downloading, so the cleanup in the catch blocks knows the
                // conversion target even if conversion fails partway.
                converterOutputFileName = _downloadFileHelper.GetCopyFilename(mediaTask.Title, mediaTask.MediaId,
                    targetDirectory, mediaTask.ConversionFormat);

                var outFileInfo = new FileInfo(converterOutputFileName);

                ThrowIfCancellationRequested(cancellationToken);

                mediaTask.Status = MediaTaskStatus.Download;

                var downloadTrack = _downloadTrackFactory.Create(mediaTask,
                    downloadMediaInfo, videoHost, cancellationToken);

                // Kept in a variable so the same delegate can be detached once the download
                // returns.
                EventHandler<ProgressChangedEventArgs> downloadProgressHandler = (sender, args) =>
                    mediaTask.SetProgress(MediaTaskStatus.Download, args.ProgressPercentage);

                downloadTrack.ProgressChanged += downloadProgressHandler;

                downloadTrackResult = await downloadTrack.StartDownloadAsync().ConfigureAwait(false);

                downloadTrack.ProgressChanged -= downloadProgressHandler;

                // DownloadTrack returns its failures inside the result instead of throwing;
                // rethrowing here routes them to the cleanup catch.
                if (downloadTrackResult.Exception != null)
                {
                    throw downloadTrackResult.Exception;
                }

                // Conversion writes to converterOutputFileName; otherwise a downloaded temp file
                // is moved into the target directory.
                if (IsConvertNeeded(mediaTask, videoHost, downloadMediaInfo))
                {
                    ThrowIfCancellationRequested(cancellationToken);

                    mediaTask.Status = MediaTaskStatus.Convert;

                    var convertTrack = new ConvertTrack(converterOutputFileName,
                        downloadTrackResult,
                        downloadMediaInfo,
                        mediaTask.ConversionFormat, 
                        mediaTask.ConversionParameters.IsHd);

                    var progressHandler = new Progress<int>(progress =>
                        mediaTask.SetProgress(MediaTaskStatus.Convert, progress));

                    await convertTrack.ConvertAsync(progressHandler, cancellationToken).ConfigureAwait(false);

                    mediaTask.FilePath = converterOutputFileName;
                }
                else
                {
                    // Without conversion only one stream is used: the video temp file when
                    // present, otherwise the audio one.
                    var input = !downloadTrackResult.VideoStreamTempPath.IsNullOrWhiteSpace()
                        ? downloadTrackResult.VideoStreamTempPath
                        : downloadTrackResult.AudioStreamTempPath;
                    mediaTask.FilePath = _downloadFileHelper.MoveFile(mediaTask.Title, mediaTask.MediaId, input,
                        targetDirectory, mediaTask.ConversionFormat);
                }

                // Reached only after the output file is in place, so failed or cancelled downloads
                // never call it.
                _downloadParameters.Downloaded();

                var isUrlNParameterEncrypted = CheckIsDownloadUrlNSignEncrypted(mediaTask, downloadMediaInfo, videoHost);

                // Seconds since this method started, covering preparation, download and
                // conversion; the cast below drops the fraction.
                var downloadDuration = (DateTime.Now - downloadStartTime).TotalSeconds;

                await _analyticsTracker.SendDownloadEventAsync(
                        videoHost.HostType.ToString(),
                        mediaTask.ConversionFormat.IsAudio(),
                        (long)mediaTask.Duration.TotalSeconds,
                        mediaTask.ConversionFormat.ToString(),
                        (long)downloadDuration,
                        isUrlNParameterEncrypted)
                    .ConfigureAwait(false);

                // The temp streams are removed only after the output exists and the analytics
                // event has been sent.
                downloadTrackResult.AudioStreamTempPath?.RemoveFileSafe();
                downloadTrackResult.VideoStreamTempPath?.RemoveFileSafe();

                // Tagging comes last and swallows its own errors, so a tagging problem cannot fail
                // a finished download.
                await WriteID3TagsIfNeedAsync(mediaTask).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cleans up with the paths known at the moment of cancellation and rethrows, so
                // StartDownloadWork reports the work as cancelled.
                ClearTempFiles(targetDirectory, downloadTrackResult, converterOutputFileName);
                throw;
            }
            catch
            {
                ClearTempFiles(targetDirectory, downloadTrackResult, converterOutputFileName);
                throw;
            }
        }

        /// <summary>
        /// Only YouTube URLs are checked. A faulted check is treated like a ban, so an error from
        /// the check service also stops the download with MediaSourceException.
        /// </summary>
        private async Task CheckIsVideoCanDownloadedAsync(string url, IMediaSource videoHost)
        {
            if (videoHost.HostType != MediaSourceHostType.YouTube)
            {
                return;
            }

            var responseTryResult = await _videoCheckProvider.VideoIsBannedAsync(url).ConfigureAwait(false);

            if (responseTryResult.IsFaulted ||
                (responseTryResult.Value is VideoCheckResponse videoResponse && videoResponse.IsBanned))
            {
                throw new MediaSourceException(url, $"{MediaSourceHostType.YouTube} video error");
            }
        }

        /// <summary>
        /// Reports whether the chosen stream URL contains an n query parameter, for the analytics
        /// event. Audio formats look at the audio stream when there is one; everything else uses
        /// the video stream, and a missing URL or a non-YouTube host gives false.
        /// </summary>
        private bool CheckIsDownloadUrlNSignEncrypted(MediaTaskDecoratorBase mediaTask,
            Brilenex.MediaSources.Models.CombinedDownloadMediaInfo downloadMediaInfo, IMediaSource videoHost)
        {
            if (videoHost?.HostType != MediaSourceHostType.YouTube)
            {
                return false;
            }

            if (mediaTask.ConversionFormat.IsAudio() && downloadMediaInfo.AudioStream != null)
            {
                return downloadMediaInfo.AudioStream.DownloadUrl.Contains("&n=");
            }

            return downloadMediaInfo.VideoStream?.DownloadUrl?.Contains("&n=") ?? false;
        }

        /// <summary>
        /// Combines the caller's token with the worker's stop request, so StopProvider and Dispose
        /// also end running downloads at the next stage boundary.
        /// </summary>
        private void ThrowIfCancellationRequested(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_downloadWorker.CancellationPending)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Only audio tasks are tagged. A missing parsed song falls back to the whole title, and a
        /// missing parsed artist falls back to the uploader id for the album artist.
        /// </summary>
        private async Task WriteID3TagsIfNeedAsync(MediaTaskDecoratorBase mediaTask)
        {
            if (!mediaTask.IsAudio) return;

            try
            {
                _artistParser.TryParseArtistSong(mediaTask.Title, out string artist, out string song);

                var songName = song.IsNullOrWhiteSpace() ? mediaTask.Title : song;

                var artistName = artist.IsNullOrWhiteSpace() ? mediaTask.UploaderId : artist;

                // Performer gets the parsed artist even when it is empty, while the album artist
                // uses the uploader-id fallback.
                var id3 = new ID3TagsInfo(
                    title: songName,
                    performer: artist,
                    album: null,
                    albumArtist: artistName,
                    genre: null,
                    track: 0,
                    year: 0);

                _id3TagsEditor.SetTags(mediaTask.FilePath, id3);

                await _id3TagsEditor.SetCoverImageFromUrlAsync(mediaTask.FilePath, mediaTask.PreviewUrl).ConfigureAwait(false);
            }
            catch
            {
                // do not throw any exceptions
            }
        }
        
        /// <summary>
        /// Conversion is skipped in two cases: SoundCloud with MP3 output, and MP4 output when the
        /// video stream holds audio-type media and there is no separate audio stream.
        /// </summary>
        private bool IsConvertNeeded(MediaTaskDecoratorBase mediaTask, IMediaSource videoHost, Brilenex.MediaSources.Models.CombinedDownloadMediaInfo mediaInfo)
        {
            if (videoHost != null && 
                videoHost.HostType == MediaSourceHostType.SoundCloud && 
                mediaTask.ConversionFormat == ConversionFormat.Mp3) 
                return false; // if mp3 and sound cloud then no convert

            if(mediaInfo != null && 
               mediaInfo.VideoStream?.SourceMediaType == Brilenex.MediaTypes.Enums.SourceMediaType.Audio && 
               mediaTask.ConversionFormat == ConversionFormat.Mp4 &&
               mediaInfo.AudioStream == null)
                return false;

            return true;
        }

        public void Dispose()
        {
            // Stops the loop and unsubscribes from settings and licensing events, so later changes
            // no longer reach this instance.
            _downloadWorker.CancelAsync();

            _downloadWorker.DoWork -= DoWork;
            _appSettingsProvider.AppSettingsSaved -= AppSettingsProvider_OnAppSettingsSaved;
            _licensingService.StatusChanged -= LicensingService_OnStatusChanged;
        }

        /// <summary>
        /// Reads the total under the lock but raises the event outside it, so handlers run without
        /// holding Sync, on whichever thread changed the queue.
        /// </summary>
        private void OnDownloadQueueChanged()
        {
            int totalCount;
            lock (Sync)
            {
                totalCount = _waitQueue.Count() + _currentInWork;
            }
            DownloadQueueChanged?.Invoke(this, new DownloadQueueChangedEventArgs(totalCount));
        }
    }
}
