/*
 * Tells whether a test key is in the configured hypothesis list.
 */
using System.Linq;

namespace Brilenex.Growth.Checkers
{
    public class GrowthTokensChecker : IGrowthTokensChecker
    {
        public bool Contains(string testKey) => ConfigurationTokens.HypothesisList.Contains(testKey);
    }
}
