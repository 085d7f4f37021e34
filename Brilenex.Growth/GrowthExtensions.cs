/*
 * Classifies the outcome of a hypothesis check. A faulted result belongs to neither group. An
 * active result counts as the test group when enabled and as the A group when not.
 */
using Brilenex.Framework;
using Brilenex.Growth.Hypotheses.Abstract;

namespace Brilenex.Growth
{
    public static class GrowthExtensions
    {
        public static bool IsTestGroup(this TryResult<HypothesisCheckResult> checkResult)
        {
            return !checkResult.IsFaulted && checkResult.Value.IsActive && checkResult.Value.IsEnabled;
        }

        public static bool IsAGroup(this TryResult<HypothesisCheckResult> checkResult)
        {
            return !checkResult.IsFaulted && checkResult.Value.IsActive && !checkResult.Value.IsEnabled;
        }
    }
}
