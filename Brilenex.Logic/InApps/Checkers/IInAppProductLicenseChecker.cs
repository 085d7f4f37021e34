/*
 * Declares asynchronous subscription license checks for a user GUID. One check needs only that
 * GUID, the other also takes a license key, and each returns a TryResult of LicenseStatus.
 */
using System.Threading.Tasks;

using Brilenex.Framework;
using Brilenex.Logic.InApps.Models;

namespace Brilenex.Logic.InApps.Checkers
{
    public interface IInAppProductLicenseChecker
    {
        Task<TryResult<LicenseStatus>> CheckSubscriptionAvailableAsync(
            string userGuid
        );

        Task<TryResult<LicenseStatus>> CheckSubscriptionLicenseKeyAsync(
            string licenseKey,
            string userGuid
        );
    }
}
