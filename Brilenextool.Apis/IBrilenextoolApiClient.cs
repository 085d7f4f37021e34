/*
 * Lets callers depend on the license API through an abstraction.
 */
using Brilenextool.Apis;

namespace Brilenextool.Apis
{
    public interface IBrilenextoolApiClient
    {
        IPaddleApi PaddleApi { get; }
    }
}
