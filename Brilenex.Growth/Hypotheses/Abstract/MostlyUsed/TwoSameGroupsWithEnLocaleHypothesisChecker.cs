/*
 * Wraps a two-same-groups checker built for the same ID and lets it decide only when the language
 * provider reports "en". Any other language makes the hypothesis inactive without consulting the
 * inner checker.
 */
using Brilenex.Analytics.Providers;
using Brilenex.Growth.Hypotheses.Abstract.Cached;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class TwoSameGroupsWithEnLocaleHypothesisChecker : IHypothesisChecker
    {
        public interface IFactory
        {
            TwoSameGroupsWithEnLocaleHypothesisChecker Create(string id);
        }

        private readonly ILanguageProvider _languageProvider;
        private readonly IHypothesisChecker _hypothesisChecker;

        public TwoSameGroupsWithEnLocaleHypothesisChecker(string id, ILanguageProvider languageProvider, TwoSameGroupsHypothesisChecker.IFactory twoSameGroupsHypothesisCheckerFactory)
        {
            _languageProvider = languageProvider;
            // The inner checker is created once here, so each wrapper keeps its own instance for
            // its ID.
            _hypothesisChecker = twoSameGroupsHypothesisCheckerFactory.Create(id);
        }

        public HypothesisCheckResult Check()
        {
            // The string comparison is ordinal and case-sensitive, so "EN" or "en-GB" counts as a
            // different language.
            if (_languageProvider.GetLanguage() != "en")
            {
                return HypothesisCheckResult.Inactive();
            }

            return _hypothesisChecker.Check();
        }
    }
}
