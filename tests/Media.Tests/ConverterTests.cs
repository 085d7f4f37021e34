using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.Logic.Download;
using Brilenex.Logic.Download.Model;
using Brilenex.MediaSources.Models;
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
            // Each fixture gets a fresh folder, so concurrent or earlier runs never share output
            // files.
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "media-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // lavfi generates the inputs, so no sample media files are needed. Each source is 2 s
            // long.
            const string video = "-f lavfi -i testsrc=size=160x120:rate=25:duration=2";
            const string audio = "-f lavfi -i sine=frequency=440:duration=2";
            // -y overwrites existing files. -shortest ends the muxed file with the shorter of the
            // two streams.
            Run("ffmpeg", $"-v error -y {video} {audio} -c:v libx264 -c:a aac -shortest \"{Path("muxed.mp4")}\"");
            Run("ffmpeg", $"-v error -y {video} -c:v libx264 \"{Path("video.mp4")}\"");
            Run("ffmpeg", $"-v error -y {audio} -c:a aac \"{Path("audio.m4a")}\"");
        }

        public string Folder { get; }

        public string Path(string name) => System.IO.Path.Combine(Folder, name);

        public static string Run(string program, string arguments)
        {
            // Output can only be redirected when UseShellExecute is false.
            var startInfo = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(startInfo))
            {
                // The output is read to the end before waiting. Waiting first could block the
                // child on a full pipe, and both sides would then hang.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Any non-zero exit fails the test, and the message names the full command.
                Assert.True(process.ExitCode == 0, $"{program} {arguments} failed");
                return output;
            }
        }

        public void Dispose()
        {
            // Recursive delete also removes the outputs the tests wrote.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Conversion as the download job runs it: ConvertTrack over the Converter.
    /// </summary>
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
        public async Task ConvertAsync_ConvertsAndReportsProgress(ConversionFormat format, bool muxStreams, string expectedCodecs)
        {
            // The enum name serves as the extension, for example "out-Mp3.Mp3".
            var output = _files.Path($"out-{format}.{format}");
            var progress = new RecordingProgress();
            // For Mp4 the video and audio come as separate files and must be muxed. For Mp3 the
            // audio is taken from the muxed file.
            var convertTrack = muxStreams
                ? Create(output, format, _files.Path("video.mp4"), _files.Path("audio.m4a"))
                : Create(output, format, _files.Path("muxed.mp4"), null);

            await RunAsync(convertTrack.ConvertAsync(progress));

            // At least one report must arrive before the final one. A lone 100 does not count as
            // progress.
            Assert.True(progress.Values.Count >= 2, "no progress before completion");
            Assert.All(progress.Values, p => Assert.InRange(p, 0, 100));
            Assert.Equal(100, progress.Values[progress.Values.Count - 1]);
            // ffprobe prints one codec name per stream, one per line.
            var codecs = MediaFiles.Run("ffprobe", $"-v error -show_entries stream=codec_name -of csv=p=0 \"{output}\"");
            // RemoveEmptyEntries drops the trailing newline, so "h264\naac\n" becomes "h264,aac".
            Assert.Equal(expectedCodecs, string.Join(",", codecs.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        /// <summary>
        /// The exception the Converter reports through Error is rethrown, and the output removed.
        /// </summary>
        [Fact]
        public async Task ConvertAsync_MissingInput_ThrowsTheConverterError()
        {
            var output = _files.Path("out-missing.Mp3");
            // A pre-existing output file shows that ConvertTrack removes the output even when the
            // conversion fails.
            File.WriteAllText(output, "left over");
            var convertTrack = Create(output, ConversionFormat.Mp3, _files.Path("missing.mp4"), null);

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => RunAsync(convertTrack.ConvertAsync(new RecordingProgress())));

            Assert.Contains("missing.mp4", error.Message);
            Assert.False(File.Exists(output));
        }

        /// <summary>
        /// Cancelling stops the Converter; ConvertTrack waits for Cancelled, removes the output and
        /// rethrows.
        /// </summary>
        [Fact]
        public async Task ConvertAsync_Cancelled_StopsAndRemovesOutput()
        {
            var output = _files.Path("out-cancelled.Webm");
            var convertTrack = Create(output, ConversionFormat.Webm, _files.Path("muxed.mp4"), null);

            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => RunAsync(convertTrack.ConvertAsync(new RecordingProgress(), new CancellationToken(true))));

            Assert.False(File.Exists(output));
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

        private static ConvertTrack Create(string output, ConversionFormat format, string videoPath, string audioPath)
        {
            var video = new DownloadMediaInfo("https://example.com/v", "https://example.com/v.mp4", SourceMediaType.Mp4, 128, 120);
            var audio = audioPath == null
                ? null
                : new DownloadMediaInfo("https://example.com/v", "https://example.com/a.m4a", SourceMediaType.Audio, 128, 0);
            return new ConvertTrack(output, new DownloadTrackResult(videoPath, audioPath, null),
                new CombinedDownloadMediaInfo("https://example.com/v", video, audio), format, false);
        }

        private static async Task RunAsync(Task task)
        {
            // The delay bounds the wait: Same fails when the timeout wins. The await that follows
            // rethrows any exception of the task itself.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Timeout)));
            await task;
        }
    }

    /// <summary>
    /// Records reports as they come (Progress&lt;T&gt; would post them later).
    /// </summary>
    public sealed class RecordingProgress : IProgress<int>
    {
        public List<int> Values { get; } = new List<int>();

        public void Report(int value)
        {
            // Reports can come from the converter's threads, so additions are serialised.
            lock (Values)
            {
                Values.Add(value);
            }
        }
    }
}
