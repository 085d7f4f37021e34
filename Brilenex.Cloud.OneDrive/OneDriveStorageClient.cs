/*
 * Wraps the OneDrive SDK behind ICloudStorageApiClient. The constructor feeds one credential vault
 * into an MSA authentication provider, and that provider backs the OneDriveClient used for uploads
 * and folders. Authentication first tries the most recently cached credentials, and AuthAsync
 * falls back to an interactive sign-in. Uploads open a session at the target path and stream the
 * local file to it in chunks. Folder creation looks the folder up first and creates it only when
 * the service answers NotFound.
 */
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Microsoft.Graph;
using Microsoft.OneDrive.Sdk;
using Microsoft.OneDrive.Sdk.Authentication;
using Microsoft.OneDrive.Sdk.Helpers;

namespace Brilenex.Cloud.OneDrive
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class OneDriveStorageClient : ICloudStorageApiClient
    {
        private const string BaseUrl = "https://api.onedrive.com/v1.0";
        private const string ClientId = "YOUR_CLIENT_ID";
        private const string ReturnUrl = "https://login.live.com/oauth20_desktop.srf";

        private static readonly string[] Scopes = { "onedrive.readwrite" };

        private readonly MsaAuthenticationProvider _authenticationProvider;

        private readonly OneDriveClient _oneDriveClient;

        private readonly CredentialVault _credentialVault;

        public OneDriveStorageClient()
        {
            // The vault is a field shared with the provider, so SignOutAsync deletes the same
            // cache the provider restores from.
            _credentialVault = new CredentialVault(ClientId);
            _authenticationProvider = new MsaAuthenticationProvider(
                ClientId,
                ReturnUrl,
                Scopes,
                _credentialVault);

            _oneDriveClient = new OneDriveClient(BaseUrl, _authenticationProvider);
        }

        public bool IsAuthenticated => _authenticationProvider.IsAuthenticated;

        public Task AuthAsync(
            CancellationToken cancellationToken = default)
        {
            return _authenticationProvider.RestoreMostRecentFromCacheOrAuthenticateUserAsync(null);
        }

        public async Task<bool> CheckIsCredentialSavedAsync(
            CancellationToken cancellationToken = default)
        {
            // A live session answers at once; otherwise the restore attempt's result tells whether
            // a saved credential exists.
            if (IsAuthenticated)
            {
                return true;
            }
            return await _authenticationProvider.RestoreMostRecentFromCacheAsync(null).ConfigureAwait(false);
        }

        public async Task SignOutAsync(
            CancellationToken cancellationToken = default)
        {
            if (_authenticationProvider.IsAuthenticated)
            {
                await _authenticationProvider.SignOutAsync().ConfigureAwait(false);
            }

            // Runs even when not authenticated, so a cache left from an earlier session is still
            // removed.
            _credentialVault.DeleteStoredCredentialCache();
        }

        public async Task UploadFileAsync(
            string uploadFilePath,
            string folderParent = null,
            CancellationToken cancellationToken = default)
        {
            // Paths rejected by IsNullOrWhiteSpace return without any request or error.
            if (uploadFilePath.IsNullOrWhiteSpace())
            {
                return;
            }

            string fileName = Path.GetFileName(uploadFilePath);
            // The target is the bare file name at the drive root, or folderParent joined with a
            // slash; folderParent "Backups" and "C:\data\a.db" give "Backups/a.db".
            IItemRequestBuilder requestBuilder = folderParent == null ?

                // ReSharper disable once StringLiteralTypo
                _oneDriveClient.Drive.Root.ItemWithPath(fileName) :
                _oneDriveClient.Drive.Root.ItemWithPath(folderParent + "/" + fileName);

            var fileStream = new FileStream(uploadFilePath, FileMode.Open, FileAccess.Read);

            try
            {
                // The session is requested before the stream is read, and the finally block
                // disposes the stream even if session creation or the upload throws.
                var chunkedUploader = new ChunkedUploadProvider(
                    await requestBuilder.CreateSession().Request().PostAsync(cancellationToken).ConfigureAwait(false),
                    _oneDriveClient,
                    fileStream);

                await chunkedUploader.UploadAsync().ConfigureAwait(false);
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        public async Task<string> CreateFolderAsync(
            string folderPath,
            string folderParent = null,
            CancellationToken cancellationToken = default)
        {
            // Only the last path segment names the folder, so "C:\x\Logs" gives "Logs".
            var info = new DirectoryInfo(folderPath);
            string folderName = info.Name;
            IItemRequestBuilder requestBuilder = folderParent == null ?

                // ReSharper disable once StringLiteralTypo
                _oneDriveClient.Drive.Root.ItemWithPath(folderName) :
                _oneDriveClient.Drive.Root.ItemWithPath(folderParent + "/" + folderName);

            try
            {
                // An existing item at the path is returned by name and nothing is created, so
                // repeated calls give the same result.
                var checkNode = await requestBuilder.Request().GetAsync(cancellationToken).ConfigureAwait(false);
                return checkNode.Name;
            }
            catch (ServiceException e)
            {
                // Any service error other than NotFound propagates; NotFound means the folder is
                // missing and must be created.
                if (e.StatusCode != HttpStatusCode.NotFound)
                {
                    throw;
                }

                // The empty Folder facet makes the service create a folder rather than a file.
                var folder = new Item
                                 {
                                     Folder = new Folder()
                                 };

                var createFolder = await requestBuilder.Request().CreateAsync(folder, cancellationToken).ConfigureAwait(false);
                return createFolder.Name;
            }
        }

        /// <summary>
        /// Left empty, so the client, provider and vault fields are not released here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
