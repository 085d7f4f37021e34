/*
 * Contract for running a checkout for a product, with an optional coupon, and reporting whether it
 * completed.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.InApps.Paddle.Models;

namespace Brilenex.InApps.Paddle.Checkout
{
    public interface IPaddleCheckoutService
    {
        Task<bool> CheckoutAsync(string featureProductId,
            Models.SubscriptionPrice price,
            CancellationToken cancellationToken = new CancellationToken(),
            string coupon = null);
    }
}
