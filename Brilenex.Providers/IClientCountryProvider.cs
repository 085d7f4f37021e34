/*
 * Contract for looking up the client's country code as a TryResult.
 */
using System.Threading.Tasks;
using Brilenex.Framework;

namespace Brilenex.Providers
{
    public interface IClientCountryProvider
    {
        Task<TryResult<string>> GetCountryCodeAsync();
    }
}
