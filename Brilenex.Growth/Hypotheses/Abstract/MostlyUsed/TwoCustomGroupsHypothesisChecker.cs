/*
 * Runs a custom-groups segment checker created once for the same id, adding no conditions of its
 * own. Check delegates straight to it.
 */
namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoCustomGroupsHypothesisChecker : IHypothesisChecker
    {
        private readonly IHypothesisChecker _hypothesisChecker;

        public interface IFactory
        {
            TwoCustomGroupsHypothesisChecker Create(string id);
        }

        public TwoCustomGroupsHypothesisChecker(
            string id,
            SegmentTwoCustomGroupsHypothesisChecker.IFactory segmentTwoCustomGroupsHypothesisCheckerFactory)
        {
            // Created once, so the wrapper and its inner checker share one lifetime and one
            // parsed-data field.
            _hypothesisChecker = segmentTwoCustomGroupsHypothesisCheckerFactory.Create(id);
        }

        public HypothesisCheckResult Check()
        {
            return _hypothesisChecker.Check();
        }
    }
}
