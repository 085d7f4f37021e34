/*
 * Contract for two cancellable license calls: a status lookup by user identifier and an activation
 * with a license key; both return the same response shape.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenextool.Apis.Responses;

namespace Brilenextool.Apis
{
    public interface IPaddleApi
    {
        /// <summary>
        ///    Check if license valid
        /// </summary>
        Task<ActiveStatusResponse> GetUserIsActiveAsync(string userId, CancellationToken cancellationToken = default(CancellationToken));


        /// <summary>
        ///    Activate license
        /// </summary>
        Task<ActiveStatusResponse> GetLicenseIsActiveAsync(string userId, string licenseKey, CancellationToken cancellationToken = default(CancellationToken));
    }
}
