/*
 * Runs the two-custom-groups check only when the app is on its first run, and otherwise returns
 * Inactive.
 */
using Brilenex.Settings.IsFirstRun;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoCustomGroupsWhenIsFirstHypothesisChecker : IHypothesisChecker
    {
        public interface IFactory
        {
            TwoCustomGroupsWhenIsFirstHypothesisChecker Create(string id);
        }

        private readonly IIsFirstRunProvider _isFirstRunProvider;
        private readonly IHypothesisChecker _hypothesisChecker;

        public TwoCustomGroupsWhenIsFirstHypothesisChecker(
            string id,
            IIsFirstRunProvider isFirstRunProvider,
            TwoCustomGroupsHypothesisChecker.IFactory twoCustomGroupsHypothesisCheckerFactory)
        {
            _isFirstRunProvider = isFirstRunProvider;
            _hypothesisChecker = twoCustomGroupsHypothesisCheckerFactory.Create(id);
        }

        public HypothesisCheckResult Check()
        {
            // IsFirstRun is read on each call, so the outcome follows its value when Check runs.
            return !_isFirstRunProvider.IsFirstRun
                ? HypothesisCheckResult.Inactive()
                : _hypothesisChecker.Check();
        }
    }
}
