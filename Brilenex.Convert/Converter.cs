using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Events;
using Brilenex.Convert.Models;
using Brilenex.MediaTypes.Enums;

namespace Brilenex.Convert
{
    /// <summary>
    /// Converts a downloaded file, or a video stream and an audio stream muxed together, into a
    /// <see cref="ConversionFormat"/> by running ffmpeg found on PATH. Progress is ffmpeg's
    /// -progress position measured against the longest input duration ffmpeg prints. Exactly one of
    /// Completed, Error or Cancelled ends a run; Cancelled follows <see cref="Stop"/>.
    /// </summary>
    public class Converter
    {
        private const string FfmpegFileName = "ffmpeg";
        private const int KeptErrorLineCount = 5;

        private static readonly Regex DurationRegex = new Regex(@"Duration:\s*(\d+):(\d{2}):(\d{2}(?:\.\d+)?)",
            RegexOptions.CultureInvariant);

        private readonly string _inputPath;
        private readonly SourceMediaType _inputType;
        private readonly string _audioPath;
        private readonly string _outputPath;
        private readonly ConversionFormat _format;
        private readonly bool _isHd;

        private readonly object _sync = new object();
        private readonly Queue<string> _lastErrorLines = new Queue<string>();
        private Process _process;
        private bool _isStopRequested;
        private long _totalDurationTicks;

        /// <summary>
        /// Muxes a separate video file and audio file into one output.
        /// </summary>
        public Converter(string videoPath, SourceMediaType videoType, string audioPath, SourceMediaType audioType,
            string outputPath, ConversionFormat format, bool isHd)
        {
            _inputPath = videoPath;
            _inputType = videoType;
            _audioPath = audioPath;
            _outputPath = outputPath;
            _format = format;
            _isHd = isHd;
        }

        /// <summary>
        /// Converts one file, which may hold video and audio or audio alone.
        /// </summary>
        public Converter(string inputPath, SourceMediaType type, string outputPath, ConversionFormat format, bool isHd)
            : this(inputPath, type, null, SourceMediaType.Unknown, outputPath, format, isHd)
        {
        }

        public event EventHandler<ConvertProgressChangedEventArgs> ProgressChanged;

        public event EventHandler Completed;

        public event EventHandler<ConvertErrorEventArgs> Error;

        public event EventHandler Cancelled;

        /// <summary>
        /// Runs the conversion in the background. The task never faults: the outcome is reported
        /// through the events, and the task completes after that event has been raised.
        /// </summary>
        public Task StartAsync()
        {
            return Task.Run(() => Run());
        }

        /// <summary>
        /// Kills a running ffmpeg; Cancelled is raised once it has exited. When nothing is running,
        /// Cancelled is raised at once.
        /// </summary>
        public void Stop()
        {
            bool isRunning;
            lock (_sync)
            {
                if (_isStopRequested)
                {
                    return;
                }

                _isStopRequested = true;
                isRunning = _process != null;
                if (isRunning)
                {
                    try
                    {
                        _process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // Already exited; Run reports the stop.
                    }
                    catch (Win32Exception)
                    {
                        // Already exiting; Run reports the stop.
                    }
                }
            }

            if (!isRunning)
            {
                Cancelled?.Invoke(this, EventArgs.Empty);
            }
        }

        public void DetachAllHandlers()
        {
            ProgressChanged = null;
            Completed = null;
            Error = null;
            Cancelled = null;
        }

