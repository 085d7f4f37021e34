/*
 * Contract for checking a test key against known hypothesis tokens.
 */
namespace Brilenex.Growth.Checkers
{
    public interface IGrowthTokensChecker
    {
        bool Contains(string testKey);
    }
}
