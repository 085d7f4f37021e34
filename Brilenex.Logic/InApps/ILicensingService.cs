/*
 * Extends ILicenseStatusProvider with a subscription check, a license-key check, a LicenseInfo
 * getter and a LicenseInfoChanged event. Unlike IInAppProductLicenseChecker, no user GUID is
 * passed, and results are a TryResult of bool.
 */
using System;
using System.Threading.Tasks;

using Brilenex.Framework;
using Brilenex.Analytics.Providers;
using Brilenex.Logic.InApps.Models;

namespace Brilenex.Logic.InApps
{
    public interface ILicensingService :
        ILicenseStatusProvider
    {
        Task<TryResult<bool>> CheckSubscriptionAvailableAsync();

        Task<TryResult<bool>> CheckSubscriptionLicenseKeyAsync(
            string licenseKey
        );

        event EventHandler<LicenseInfoChangedEventArgs> LicenseInfoChanged;

        LicenseInfo GetLicenseInfo();
    }
}
