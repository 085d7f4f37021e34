/*
 * Resolves the client's two-letter country code from the country-code API, falling back to the IP
 * lookup API when that fails. A successful result is kept in instance fields and reused for 30
 * seconds, timed by the injected clock. Failures are never stored, so the call after a failure
 * queries the APIs again. Errors from either API come back as faulted results, not exceptions.
 */
using System;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using JetBrains.Annotations;

namespace Brilenex.Providers
{
    [UsedImplicitly]
    public class ClientCountryProvider : IClientCountryProvider
    {
        private readonly ICountryCodeApi _countryCodeApi;
        private readonly IMyIpApi _myIpApi;
        private readonly IClock _clock;

        private static readonly TimeSpan CacheDelay = TimeSpan.FromSeconds(30);
        private DateTime _lastCheckTime = DateTime.MinValue;
        /// <summary>
        /// Starts faulted so the first call always skips the cache and queries the APIs.
        /// </summary>
        private TryResult<string> _lastTryResult = new ArgumentNullException().ToFailedTryResult();

        public ClientCountryProvider(ICountryCodeApi countryCodeApi, IMyIpApi myIpApi, IClock clock)
        {
            _countryCodeApi = countryCodeApi;
            _myIpApi = myIpApi;
            _clock = clock;
        }

        public async Task<TryResult<string>> GetCountryCodeAsync()
        {
            // A cache hit needs a successful stored result and under 30 seconds elapsed. If the
            // result was stored at t, a call at t+29s returns it, while at t+30s the comparison is
            // false and the APIs are queried again.
            if (!_lastTryResult.IsFaulted && CacheDelay > _clock.Now - _lastCheckTime)
            {
                return _lastTryResult;
            }

            TryResult<string> result = await GetCountryCodeMainAsync().ConfigureAwait(false);
            if (result.IsFaulted)
            {
                result = await GetCountryCodeBackupAsync().ConfigureAwait(false);
            }

            if (!result.IsFaulted)
            {
                _lastTryResult = result;
                _lastCheckTime = _clock.Now;
            }

            return result;
        }

        private async Task<TryResult<string>> GetCountryCodeMainAsync()
        {
            try
            {
                return (await _countryCodeApi.GetAsync().ConfigureAwait(false)).Code;
            }
            catch (Exception ex)
            {
                return ex.ToFailedTryResult();
            }
        }

        private async Task<TryResult<string>> GetCountryCodeBackupAsync()
        {
            try
            {
                var response = await _myIpApi.GetIpAsync().ConfigureAwait(false);
                // Only a code of exactly two characters is accepted; a null code throws, and the
                // catch below turns that into a faulted result.
                if (response.CountryCode.Length == 2)
                {
                    return response.CountryCode;
                }

                return new Exception("Can't parse country code from MyIpApi").ToFailedTryResult();
            }
            catch (Exception ex)
            {
                return ex.ToFailedTryResult();
            }
        }
    }
}
