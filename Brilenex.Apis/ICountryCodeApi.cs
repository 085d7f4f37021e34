using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;

namespace Brilenex.Apis
{
    /// <summary>
    /// Country lookup for the requesting client.
    /// </summary>
    public interface ICountryCodeApi
    {
        /// <summary>
        ///     Получает код страны откуда сделан запрос
        /// </summary>
        Task<CountryCodeResponse> GetAsync(CancellationToken cancellationToken = default);
    }
}
