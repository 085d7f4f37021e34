/*
 * Wraps a two-same-groups checker built for the same ID and lets it decide only on the first run.
 * On any later run, the hypothesis is reported inactive without consulting the inner checker.
 */
using Brilenex.Growth.Hypotheses.Abstract.Cached;
using Brilenex.Settings.IsFirstRun;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoSameGroupsWhenIsFirstHypothesisChecker : IHypothesisChecker
    {
        public interface IFactory
        {
            TwoSameGroupsWhenIsFirstHypothesisChecker Create(string id);
        }

        private readonly IIsFirstRunProvider _isFirstRunProvider;
        private readonly IHypothesisChecker _hypothesisChecker;

        public TwoSameGroupsWhenIsFirstHypothesisChecker(string id, TwoSameGroupsHypothesisChecker.IFactory twoSameGroupsHypothesisCheckerFactory, IIsFirstRunProvider isFirstRunProvider)
        {
            _isFirstRunProvider = isFirstRunProvider;
            // The inner checker is created once here, so each wrapper keeps its own instance for
            // its ID.
            _hypothesisChecker = twoSameGroupsHypothesisCheckerFactory.Create(id);
        }

        public HypothesisCheckResult Check()
        {
            // IsFirstRun is read again on every Check, not stored by this class.
            if (!_isFirstRunProvider.IsFirstRun)
            {
                return HypothesisCheckResult.Inactive();
            }

            return _hypothesisChecker.Check();
        }
    }
}
