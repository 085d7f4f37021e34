/*
 * Wraps another license checker and puts the local products cache around it: each successful
 * result is written to the cache, and a failed request falls back to the cached status. The public
 * methods start the inner call and hand its task over, and this class only reacts to the outcome.
 */
using Brilenex.Framework;
using Brilenex.Logic.InApps.Models;
using System.Threading.Tasks;

namespace Brilenex.Logic.InApps.Checkers
{
    public class CachingInAppProductLicenseChecker : IInAppProductLicenseChecker
    {
        private readonly IProductsLocalCache _productsLocalCache;
        private readonly IInAppProductLicenseChecker _innerLicenseChecker;

        public CachingInAppProductLicenseChecker(IInAppProductLicenseChecker innerLicenseChecker, IProductsLocalCache productsLocalCache)
        {
            _innerLicenseChecker = innerLicenseChecker;
            _productsLocalCache = productsLocalCache;
        }

        public Task<TryResult<LicenseStatus>> CheckSubscriptionAvailableAsync(string userGuid)
        {
            return ExecuteAsyncRequestToCache(_innerLicenseChecker.CheckSubscriptionAvailableAsync(userGuid));
        }

        public Task<TryResult<LicenseStatus>> CheckSubscriptionLicenseKeyAsync(string licenseKey, string userGuid)
        {
            return ExecuteAsyncRequestToCache(_innerLicenseChecker.CheckSubscriptionLicenseKeyAsync(licenseKey, userGuid));
        }

        private async Task<TryResult<LicenseStatus>> ExecuteAsyncRequestToCache(Task<TryResult<LicenseStatus>> requestFunc)
        {
            var result = await requestFunc.ConfigureAwait(false);
            // On success the active flag is cached even when it is false, so a later failure falls
            // back to active only if the last success was active.
            if (!result.IsFaulted)
            {
                _productsLocalCache.SetSubscriptionStatus(result.Value.IsActive);
                return result;
            }

            // A cached active status yields a success with IsActive true and no license info;
            // otherwise the original faulted result is returned unchanged.
            return _productsLocalCache.GetSubscriptionStatus() ? new TryResult<LicenseStatus>(new LicenseStatus(true, null)) : result;
        }
    }
}
