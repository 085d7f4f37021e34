/*
 * Contract for getting the hypothesis checker for a growth ID.
 */
using Brilenex.Growth.Hypotheses.Abstract;

namespace Brilenex.Growth
{
    public interface IHypothesisCheckerBuilder
    {
        IHypothesisChecker GetHypothesisChecker(string growthId);
    }
}
