/*
 * Converts a downloaded track's temporary stream file or files into the output file and reports
 * progress as a percentage. ConvertAsync builds a Converter from whichever temp paths the download
 * result holds. It starts the converter without awaiting it, then polls every WaitDelay until the
 * converter's Completed or Error event sets a captured local. On cancellation it stops the
 * converter, waits for its Cancelled event, deletes the partial output and rethrows. On any other
 * failure it deletes the output and rethrows. Dispose only detaches the converter's handlers, so
 * it assumes ConvertAsync has already created the converter.
 */
namespace Brilenex.Logic.Download
{
    using Brilenex.Convert;
    using Brilenex.Convert.Events;
    using Brilenex.Convert.Models;
    using Brilenex.Framework;
    using Brilenex.Logic.Download.Model;
    using Brilenex.MediaSources.Models;
    using Brilenex.MediaTypes.Enums;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class ConvertTrack : IConvertTrack, IDisposable
    {
        #region Fields

        /// <summary>
        /// Polling interval for both the completion loop and the wait for the converter to confirm
        /// it has stopped.
        /// </summary>
        private static readonly TimeSpan WaitDelay = TimeSpan.FromMilliseconds(100);

        private readonly string _outputFullFileName;
        private readonly DownloadTrackResult _downloadTrackResult;
        private readonly CombinedDownloadMediaInfo _downloadMediaInfo;
        private readonly ConversionFormat _format;
        private readonly bool _isHd;

        private Converter _converter;

        #endregion Fields

        public ConvertTrack(string outputFullFileName, DownloadTrackResult downloadTrackResult,
            CombinedDownloadMediaInfo downloadMediaInfo, ConversionFormat format, bool isHd)
        {
            _outputFullFileName = outputFullFileName;
            _downloadTrackResult = downloadTrackResult;
            _downloadMediaInfo = downloadMediaInfo;
            _format = format;
            _isHd = isHd;
        }

        public async Task ConvertAsync(IProgress<int> progress, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // If both temp paths are set, the converter gets separate video and audio inputs.
                // Otherwise the video path is used when set, else the audio path, each with its
                // own SourceMediaType.
                if (!_downloadTrackResult.VideoStreamTempPath.IsNullOrWhiteSpace() && !_downloadTrackResult.AudioStreamTempPath.IsNullOrWhiteSpace())
                {
                    _converter = new Converter(_downloadTrackResult.VideoStreamTempPath, _downloadMediaInfo.VideoStream.SourceMediaType,
                            _downloadTrackResult.AudioStreamTempPath, _downloadMediaInfo.AudioStream.SourceMediaType, _outputFullFileName, _format, _isHd);
                }
                else
                {
                    string track;
                    SourceMediaType sourceMediaType;

                    if (!_downloadTrackResult.VideoStreamTempPath.IsNullOrWhiteSpace())
                    {
                        track = _downloadTrackResult.VideoStreamTempPath;
                        sourceMediaType = _downloadMediaInfo.VideoStream.SourceMediaType;
                    }
                    else
                    {
                        track = _downloadTrackResult.AudioStreamTempPath;
                        sourceMediaType = _downloadMediaInfo.AudioStream.SourceMediaType;
                    }

                    _converter = new Converter(track, sourceMediaType, _outputFullFileName, _format, _isHd);
                }

                Exception convertException = null;
                bool isConvertCompleted = false;

                // Removes any existing file at the output path before the converter starts writing
                // to it.
                _outputFullFileName.RemoveFileSafe();

                _converter.ProgressChanged += (sender, args) =>
                {
                    // Percent of the source duration already processed. For 30 s of 120 s this is
                    // 100 × 30000 / 120000 = 25.
                    int progressAsPercent = (int)(((100.0) * args.ProcessedDuration.TotalMilliseconds / args.TotalDuration.TotalMilliseconds));
                    progress.Report(progressAsPercent);
                };

                _converter.Completed += (sender, args) =>
                {
                    // Sets the flag the polling loop waits on and reports a final 100, whatever
                    // the last ProgressChanged value was.
                    isConvertCompleted = true;
                    progress.Report(100);
                };

                _converter.Error += (sender, args) =>
                {
                    // The exception is only stored here. The loop below sees it and rethrows it on
                    // the caller's side.
                    convertException = args.Exception;
                };

                // StartAsync is not awaited. Completion is detected through the events above, and
                // polling with Task.Delay lets the cancellation token interrupt the wait.
                _ = _converter.StartAsync();

                while (!isConvertCompleted && convertException == null)
                {
                    // A cancelled token makes Task.Delay throw TaskCanceledException, which is
                    // handled by the first catch below.
                    await Task.Delay(WaitDelay, cancellationToken).ConfigureAwait(false);
                }

                if (convertException != null)
                {
                    // The throw happens inside the try, so the general catch deletes the output
                    // and detaches handlers before the exception propagates.
                    throw convertException;
                }
            }
            catch (TaskCanceledException)
            {
                {
                    bool isCanceled = false;

                    // The Cancelled handler is attached before Stop so the confirmation is not
                    // missed. The loop then waits without a token, so the method does not return
                    // until the converter reports it has stopped.
                    _converter.Cancelled += (sender, args) =>
                    {
                        isCanceled = true;
                    };

                    _converter.Stop();

                    while (!isCanceled)
                    {
                        await Task.Delay(WaitDelay).ConfigureAwait(false);
                    }
                }

                // Partial output is deleted only after the converter has confirmed it stopped.
                _outputFullFileName.RemoveFileSafe();
                _converter.DetachAllHandlers();

                // Rethrows the TaskCanceledException so the caller still sees the cancellation.
                throw;
            }
            catch
            {
                _outputFullFileName.RemoveFileSafe();
                _converter.DetachAllHandlers();

                throw;
            }
        }

        public void Dispose()
        {
            _converter.DetachAllHandlers();
        }

        public interface IFactory
        {
            ConvertTrack Create(string outputFullFileName, DownloadTrackResult downloadTrackResult,
                CombinedDownloadMediaInfo combinedDownloadMediaInfo, ConversionFormat conversionFormat, bool isHd);
        }
    }
}
