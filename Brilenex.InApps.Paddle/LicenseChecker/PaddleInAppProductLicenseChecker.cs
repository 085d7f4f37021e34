/*
 * Answers license checks by calling the license API and turning its active-status reply into a
 * LicenseStatus. Both public checks send their API call through ExecuteAsync, which awaits it,
 * maps the reply and catches every exception, so callers get a failed TryResult instead of a
 * thrown error. The mapping always copies the active flag but builds license details only when the
 * reply has Info.
 */
using System;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.Logic.InApps.Checkers;
using Brilenex.Logic.InApps.Models;
using LicenseInfo = Brilenex.Logic.InApps.Models.LicenseInfo;
using SubscriptionInfo = Brilenex.Logic.InApps.Models.SubscriptionInfo;

namespace Brilenex.InApps.Paddle.LicenseChecker
{
    public class PaddleInAppProductLicenseChecker : IInAppProductLicenseChecker
    {
        private readonly ILicenseApi _licenseApi;

        public PaddleInAppProductLicenseChecker(ILicenseApi licenseApi)
        {
            _licenseApi = licenseApi;
        }

        public Task<TryResult<LicenseStatus>> CheckSubscriptionAvailableAsync(string userGuid) =>
            ExecuteAsync(() => _licenseApi.GetUserIsActiveAsync(userGuid, default));

        public Task<TryResult<LicenseStatus>> CheckSubscriptionLicenseKeyAsync(string licenseKey, string userGuid) =>
            ExecuteAsync(() => _licenseApi.GetLicenseIsActiveAsync(userGuid, licenseKey, default));

        /// <summary>
        /// The delegate is invoked inside the try, so exceptions thrown while starting the call are
        /// caught, not only those thrown while awaiting it; an error in the mapping step is caught
        /// too.
        /// </summary>
        private static async Task<TryResult<LicenseStatus>> ExecuteAsync(
            Func<Task<ActiveStatusResponse>> taskFunc)
        {
            try
            {
                var result = await taskFunc().ConfigureAwait(false);
                return ActiveStatusResponseToLicenseStatus(result);
            }
            catch (Exception e)
            {
                return e.ToFailedTryResult();
            }
        }
        
        /// <summary>
        /// A null Info yields a LicenseStatus with null details. Missing subscription URLs become
        /// empty strings rather than null.
        /// </summary>
        private static LicenseStatus ActiveStatusResponseToLicenseStatus(ActiveStatusResponse response)
        {
            LicenseInfo licenseInfo = null;
            if (response.Info != null)
            {
                var subscriptionInfo = new SubscriptionInfo(
                    response.Info.SubscriptionInfo?.UpdateUrl ?? string.Empty,
                    response.Info.SubscriptionInfo?.MarketingCancelUrl ?? string.Empty);
                licenseInfo = new LicenseInfo(
                    response.Info.PaymentDate, 
                    response.Info.LicenseUntilDate, 
                    response.Info.ProductCode,
                    subscriptionInfo);
            }
            
            return new LicenseStatus(response.IsActive, licenseInfo);
        }
    }
}
