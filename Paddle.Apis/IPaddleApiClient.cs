/*
 * Gives one entry point to the price API client and the product API client.
 */
namespace Paddle.Apis
{
    public interface IPaddleApiClient
    {
        IPriceApi PriceApi { get; }

        IProductApi ProductApi { get; }
    }
}
