// Stand-in for the Microsoft.OneDrive.Sdk, Microsoft.OneDrive.Sdk.Authentication and
// Microsoft.Graph packages (not served by the NuGet registry here). OneDrive is a sign-in service
// that can't be reached: this keeps the account's files in a local folder (environment variable
// ONEDRIVE_STANDIN_FOLDER, else <temp>/onedrive-standin) and signs in without a browser. Only the
// members OneDriveStorageClient calls are here.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.OneDrive.Sdk.Authentication;

namespace Microsoft.Graph
{
    public class ServiceException : Exception
    {
        public ServiceException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}

namespace Microsoft.OneDrive.Sdk.Authentication
{
    /// <summary>
    /// Keeps the signed-in token in a file of the stand-in folder, per client id.
    /// </summary>
    public class CredentialVault
    {
        public CredentialVault(string clientId)
        {
            CachePath = Path.Combine(OneDriveClient.StandInRoot, ".credentials", clientId);
        }

        internal string CachePath { get; }

        public void DeleteStoredCredentialCache()
        {
            if (File.Exists(CachePath))
            {
                File.Delete(CachePath);
            }
        }
    }

    public class MsaAuthenticationProvider
    {
        private readonly CredentialVault _credentialVault;

        private string _token;

        /// <summary>
        /// The clientId, returnUrl and scopes are ignored here; the real provider uses them to sign
        /// in to the Microsoft account service.
        /// </summary>
        public MsaAuthenticationProvider(string clientId, string returnUrl, string[] scopes, CredentialVault credentialVault)
        {
            _credentialVault = credentialVault;
        }

        public bool IsAuthenticated => _token != null;

        public async Task RestoreMostRecentFromCacheOrAuthenticateUserAsync(string userName)
        {
            if (await RestoreMostRecentFromCacheAsync(userName).ConfigureAwait(false))
            {
                return;
            }

            // The stand-in signs the user in at once and keeps the token like the real cache.
            _token = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.GetDirectoryName(_credentialVault.CachePath));
            File.WriteAllText(_credentialVault.CachePath, _token);
        }

        public Task<bool> RestoreMostRecentFromCacheAsync(string userName)
        {
            if (File.Exists(_credentialVault.CachePath))
            {
                _token = File.ReadAllText(_credentialVault.CachePath);
            }

            return Task.FromResult(IsAuthenticated);
        }

        public Task SignOutAsync()
        {
            _token = null;
            return Task.FromResult(0);
        }
    }
}

namespace Microsoft.OneDrive.Sdk
{
    public class Folder
    {
    }

    public class Item
    {
        public string Name { get; set; }

        public Folder Folder { get; set; }
    }

    public class UploadSession
    {
        internal string ItemPath { get; set; }

        internal string SessionPath { get; set; }
    }

