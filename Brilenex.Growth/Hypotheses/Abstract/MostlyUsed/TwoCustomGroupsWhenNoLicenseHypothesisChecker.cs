/*
 * Runs the two-custom-groups check only while the user is unlicensed. It tracks license status
 * from an initial read plus StatusChanged events. Dispose removes the handler.
 */
using System;
using Brilenex.Analytics.Models;
using Brilenex.Analytics.Providers;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoCustomGroupsWhenNoLicenseHypothesisChecker : IHypothesisChecker, IDisposable
    {
        public interface IFactory
        {
            TwoCustomGroupsWhenNoLicenseHypothesisChecker Create(string id);
        }

        private readonly ILicenseStatusProvider _licenseStatusProvider;
        private readonly IHypothesisChecker _hypothesisChecker;
        /// <summary>
        /// Set from the event handler and read by Check, so a license change affects the next Check
        /// call.
        /// </summary>
        private bool _isLicensed;

        public TwoCustomGroupsWhenNoLicenseHypothesisChecker(
            string id,
            TwoCustomGroupsHypothesisChecker.IFactory twoCustomGroupsHypothesisCheckerFactory,
            ILicenseStatusProvider licenseStatusProvider)
        {
            _licenseStatusProvider = licenseStatusProvider;
            // Subscribing before the initial read means a change arriving between these two lines
            // is not lost.
            _licenseStatusProvider.StatusChanged += LicenseStatusProviderOnStatusChanged;
            _isLicensed = _licenseStatusProvider.GetIsLicensed();
            _hypothesisChecker = twoCustomGroupsHypothesisCheckerFactory.Create(id);
        }

        private void LicenseStatusProviderOnStatusChanged(object sender, LicenseStatusChangedEventArgs e)
        {
            _isLicensed = e.IsLicensed;
        }

        public HypothesisCheckResult Check()
        {
            return !_isLicensed
                ? _hypothesisChecker.Check()
                : HypothesisCheckResult.Inactive();
        }

        /// <summary>
        /// Without this, the provider's event keeps a reference to this checker.
        /// </summary>
        public void Dispose()
        {
            _licenseStatusProvider.StatusChanged -= LicenseStatusProviderOnStatusChanged;
        }
    }
}
