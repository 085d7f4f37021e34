/*
 * Contract for turning a product id and optional coupon into a checkout URL.
 */
namespace Brilenex.InApps.Paddle.Checkout
{
    public interface IPaddleCheckoutUrlBuilder
    {
        string Build(string featureProductId, string coupon = null);
    }
}
