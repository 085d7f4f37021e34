/*
 * Authenticates against Dropbox through a browser-based token flow, saves the access token in the
 * application settings, and uploads files and creates folders with the resulting client. AuthAsync
 * first reuses a saved token. Without one, it starts a local HttpListener, opens the authorize
 * page, and serves two requests in turn: the redirect page, then the script's token request.
 * Uploads and folder creation use the client that AuthAsync creates, so authentication must come
 * first. Files are sent in 2 MiB pieces through one upload session, which is started, appended to
 * and finished.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dropbox.Api;
using Dropbox.Api.Files;
using Brilenex.Framework;
using Brilenex.Settings;

namespace Brilenex.Cloud.Dropbox {
    /// <summary>
    /// An implementation of <see cref="ICloudStorageApiClient" /> for Dropbox.
    /// </summary>
    /// <seealso cref="ICloudStorageApiClient" />
    [ExcludeFromCodeCoverage]
    public class DropboxStorageClient : ICloudStorageApiClient {
        /// <summary>
        /// Prefix the local listener binds to. RedirectUri and JsRedirectUri are built from it, so
        /// changing it moves both paths.
        /// </summary>
        private const string LoopbackHost = "http://localhost:8976/";
        private const string ApiKey = "YOUR_DROPBOX_APP_KEY";

        /// <summary>
        /// Served at the redirect path. The token arrives in the URL fragment, which the browser
        /// does not send to the server, so the script reads its own full location and navigates to
        /// /token with that URL encoded in the url_with_fragment query parameter that
        /// HandleJSRedirect reads.
        /// </summary>
        private const string IndexHtml = "<html> " +
                                         "<script type=\"text/javascript\">" +
                                         "function redirect(){" +
                                         // ReSharper disable once StringLiteralTypo
                                         "document.location.href=\"/token?url_with_fragment=\"+encodeURIComponent(document.location.href);" +
                                         "}" +
                                         "</script> " +
                                         "<body onload=\"redirect()\"/>" +
                                         "</html>";

        /// <summary>
        /// Served as the final reply once the /token request has been read, so the browser's part
        /// of the flow ends on a plain page.
        /// </summary>
        private const string CloseHtml = "<html><body>The page may be closed.</body></html>";
        /// <summary>
        /// 2 MiB, or 2,097,152 bytes. It sizes the read buffer and sets the offset of each chunk
        /// after the first.
        /// </summary>
        private const int FileUploadChunkSize = 2 * 1024 * 1024;

        private static readonly Uri RedirectUri = new Uri($"{LoopbackHost}authorize");
        private static readonly Uri JsRedirectUri = new Uri($"{LoopbackHost}token");
        private readonly IAppSettingsProvider _appSettingsProvider;
        /// <summary>
        /// Null until AuthAsync succeeds. IsAuthenticated tests it, and CreateFolderAsync and the
        /// chunk upload dereference it.
        /// </summary>
        private DropboxClient _dropboxClient;
        /// <summary>
        /// Kept so that a later GetAccessTokenAsync can stop a listener still waiting from an
        /// earlier call.
        /// </summary>
        private HttpListener _lastHttpListener;

        /// <summary>
        /// Initializes a new instance of the <see cref="DropboxStorageClient" /> class.
        /// </summary>
        /// <param name="appSettingsProvider">The application settings provider.</param>
        public DropboxStorageClient(IAppSettingsProvider appSettingsProvider) {
            _appSettingsProvider = appSettingsProvider;
        }

        /// <inheritdoc />
        public bool IsAuthenticated => _dropboxClient != null;

        /// <inheritdoc />
        public async Task AuthAsync(CancellationToken cancellationToken = default) {
            // A saved token is used as is, with no browser round trip; it is not checked against
            // the service here.
            if (!string.IsNullOrEmpty(_appSettingsProvider.AppSettings.Cloud.DropboxToken)) {
                _dropboxClient = new DropboxClient(_appSettingsProvider.AppSettings.Cloud.DropboxToken);
            } else {
                // A null or blank result leaves the client null and saves nothing, so
                // IsAuthenticated stays false.
                var token = await GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(token?.AccessToken)) {
                    _dropboxClient = new DropboxClient(token.AccessToken);
                    // Persisting the token lets the next AuthAsync and CheckIsCredentialSavedAsync
                    // find it.
                    _appSettingsProvider.AppSettings.Cloud.DropboxToken = token.AccessToken;
                    _appSettingsProvider.Save();
                }
            }
        }

        private async Task<OAuth2Response> GetAccessTokenAsync(CancellationToken cancellationToken) {
            // Stopping the earlier listener makes its pending GetContextAsync fail, and that call
            // turns the failure into OperationCanceledException. The 100 ms pause comes before the
            // same prefix is bound again.
            if (_lastHttpListener?.IsListening == true) {
                _lastHttpListener.Stop();
                await Task.Delay(100).ConfigureAwait(false);
            }

            using (var http = new HttpListener()) {
                try {
                    _lastHttpListener = http;
                    // A random 32-hex-digit value sent with the authorize request and compared
                    // with the state returned in the fragment.
                    var state = Guid.NewGuid().ToString("N");
                    // OAuthResponseType.Token asks for the access token directly in the redirect
                    // fragment instead of a code to exchange.
                    var authorizeUri =
                        DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token,
                                                            ApiKey,
                                                            RedirectUri, state);
                    http.Prefixes.Add(LoopbackHost);
                    http.Start();
                    // Cancelling stops the listener, which ends the wait for the browser.
                    using var cancellation = cancellationToken.Register(http.Stop);

                    // Opens the authorize URI with the system's default handler for the address.
                    Process.Start(authorizeUri.ToString());

                    // Order matters: the redirect page must be served before the script can issue
                    // the /token request read next.
                    await HandleOAuth2Redirect(http).ConfigureAwait(false);

                    var redirectResult = await HandleJSRedirect(http).ConfigureAwait(false);
                    // A response carrying a different state, or no response, yields null, so no
                    // token is used.
                    return redirectResult?.State != state ? null : redirectResult;
                } catch (HttpListenerException) {
                    // This is reached when a later authentication or a cancellation stops this
                    // listener.
                    throw new OperationCanceledException("Authentication cancelled by new authentication");
                } catch (Exception) {
                    // ignored
                }

                // Reached after any other exception was swallowed. A requested cancellation
                // surfaces as OperationCanceledException; otherwise the caller gets null.
                cancellationToken.ThrowIfCancellationRequested();
                return null;
            }
        }

        /// <inheritdoc />
        public Task<bool> CheckIsCredentialSavedAsync(CancellationToken cancellationToken = default)
            => Task.FromResult(!string.IsNullOrEmpty(_appSettingsProvider.AppSettings.Cloud.DropboxToken));

        /// <inheritdoc />
        public Task SignOutAsync(CancellationToken cancellationToken = default) {
            // The token is cleared and saved, and the client disposed, only when a saved token
            // exists.
            if (!_appSettingsProvider.AppSettings.Cloud.DropboxToken.IsNullOrWhiteSpace()) {
                _appSettingsProvider.AppSettings.Cloud.DropboxToken = null;
                _appSettingsProvider.Save();
                _dropboxClient?.Dispose();
                _dropboxClient = null;
            }

            return Task.FromResult((object)null);
        }

        /// <inheritdoc />
        public async Task UploadFileAsync(
            string uploadFilePath,
            string folderParent = null,
            CancellationToken cancellationToken = default) {
            // Example: C:\data\a.txt becomes /a.txt. folderParent is prefixed as given, so /docs
            // yields /docs/a.txt, while docs/ would yield docs//a.txt.
            var destinationFileName = $"/{Path.GetFileName(uploadFilePath)}";
            if (!string.IsNullOrEmpty(folderParent)) {
                destinationFileName = destinationFileName.Insert(0, folderParent);
            }

            using (var fileStream = new FileStream(uploadFilePath, FileMode.Open, FileAccess.Read)) {
                await FileChunkUploadAsync(fileStream,
                                           destinationFileName)
                    .ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task<string> CreateFolderAsync(
            string folderPath,
            string folderParent = null,
            CancellationToken cancellationToken = default) {
            // Only the last segment of the local path is used, so C:\work\reports gives /reports,
            // prefixed by folderParent as in UploadFileAsync.
            var folderName = new DirectoryInfo(folderPath).Name;
            var destinationFolderName = $"/{folderName}";
            if (!string.IsNullOrEmpty(folderParent)) {
                destinationFolderName = destinationFolderName.Insert(0, folderParent);
            }

            var folder = await _dropboxClient.Files.CreateFolderV2Async(destinationFolderName)
                                             .ConfigureAwait(false);
            // The display path the service reports for the new folder, usable as folderParent for
            // later uploads.
            return folder.Metadata.PathDisplay;
        }

        /// <summary>
        /// Waits for the browser to reach /authorize after the login page, then answers with
        /// IndexHtml.
        /// </summary>
        private async Task HandleOAuth2Redirect(HttpListener http) {
            var context = await http.GetContextAsync().ConfigureAwait(false);

            // Requests to any other path are closed without content until the browser hits the
            // redirect path.
            while (context.Request.Url.AbsolutePath != RedirectUri.AbsolutePath) {
                context.Response.Close();
                context = await http.GetContextAsync().ConfigureAwait(false);
            }

            context.Response.ContentType = "text/html";
            using (var file = new MemoryStream(Encoding.UTF8.GetBytes(IndexHtml))) {
                await file.CopyToAsync(context.Response.OutputStream).ConfigureAwait(false);
            }

            // Closing the output stream completes the response so the browser runs the script.
            context.Response.OutputStream.Close();
        }

        /// <summary>
        /// Skips requests until /token arrives, parses the fragment into an OAuth2Response, and
        /// replies with CloseHtml.
        /// </summary>
        private async Task<OAuth2Response> HandleJSRedirect(HttpListener http) {
            OAuth2Response result = null;
            Exception parseTokenException = null;

            var context = await http.GetContextAsync().ConfigureAwait(false);
            while (context.Request.Url.AbsolutePath != JsRedirectUri.AbsolutePath) {
                context.Response.Close();
                context = await http.GetContextAsync().ConfigureAwait(false);
            }

            try {
                // A missing parameter or a malformed URL throws here, as does a fragment the
                // parser rejects.
                var urlWithFragment = new Uri(context.Request.QueryString["url_with_fragment"]);
                result = DropboxOAuth2Helper.ParseTokenFragment(urlWithFragment);
            } catch (Exception ex) {
                // Held back so the browser still receives the closing page; it is rethrown after
                // the response is sent.
                parseTokenException = ex;
            }

            context.Response.ContentType = "text/html";
            using (var file = new MemoryStream(Encoding.UTF8.GetBytes(CloseHtml))) {
                await file.CopyToAsync(context.Response.OutputStream).ConfigureAwait(false);
            }

            context.Response.OutputStream.Close();
            context.Response.Close();

            if (parseTokenException != null) {
                throw parseTokenException;
            }

            return result;
        }

        private async Task FileChunkUploadAsync(FileStream fileStream, string filePath) {
            // Chunk count rounds up. A 5 MiB file gives 3 chunks (2, 2 and 1 MiB). A zero-length
            // file still gives 1 chunk, so the empty file is created.
            var numChunks = Math.Max(1, (int)Math.Ceiling(fileStream.Length / (double)FileUploadChunkSize));
            // One buffer is reused for every chunk; each MemoryStream wraps only the bytes read
            // into it this round.
            var buffer = new byte[FileUploadChunkSize];
            string sessionId = null;

            for (var idx = 0; idx < numChunks; idx++) {
                // The last chunk usually fills only part of the buffer, so byteRead, not the chunk
                // size, bounds the stream.
                var byteRead = fileStream.Read(buffer, 0, FileUploadChunkSize);

                using (var memStream = new MemoryStream(buffer, 0, byteRead)) {
                    switch (idx) {
                        case 0:
                            // The first chunk opens the session. The returned id ties the later
                            // appends and the finish to the same upload.
                            var result = await _dropboxClient.Files.UploadSessionStartAsync(false, null, memStream)
                                                             .ConfigureAwait(false);
                            sessionId = result.SessionId;

                            // With a single chunk the data is already sent, so the session is
                            // finished with an empty body and a cursor at byteRead. A 1,000-byte
                            // file finishes at offset 1000, and an empty file at 0.
                            if (numChunks == 1) {
                                using (var emptyStream = new MemoryStream()) {
                                    await _dropboxClient.Files
                                                        .UploadSessionFinishAsync(new UploadSessionCursor(sessionId, (ulong)byteRead),
                                                                                  new CommitInfo(filePath),
                                                                                  emptyStream)
                                                        .ConfigureAwait(false);
                                }
                            }

                            break;
                        default:
                            // The offset is the number of bytes sent so far, counting full chunks.
                            // For idx 2 that is 4,194,304.
                            var cursor = new UploadSessionCursor(sessionId, (ulong)FileUploadChunkSize * (ulong)idx);

                            // For a 5 MiB file: idx 0 starts the session, idx 1 appends at 2 MiB,
                            // and idx 2 finishes at 4 MiB with the last 1 MiB, committing to
                            // filePath.
                            if (idx == numChunks - 1) {
                                await _dropboxClient.Files
                                                    .UploadSessionFinishAsync(cursor,
                                                                              new CommitInfo(filePath),
                                                                              memStream)
                                                    .ConfigureAwait(false);
                                break;
                            }

                            // Passing false as close keeps the session open for the chunks that
                            // follow.
                            await _dropboxClient.Files.UploadSessionAppendV2Async(cursor,
                                                                                  false,
                                                                                  memStream)
                                                .ConfigureAwait(false);

                            break;
                    }
                }
            }
        }

        /// <inheritdoc />
        public void Dispose() {
            // Releases the Dropbox client if AuthAsync created one; a listener still waiting is
            // not touched.
            _dropboxClient?.Dispose();
        }
    }
}
