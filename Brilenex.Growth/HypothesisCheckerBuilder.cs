/*
 * Maps known growth ids to checker instances through injected factories, and returns null for any
 * other id. The price id requires a first run outside "de", the discount id requires a first run
 * in "de", and the raffle id requires an unlicensed user. Each of these wraps a two-custom-groups
 * check, so group splits come from the server's JSON parameters.
 */
using Brilenex.Growth.Hypotheses.Abstract;
using Brilenex.Growth.Hypotheses.Abstract.MostlyUsed;

namespace Brilenex.Growth
{
    public class HypothesisCheckerBuilder : IHypothesisCheckerBuilder
    {
        private readonly TwoCustomGroupsWhenIsFirstHypothesisChecker.IFactory _twoCustomGroupsWhenIsFirstHypothesisCheckerFactory;
        private readonly TwoCustomGroupsHypothesisChecker.IFactory _twoCustomGroupsHypothesisCheckerFactory;
        private readonly TwoCustomGroupsWhenNoLicenseHypothesisChecker.IFactory _twoCustomGroupsWhenNoLicenseHypothesisCheckerFactory;
        private readonly TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker.IFactory _twoCustomGroupsIsFirstWithDeLocationHypothesisCheckerFactory;
        private readonly TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker.IFactory _twoCustomGroupsIsFirstWithoutDeLocationHypothesisCheckerFactory;

        public HypothesisCheckerBuilder(
            TwoCustomGroupsWhenIsFirstHypothesisChecker.IFactory twoCustomGroupsWhenIsFirstHypothesisCheckerFactory,
            TwoCustomGroupsHypothesisChecker.IFactory twoCustomGroupsHypothesisCheckerFactory,
            TwoCustomGroupsWhenNoLicenseHypothesisChecker.IFactory twoCustomGroupsWhenNoLicenseHypothesisCheckerFactory,
            TwoCustomGroupsIsFirstWithDeLocationHypothesisChecker.IFactory twoCustomGroupsIsFirstWithDeLocationHypothesisCheckerFactory,
            TwoCustomGroupsIsFirstWithoutDeLocationHypothesisChecker.IFactory twoCustomGroupsIsFirstWithoutDeLocationHypothesisCheckerFactory)
        {
            _twoCustomGroupsWhenIsFirstHypothesisCheckerFactory = twoCustomGroupsWhenIsFirstHypothesisCheckerFactory;
            _twoCustomGroupsHypothesisCheckerFactory = twoCustomGroupsHypothesisCheckerFactory;
            _twoCustomGroupsWhenNoLicenseHypothesisCheckerFactory = twoCustomGroupsWhenNoLicenseHypothesisCheckerFactory;
            _twoCustomGroupsIsFirstWithDeLocationHypothesisCheckerFactory = twoCustomGroupsIsFirstWithDeLocationHypothesisCheckerFactory;
            _twoCustomGroupsIsFirstWithoutDeLocationHypothesisCheckerFactory = twoCustomGroupsIsFirstWithoutDeLocationHypothesisCheckerFactory;
        }

        /// <summary>
        /// Each call creates a new checker; GrowthProvider keeps the instance it receives, so later
        /// checks for that id reuse it.
        /// </summary>
        public IHypothesisChecker GetHypothesisChecker(string growthId)
        {
            return growthId switch
            {
                ConfigurationTokens.PriceHypothesisId => _twoCustomGroupsIsFirstWithoutDeLocationHypothesisCheckerFactory.Create(growthId),
                ConfigurationTokens.DiscountHypothesisId => _twoCustomGroupsIsFirstWithDeLocationHypothesisCheckerFactory.Create(growthId),
                ConfigurationTokens.RaffleHypothesisId => _twoCustomGroupsWhenNoLicenseHypothesisCheckerFactory.Create(growthId),
                _ => null
            };
        }
    }
}
