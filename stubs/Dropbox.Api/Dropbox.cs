// Stand-in for the Dropbox.Api package (not served by the NuGet registry here). Dropbox is a
// sign-in service that can't be reached: this keeps the account's files in a local folder
// (environment variable DROPBOX_STANDIN_FOLDER, else <temp>/dropbox-standin) and hands back a
// token without a sign-in page. Only the members DropboxStorageClient calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    public enum OAuthResponseType
    {
        Token
    }

    public class OAuth2Response
    {
        public OAuth2Response(string accessToken, string state)
        {
            AccessToken = accessToken;
            State = state;
        }

        public string AccessToken { get; }

        public string State { get; }
    }

    public static class DropboxOAuth2Helper
    {
        /// <summary>
        /// The stand-in signs the user in at once: the URI is the redirect URI itself, with a new
        /// token and the given state in its fragment, as the service would redirect after sign-in.
        /// </summary>
        public static Uri GetAuthorizeUri(OAuthResponseType responseType, string clientId, Uri redirectUri, string state)
        {
            var token = Guid.NewGuid().ToString("N");
            return new Uri($"{redirectUri}#access_token={token}&token_type=bearer&state={Uri.EscapeDataString(state)}");
        }

        public static OAuth2Response ParseTokenFragment(Uri urlWithFragment)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in urlWithFragment.Fragment.TrimStart('#').Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                values[parts[0]] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }

            if (!values.TryGetValue("access_token", out var token) || string.IsNullOrEmpty(token))
            {
                throw new ArgumentException("The URL has no access_token in its fragment.", nameof(urlWithFragment));
            }

            values.TryGetValue("state", out var state);
            return new OAuth2Response(token, state);
        }
    }

    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken)
        {
            var root = Environment.GetEnvironmentVariable("DROPBOX_STANDIN_FOLDER");
            Files = new FilesUserRoutes(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "dropbox-standin") : root);
        }

        public FilesUserRoutes Files { get; }

        public void Dispose()
        {
        }
    }
}

namespace Dropbox.Api.Files
{
    public class FolderMetadata
    {
        public string PathDisplay { get; set; }
    }

    public class CreateFolderResult
    {
        public FolderMetadata Metadata { get; set; }
    }

    public class UploadSessionStartResult
    {
        public string SessionId { get; set; }
    }

    public class UploadSessionCursor
    {
        public UploadSessionCursor(string sessionId, ulong offset)
        {
            SessionId = sessionId;
            Offset = offset;
        }

        public string SessionId { get; }

        public ulong Offset { get; }
    }

    public class CommitInfo
    {
        public CommitInfo(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>
    /// The file routes, over the local folder that stands for the account. Upload sessions are
    /// files under ".sessions" until they are committed.
    /// </summary>
    public class FilesUserRoutes
    {
        private readonly string _root;

        public FilesUserRoutes(string root)
        {
            _root = root;
        }

        public Task<CreateFolderResult> CreateFolderV2Async(string path)
        {
            var local = LocalPath(path);
            if (Directory.Exists(local) || File.Exists(local))
            {
                throw new InvalidOperationException($"path/conflict/folder: {path}");
            }

            Directory.CreateDirectory(local);
            return Task.FromResult(new CreateFolderResult { Metadata = new FolderMetadata { PathDisplay = path } });
        }

        public async Task<UploadSessionStartResult> UploadSessionStartAsync(bool close, object sessionType, Stream body)
        {
            var sessionId = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(SessionsFolder);
            using (var file = new FileStream(SessionPath(sessionId), FileMode.CreateNew))
            {
                await body.CopyToAsync(file).ConfigureAwait(false);
            }

            return new UploadSessionStartResult { SessionId = sessionId };
        }

        public Task UploadSessionAppendV2Async(UploadSessionCursor cursor, bool close, Stream body)
        {
            return AppendAsync(cursor, body);
        }

        public async Task UploadSessionFinishAsync(UploadSessionCursor cursor, CommitInfo commit, Stream body)
        {
            await AppendAsync(cursor, body).ConfigureAwait(false);
            var target = LocalPath(commit.Path);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            File.Copy(SessionPath(cursor.SessionId), target, true);
            File.Delete(SessionPath(cursor.SessionId));
        }

        private async Task AppendAsync(UploadSessionCursor cursor, Stream body)
        {
            var session = SessionPath(cursor.SessionId);
            if (!File.Exists(session))
            {
                throw new InvalidOperationException($"lookup_failed/not_found: {cursor.SessionId}");
            }

            using (var file = new FileStream(session, FileMode.Append))
            {
                // The service refuses data at any offset other than the session's current length.
                if ((ulong)file.Length != cursor.Offset)
                {
                    throw new InvalidOperationException($"lookup_failed/incorrect_offset: {file.Length}");
                }

                await body.CopyToAsync(file).ConfigureAwait(false);
            }
        }

        private string SessionsFolder => System.IO.Path.Combine(_root, ".sessions");

        private string SessionPath(string sessionId) => System.IO.Path.Combine(SessionsFolder, sessionId);

        private string LocalPath(string path) => System.IO.Path.Combine(_root, path.TrimStart('/'));
    }
}
