/*
 * Runs the two-custom-groups check only on the first run when the client country code is "de". The
 * comparison ignores case. In every other case, including a failed country lookup, it returns
 * Inactive.
 */
using Brilenex.Framework;
using Brilenex.Providers;
using Brilenex.Settings.IsFirstRun;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker : IHypothesisChecker
    {
        public interface IFactory
        {
            TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker Create(string id);
        }

        private readonly IClientCountryProvider _clientCountryProvider;
        private readonly IIsFirstRunProvider _isFirstRunProvider;
        private readonly IHypothesisChecker _hypothesisChecker;

        public TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker(
            string id,
            IClientCountryProvider clientCountryProvider,
            IIsFirstRunProvider isFirstRunProvider,
            TwoCustomGroupsHypothesisChecker.IFactory twoCustomGroupsHypothesisCheckerFactory)
        {
            _clientCountryProvider = clientCountryProvider;
            _isFirstRunProvider = isFirstRunProvider;
            _hypothesisChecker = twoCustomGroupsHypothesisCheckerFactory.Create(id);
        }

        public HypothesisCheckResult Check()
        {
            var countryCodeResult = _clientCountryProvider.GetCountryCodeAsync().GetAwaiter().GetResult();
            // The country lookup blocks and happens on every call, even when IsFirstRun is false;
            // for example, "DE" on a first run passes through, while "US" or a faulted lookup
            // gives Inactive.
            return !_isFirstRunProvider.IsFirstRun || countryCodeResult.IsFaulted || !countryCodeResult.Value.IsEqualsIgnoreCase("de")
                ? HypothesisCheckResult.Inactive()
                : _hypothesisChecker.Check();
        }
    }
}
