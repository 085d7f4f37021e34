using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Cloud.OneDrive;
using Microsoft.Graph;
using Xunit;

namespace Cloud.Tests
{
    public class OneDriveStorageClientTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "onedrive-test-" + Guid.NewGuid().ToString("N"));

        public OneDriveStorageClientTests()
        {
            // Everything the client keeps goes under this root, and Dispose deletes all of it.
            Environment.SetEnvironmentVariable("ONEDRIVE_STANDIN_FOLDER", _root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public async Task SignsInCreatesAFolderAndUploadsInChunks()
        {
            var local = Path.Combine(_root, "local");
            Directory.CreateDirectory(local);
            var file = Path.Combine(local, "song.mp3");
            // 6 × 1024 × 1024 + 123 = 6,291,579 bytes, so the last chunk is only a partial one.
            var bytes = new byte[6 * 1024 * 1024 + 123];
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);

            using (var client = new OneDriveStorageClient())
            {
                // Before AuthAsync, an upload fails with the Graph ServiceException.
                await Assert.ThrowsAsync<ServiceException>(() => client.UploadFileAsync(file));

                await client.AuthAsync();
                Assert.True(client.IsAuthenticated);
                Assert.Equal("Music", await client.CreateFolderAsync(Path.Combine(local, "Music")));
                // Creating the same folder a second time returns the same name and does not throw.
                Assert.Equal("Music", await client.CreateFolderAsync(Path.Combine(local, "Music")));
                await client.UploadFileAsync(file, "Music");
            }

            Assert.True(File.ReadAllBytes(Path.Combine(_root, "drive", "Music", "song.mp3")).SequenceEqual(bytes));
            // A new client still finds the credential, so the sign-in outlives the client that
            // made it.
            using (var client = new OneDriveStorageClient())
            {
                Assert.True(await client.CheckIsCredentialSavedAsync());
                await client.SignOutAsync();
            }

            // After SignOutAsync, not even a new client finds a saved credential.
            using (var client = new OneDriveStorageClient())
            {
                Assert.False(await client.CheckIsCredentialSavedAsync());
            }
        }
    }
}
