/*
 * Base for hypothesis checkers whose Check returns the value of a Lazy, so the result is produced
 * once and then reused.
 */
using System;

namespace Brilenex.Growth.Hypotheses.Abstract.Cached
{
    public abstract class HypothesisCheckerCached<THypothesisChecker> : IHypothesisChecker where THypothesisChecker : IHypothesisChecker
    {
        private readonly Lazy<HypothesisCheckResult> _checkResult;

        public virtual HypothesisCheckResult Check() => _checkResult.Value;
    }
}
