/*
 * Runs a same-groups segment checker over the full 0..99 range for the given id, adding no
 * conditions of its own.
 */
namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoSameGroupsHypothesisChecker : IHypothesisChecker
    {
        private readonly IHypothesisChecker _hypothesisChecker;

        public interface IFactory
        {
            TwoSameGroupsHypothesisChecker Create(string id);
        }

        public TwoSameGroupsHypothesisChecker(
            string id,
            SegmentTwoSameGroupsHypothesisChecker.IFactory segmentTwoSameGroupsHypothesisCheckerFactory)
        {
            // 0..99 covers both fixed halves, so the whole range is eligible.
            _hypothesisChecker = segmentTwoSameGroupsHypothesisCheckerFactory.Create(id, 0, 99);
        }

        public HypothesisCheckResult Check()
        {
            return _hypothesisChecker.Check();
        }
    }
}
