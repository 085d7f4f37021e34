/*
 * Declares reading and writing a single cached boolean subscription status.
 */
namespace Brilenex.Logic.InApps.Checkers
{
    public interface IProductsLocalCache
    {
        bool GetSubscriptionStatus();

        void SetSubscriptionStatus(bool status);
    }
}
