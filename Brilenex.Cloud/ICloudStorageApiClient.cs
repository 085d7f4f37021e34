/*
 * Contract for a disposable cloud storage client covering authentication, saved-credential checks,
 * sign-out, file upload and folder creation, each asynchronous and accepting a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Cloud {
    public interface ICloudStorageApiClient : IDisposable {
        /// <summary>
        /// Reports the current authentication state, which is separate from whether credentials are
        /// saved; CheckIsCredentialSavedAsync answers that.
        /// </summary>
        bool IsAuthenticated { get; }

        Task AuthAsync (CancellationToken cancellationToken = default (CancellationToken));

        Task<bool> CheckIsCredentialSavedAsync (CancellationToken cancellationToken = default (CancellationToken));

        Task SignOutAsync (CancellationToken cancellationToken = default (CancellationToken));

        Task UploadFileAsync (string uploadFilePath, string folderParent = null,
            CancellationToken cancellationToken = default (CancellationToken));

        Task<string> CreateFolderAsync(string folderPath, string folderParent = null,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