        private void Run()
        {
            string arguments;
            try
            {
                arguments = BuildArguments();
            }
            catch (Exception e)
            {
                RaiseError(e);
                return;
            }

            var process = new Process
            {
                StartInfo = new ProcessStartInfo(FfmpegFileName, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            process.ErrorDataReceived += (sender, args) => OnErrorLine(args.Data);

            Exception startException = null;
            lock (_sync)
            {
                if (_isStopRequested)
                {
                    // Stop has already raised Cancelled.
                    process.Dispose();
                    return;
                }

                try
                {
                    process.Start();
                    _process = process;
                }
                catch (Exception e)
                {
                    startException = e;
                }
            }

            if (startException != null)
            {
                process.Dispose();
                RaiseError(startException);
                return;
            }

            process.BeginErrorReadLine();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                OnProgressLine(line);
            }

            process.WaitForExit();

            bool isStopped;
            lock (_sync)
            {
                _process = null;
                isStopped = _isStopRequested;
            }

            var exitCode = process.ExitCode;
            process.Dispose();

            if (isStopped)
            {
                Cancelled?.Invoke(this, EventArgs.Empty);
            }
            else if (exitCode == 0)
            {
                Completed?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                string lastLines;
                lock (_lastErrorLines)
                {
                    lastLines = string.Join(Environment.NewLine, _lastErrorLines);
                }

                RaiseError(new InvalidOperationException(
                    $"{FfmpegFileName} exited with code {exitCode} converting to {_format}: {lastLines}"));
            }
        }

        /// <summary>
        /// Audio formats take the audio of the second input when there is one, else drop the video.
        /// A video input of the target's own container keeps its video stream as it is; Mkv keeps
        /// every stream as it is.
        /// </summary>
        private string BuildArguments()
        {
            var audioBitrate = _isHd ? "192k" : "128k";
            var hasAudioInput = _audioPath != null;

            var arguments = new StringBuilder("-hide_banner -nostdin -y -nostats -progress pipe:1");
            arguments.Append(" -i ").Append(Quote(_inputPath));
            if (hasAudioInput)
            {
                arguments.Append(" -i ").Append(Quote(_audioPath));
            }

            if (_format.IsAudio())
            {
                arguments.Append(hasAudioInput ? " -map 1:a:0" : " -vn");
            }
            else if (hasAudioInput)
            {
                arguments.Append(" -map 0:v:0 -map 1:a:0");
            }

            switch (_format)
            {
                case ConversionFormat.Mp3:
                    arguments.Append($" -c:a libmp3lame -b:a {audioBitrate} -f mp3");
                    break;
                case ConversionFormat.M4A:
                    arguments.Append($" -c:a aac -b:a {audioBitrate} -f ipod");
                    break;
                case ConversionFormat.Mp4:
                    arguments.Append(_inputType == SourceMediaType.Mp4
                        ? " -c:v copy"
                        : " -c:v libx264 -preset veryfast -pix_fmt yuv420p");
                    arguments.Append($" -c:a aac -b:a {audioBitrate} -f mp4");
                    break;
                case ConversionFormat.Webm:
                    arguments.Append(_inputType == SourceMediaType.WebM
                        ? " -c:v copy"
                        : " -c:v libvpx-vp9 -deadline realtime -cpu-used 8 -row-mt 1 -b:v 0 -crf 33");
                    arguments.Append($" -c:a libopus -b:a {audioBitrate} -f webm");
                    break;
                case ConversionFormat.Mpeg:
                    arguments.Append($" -c:v mpeg2video -q:v 2 -c:a mp2 -b:a {audioBitrate} -f vob");
                    break;
                case ConversionFormat.Mkv:
                    arguments.Append(" -c copy -f matroska");
                    break;
                default:
                    throw new NotSupportedException($"Conversion to {_format} is not supported");
            }

            arguments.Append(' ').Append(Quote(_outputPath));
            return arguments.ToString();
        }

        private static string Quote(string path)
        {
            return "\"" + path.Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Keeps the last lines for the error message and the longest input duration as the total.
        /// </summary>
        private void OnErrorLine(string line)
        {
            if (line == null)
            {
                return;
            }

            lock (_lastErrorLines)
            {
                _lastErrorLines.Enqueue(line);
                if (_lastErrorLines.Count > KeptErrorLineCount)
                {
                    _lastErrorLines.Dequeue();
                }
            }

            var match = DurationRegex.Match(line);
            if (!match.Success)
            {
                return;
            }

            var duration = TimeSpan.FromHours(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture))
                + TimeSpan.FromMinutes(int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture))
                + TimeSpan.FromSeconds(double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
            if (duration.Ticks > Interlocked.Read(ref _totalDurationTicks))
            {
                Interlocked.Exchange(ref _totalDurationTicks, duration.Ticks);
            }
        }

        /// <summary>
        /// Reads "out_time_us=&lt;microseconds&gt;" lines; positions before the start ("N/A",
        /// negative) and runs without a known duration report nothing.
        /// </summary>
        private void OnProgressLine(string line)
        {
            const string key = "out_time_us=";
            if (!line.StartsWith(key, StringComparison.Ordinal)
                || !long.TryParse(line.Substring(key.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out var microseconds)
                || microseconds < 0)
            {
                return;
            }

            var total = TimeSpan.FromTicks(Interlocked.Read(ref _totalDurationTicks));
            if (total <= TimeSpan.Zero)
            {
                return;
            }

            var processed = TimeSpan.FromTicks(Math.Min(microseconds * 10, total.Ticks));
            ProgressChanged?.Invoke(this, new ConvertProgressChangedEventArgs(processed, total));
        }

        private void RaiseError(Exception exception)
        {
            Error?.Invoke(this, new ConvertErrorEventArgs(exception));
        }
    }
}
