using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Cloud.Dropbox;
using Brilenex.OperatingSystem.IO;
using Brilenex.Settings;
using Xunit;

namespace Cloud.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own root. The environment
    /// variables, though, apply to the whole process.
    /// </summary>
    public class DropboxStorageClientTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dropbox-test-" + Guid.NewGuid().ToString("N"));

        public DropboxStorageClientTests()
        {
            // The settings file goes under the AppData folder, which Mono takes from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_root, "config"));
            // Uploaded files land under "cloud", where the final assertion reads them back.
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_FOLDER", Path.Combine(_root, "cloud"));
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private static AppSettingsProvider NewSettingsProvider() =>
            new AppSettingsProvider(new OldSettingsProvider(), new FileProvider(), new DirectoryProvider());

        [Fact]
        public async Task UploadsInChunksWithTheSavedTokenAndSignsOut()
        {
            var file = Path.Combine(_root, "song.mp3");
            // 5 × 1024 × 1024 = 5,242,880 bytes, so the upload needs more than one chunk. The
            // fixed seed gives the same content on every run.
            var bytes = new byte[5 * 1024 * 1024];
            new Random(3).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);

            using (var client = new DropboxStorageClient(NewSettingsProvider()))
            {
                // Without credentials there is no Dropbox client to upload with.
                await Assert.ThrowsAsync<NullReferenceException>(() => client.UploadFileAsync(file));
            }

            // The token is saved through a separate provider, so the next client has to read it
            // back from the settings file.
            var settings = NewSettingsProvider();
            settings.AppSettings.Cloud.DropboxToken = "token-from-an-earlier-sign-in";
            settings.Save();

            using (var client = new DropboxStorageClient(NewSettingsProvider()))
            {
                Assert.True(await client.CheckIsCredentialSavedAsync());
                await client.AuthAsync();
                Assert.True(client.IsAuthenticated);
                // A local folder path comes back as the remote path "/Music", taken from its last
                // segment.
                Assert.Equal("/Music", await client.CreateFolderAsync(Path.Combine(_root, "Music")));
                await client.UploadFileAsync(file, "/Music");
                await client.SignOutAsync();
                Assert.False(client.IsAuthenticated);
            }

            Assert.True(File.ReadAllBytes(Path.Combine(_root, "cloud", "Music", "song.mp3")).SequenceEqual(bytes));
            // A fresh client no longer finds the token, so signing out also removes the saved
            // copy.
            Assert.False(await new DropboxStorageClient(NewSettingsProvider()).CheckIsCredentialSavedAsync());
        }
    }
}
