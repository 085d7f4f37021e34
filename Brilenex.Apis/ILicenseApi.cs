/*
 * Checks activation status either for a user alone or for a user together with a license key,
 * returning an ActiveStatusResponse.
 */
using Brilenex.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface ILicenseApi
    {
        Task<ActiveStatusResponse> GetUserIsActiveAsync(string userId, CancellationToken cancellationToken = default);
        Task<ActiveStatusResponse> GetLicenseIsActiveAsync(string userId, string licenseKey, CancellationToken cancellationToken = default);
    }
}
