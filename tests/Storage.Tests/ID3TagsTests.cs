using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.ID3Tags;
using Brilenex.ID3Tags.Models;
using Brilenex.ID3Tags.PreviewDownloader;
using StandIn;
using Xunit;

namespace Storage.Tests
{
    public class ID3TagsTests : IDisposable
    {
        /// <summary>
        /// The served folder _web lies inside this per-instance folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "id3-" + Guid.NewGuid().ToString("N"));
        private readonly string _web;
        private readonly StandInServer _server;

        public ID3TagsTests()
        {
            _web = Directory.CreateDirectory(Path.Combine(_dir, "web")).FullName;
            _server = new StandInServer(_web);
        }

        public void Dispose()
        {
            // The server serves _web, inside _dir, so it is stopped before the folder goes.
            _server.Dispose();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The input arguments are passed unquoted; only the output path is quoted. The exit code
        /// is not read: the output file's existence is the check.
        /// </summary>
        private string Ffmpeg(string input, string name)
        {
            var output = Path.Combine(_dir, name);
            using (var process = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + input + " \"" + output + "\"") { UseShellExecute = false }))
                process.WaitForExit();
            Assert.True(File.Exists(output), "ffmpeg made no " + name);
            return output;
        }

        [Fact]
        public async Task WritesTagsAndCoverFromUrl()
        {
            // A random name keeps the derived old-cover path unique, e.g. "3f9a...mp3" gives
            // "<temp>/3f9a....jpg".
            var mp3 = Ffmpeg("-f lavfi -i sine=frequency=440:duration=1 -q:a 9", Guid.NewGuid().ToString("N") + ".mp3");
            // Written under web/, so the server serves it as cover.jpg.
            var cover = Ffmpeg("-f lavfi -i color=c=red:s=16x16 -frames:v 1", "web/cover.jpg");
            // A cover left in the temp folder under the same name by an earlier call is not reused.
            var oldCover = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(mp3) + ".jpg");
            // Three bytes that differ from the real JPEG, so the final comparison fails if this
            // file is used.
            File.WriteAllBytes(oldCover, new byte[] { 1, 2, 3 });
            var editor = new ID3TagsEditor(new PreviewDownloader());

            editor.SetTags(mp3, new ID3TagsInfo(title: "Night Drive", performer: "The Band", album: "Roads", genre: "Rock", year: 2019, track: 4));
            await editor.SetCoverImageFromUrlAsync(mp3, _server.BaseUrl + "cover.jpg");
            // A cover that cannot be fetched leaves the one in the file.
            await editor.SetCoverImageFromUrlAsync(mp3, _server.BaseUrl + "missing.jpg");

            var tags = editor.GetTags(mp3);
            // Year and Track are boxed as uint, so the expected values need the u suffix to
            // compare equal.
            Assert.Equal(new object[] { "Night Drive", "The Band", "Roads", "Rock", 2019u, 4u },
                new object[] { tags.Title, tags.Performer, tags.Album, tags.Genre, tags.Year, tags.Track });
            using (var file = TagLib.File.Create(mp3))
                Assert.Equal(File.ReadAllBytes(cover), file.Tag.Pictures.Single().Data.Data);
            File.Delete(oldCover);
        }

        [Fact]
        public async Task PreviewDownloaderFetchesFromServerAndLeavesNoFileOnFailure()
        {
            // Fixed bytes, compared one for one below.
            File.WriteAllBytes(Path.Combine(_web, "preview.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            var downloader = new PreviewDownloader();
            var target = Path.Combine(_dir, "preview.jpg");

            var stream = await downloader.TryGetStreamAsync(_server.BaseUrl + "preview.jpg");
            var failed = await downloader.TryDownloadImageToFileAsync(_server.BaseUrl + "none.jpg", target);

            // The cast throws InvalidCastException if the downloader returns another Stream type.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, ((MemoryStream)stream.Value).ToArray());
            Assert.True(failed.IsFaulted);
            // A failed download must leave no partial file at the target.
            Assert.False(File.Exists(target));
        }
    }
}
