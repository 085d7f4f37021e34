using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Brilenex.Convert;
using Brilenex.Convert.Events;
using Brilenex.Convert.Models;
using Brilenex.MediaTypes.Enums;
using Xunit;

namespace Media.Tests
{
    /// <summary>
    /// Two-second sources made with ffmpeg's lavfi: a muxed video+audio file, and the same
    /// video and audio as separate streams.
    /// </summary>
    public sealed class MediaFiles : IDisposable
    {
        public MediaFiles()
        {
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "media-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            const string video = "-f lavfi -i testsrc=size=160x120:rate=25:duration=2";
            const string audio = "-f lavfi -i sine=frequency=440:duration=2";
            Run("ffmpeg", $"-v error -y {video} {audio} -c:v libx264 -c:a aac -shortest \"{Path("muxed.mp4")}\"");
            Run("ffmpeg", $"-v error -y {video} -c:v libx264 \"{Path("video.mp4")}\"");
            Run("ffmpeg", $"-v error -y {audio} -c:a aac \"{Path("audio.m4a")}\"");
        }

        public string Folder { get; }

        public string Path(string name) => System.IO.Path.Combine(Folder, name);

        public static string Run(string program, string arguments)
        {
            var startInfo = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(startInfo))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, $"{program} {arguments} failed");
                return output;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    public class ConverterTests : IClassFixture<MediaFiles>
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private readonly MediaFiles _files;

        public ConverterTests(MediaFiles files)
        {
            _files = files;
        }

        [Theory]
        [InlineData(ConversionFormat.Mp3, false, "mp3")]
        [InlineData(ConversionFormat.Mp4, true, "h264,aac")]
        public async Task StartAsync_ConvertsAndReportsProgress(ConversionFormat format, bool muxStreams, string expectedCodecs)
        {
            var output = _files.Path($"out-{format}.{format}");
            var converter = muxStreams
                ? new Converter(_files.Path("video.mp4"), SourceMediaType.Mp4, _files.Path("audio.m4a"), SourceMediaType.Audio,
                    output, format, false)
                : new Converter(_files.Path("muxed.mp4"), SourceMediaType.Mp4, output, format, true);
            var progress = new List<ConvertProgressChangedEventArgs>();
            Exception error = null;
            var completed = false;
            converter.ProgressChanged += (sender, args) => progress.Add(args);
            converter.Error += (sender, args) => error = args.Exception;
            converter.Completed += (sender, args) => completed = true;

            await RunAsync(converter.StartAsync());

            Assert.Null(error);
            Assert.True(completed);
            Assert.NotEmpty(progress);
            Assert.All(progress, p =>
            {
                Assert.InRange(p.TotalDuration.TotalSeconds, 1.9, 2.1);
                Assert.InRange(p.ProcessedDuration, TimeSpan.Zero, p.TotalDuration);
            });
            var codecs = MediaFiles.Run("ffprobe", $"-v error -show_entries stream=codec_name -of csv=p=0 \"{output}\"");
            Assert.Equal(expectedCodecs, string.Join(",", codecs.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        /// <summary>
        /// ConvertTrack waits for Error (or Completed) and rethrows the exception Error carries.
        /// </summary>
        [Fact]
        public async Task StartAsync_MissingInput_ReportsError()
        {
            var converter = new Converter(_files.Path("missing.mp4"), SourceMediaType.Mp4, _files.Path("out-missing.Mp3"),
                ConversionFormat.Mp3, false);
            Exception error = null;
            var completed = false;
            converter.Error += (sender, args) => error = args.Exception;
            converter.Completed += (sender, args) => completed = true;

            await RunAsync(converter.StartAsync());

            Assert.False(completed);
            Assert.NotNull(error);
            Assert.Contains("missing.mp4", error.Message);
        }

        /// <summary>
        /// ConvertTrack's cancellation waits for Cancelled after Stop before it deletes the output.
        /// </summary>
        [Fact]
        public async Task Stop_RaisesCancelled()
        {
            var converter = new Converter(_files.Path("muxed.mp4"), SourceMediaType.Mp4, _files.Path("out-stopped.Webm"),
                ConversionFormat.Webm, false);
            var cancelled = new TaskCompletionSource<bool>();
            converter.Cancelled += (sender, args) => cancelled.TrySetResult(true);

            var run = converter.StartAsync();
            converter.Stop();

            await RunAsync(cancelled.Task);
            await RunAsync(run);
        }

        [Theory]
        [InlineData(ConversionFormat.Unknown, true)]
        [InlineData(ConversionFormat.M4A, true)]
        [InlineData(ConversionFormat.Mp3, true)]
        [InlineData(ConversionFormat.Mp4, false)]
        [InlineData(ConversionFormat.Mkv, false)]
        [InlineData(ConversionFormat.Mpeg, false)]
        [InlineData(ConversionFormat.Webm, false)]
        public void IsAudio_IsFalseOnlyForVideoContainers(ConversionFormat format, bool expected)
        {
            Assert.Equal(expected, format.IsAudio());
        }

        private static async Task RunAsync(Task task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Timeout)));
            await task;
        }
    }
}