    public class OneDriveClient
    {
        internal static string StandInRoot
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("ONEDRIVE_STANDIN_FOLDER");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "onedrive-standin") : root;
            }
        }

        /// <summary>
        /// The baseUrl is ignored here: items resolve to files under StandInRoot/drive instead of
        /// the OneDrive service.
        /// </summary>
        public OneDriveClient(string baseUrl, MsaAuthenticationProvider authenticationProvider)
        {
            AuthenticationProvider = authenticationProvider;
            Drive = new DriveRequestBuilder(this);
        }

        internal MsaAuthenticationProvider AuthenticationProvider { get; }

        public DriveRequestBuilder Drive { get; }

        internal string LocalPath(string itemPath)
        {
            if (!AuthenticationProvider.IsAuthenticated)
            {
                throw new ServiceException(HttpStatusCode.Unauthorized, "The user is not signed in.");
            }

            return Path.Combine(StandInRoot, "drive", itemPath.TrimStart('/'));
        }
    }

    public class DriveRequestBuilder
    {
        internal DriveRequestBuilder(OneDriveClient client)
        {
            Root = new RootRequestBuilder(client);
        }

        public RootRequestBuilder Root { get; }
    }

    public class RootRequestBuilder
    {
        private readonly OneDriveClient _client;

        internal RootRequestBuilder(OneDriveClient client)
        {
            _client = client;
        }

        public IItemRequestBuilder ItemWithPath(string path) => new ItemRequestBuilder(_client, path);
    }

    public interface IItemRequestBuilder
    {
        ItemRequest Request();

        CreateSessionRequestBuilder CreateSession();
    }

    internal class ItemRequestBuilder : IItemRequestBuilder
    {
        private readonly OneDriveClient _client;
        private readonly string _path;

        public ItemRequestBuilder(OneDriveClient client, string path)
        {
            _client = client;
            _path = path;
        }

        public ItemRequest Request() => new ItemRequest(_client, _path);

        public CreateSessionRequestBuilder CreateSession() => new CreateSessionRequestBuilder(_client, _path);
    }

    public class ItemRequest
    {
        private readonly OneDriveClient _client;
        private readonly string _path;

        internal ItemRequest(OneDriveClient client, string path)
        {
            _client = client;
            _path = path;
        }

        public Task<Item> GetAsync(CancellationToken cancellationToken)
        {
            var local = _client.LocalPath(_path);
            if (!Directory.Exists(local) && !File.Exists(local))
            {
                throw new ServiceException(HttpStatusCode.NotFound, $"Item not found: {_path}");
            }

            // Folder is never set here, even when the path is a directory, whereas the service
            // returns a folder facet for folders.
            return Task.FromResult(new Item { Name = Path.GetFileName(local) });
        }

        /// <summary>
        /// The item argument is ignored here and a directory is always made at the path, whereas
        /// the real request sends the item.
        /// </summary>
        public Task<Item> CreateAsync(Item item, CancellationToken cancellationToken)
        {
            var local = _client.LocalPath(_path);
            Directory.CreateDirectory(local);
            return Task.FromResult(new Item { Name = Path.GetFileName(local) });
        }
    }

    public class CreateSessionRequestBuilder
    {
        private readonly OneDriveClient _client;
        private readonly string _path;

        internal CreateSessionRequestBuilder(OneDriveClient client, string path)
        {
            _client = client;
            _path = path;
        }

        public CreateSessionRequest Request() => new CreateSessionRequest(_client, _path);
    }

    public class CreateSessionRequest
    {
        private readonly OneDriveClient _client;
        private readonly string _path;

        internal CreateSessionRequest(OneDriveClient client, string path)
        {
            _client = client;
            _path = path;
        }

        public Task<UploadSession> PostAsync(CancellationToken cancellationToken)
        {
            var sessions = Path.Combine(OneDriveClient.StandInRoot, ".sessions");
            Directory.CreateDirectory(sessions);
            var session = new UploadSession { ItemPath = _client.LocalPath(_path), SessionPath = Path.Combine(sessions, Guid.NewGuid().ToString("N")) };
            File.WriteAllBytes(session.SessionPath, new byte[0]);
            return Task.FromResult(session);
        }
    }
}

namespace Microsoft.OneDrive.Sdk.Helpers
{
    /// <summary>
    /// Sends the stream in chunks of <see cref="ChunkSize"/> bytes to the upload session and
    /// commits the item after the last one.
    /// </summary>
    public class ChunkedUploadProvider
    {
        private const int ChunkSize = 5 * 1024 * 1024;

        private readonly UploadSession _session;
        private readonly Stream _uploadStream;

        public ChunkedUploadProvider(UploadSession session, OneDriveClient client, Stream uploadStream)
        {
            _session = session;
            _uploadStream = uploadStream;
        }

        public async Task<Item> UploadAsync()
        {
            var buffer = new byte[ChunkSize];
            int read;
            while ((read = await _uploadStream.ReadAsync(buffer, 0, ChunkSize).ConfigureAwait(false)) > 0)
            {
                using (var file = new FileStream(_session.SessionPath, FileMode.Append))
                {
                    await file.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(_session.ItemPath));
            File.Copy(_session.SessionPath, _session.ItemPath, true);
            File.Delete(_session.SessionPath);
            return new Item { Name = Path.GetFileName(_session.ItemPath) };
        }
    }
}
