/*
 * Runs the two-custom-groups check only on the first run when the client country code is known and
 * is not "de", compared ignoring case. Otherwise it returns Inactive. It mirrors the "de" checker.
 */
using Brilenex.Framework;
using Brilenex.Providers;
using Brilenex.Settings.IsFirstRun;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker : IHypothesisChecker
    {
        public interface IFactory
        {
            TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker Create(string id);
        }

        private readonly IClientCountryProvider _clientCountryProvider;
        private readonly IIsFirstRunProvider _isFirstRunProvider;
        private readonly IHypothesisChecker _hypothesisChecker;

        public TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker(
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
            // A faulted lookup still gives Inactive here, so a missing country blocks both
            // variants; for example, "US" on a first run passes through, while "De" gives
            // Inactive.
            return !_isFirstRunProvider.IsFirstRun || countryCodeResult.IsFaulted || countryCodeResult.Value.IsEqualsIgnoreCase("de")
                ? HypothesisCheckResult.Inactive()
                : _hypothesisChecker.Check();
        }
    }
}
