/*
 * Contract for getting a hypothesis check result by growth ID, wrapped in a TryResult.
 */
using Brilenex.Framework;
using Brilenex.Growth.Hypotheses.Abstract;

namespace Brilenex.Growth
{
    public interface IGrowthProvider
    {
        TryResult<HypothesisCheckResult> GetCheckResult(string growthId);
    }
}
