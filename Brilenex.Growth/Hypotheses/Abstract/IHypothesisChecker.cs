namespace Brilenex.Growth.Hypotheses.Abstract
{
    /// <summary>
    /// A check that decides whether a hypothesis applies to the current user.
    /// </summary>
    public interface IHypothesisChecker
    {
        /// <summary>
        /// Checks if hypothesis would be applied.
        /// </summary>
        /// <returns><see cref="HypothesisCheckResult"/>.</returns>
        HypothesisCheckResult Check();
    }
}
