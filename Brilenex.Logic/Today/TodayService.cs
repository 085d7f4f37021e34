/*
 * Returns today's UTC date with the time cut off, trying two remote time sources in turn before
 * falling back to the local clock. Any exception from the first source moves on to the second. The
 * second reports failure through a faulted result instead of throwing, and only then is the
 * injected clock used.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework;

namespace Brilenex.Logic.Today
{
    public class TodayService : ITodayService
    {
        private readonly IClock _clock;
        private readonly IDateTimeApi _dateTimeApi;
        private readonly IWorldTimeApi _worldTimeApi;

        public TodayService(IClock clock, IDateTimeApi dateTimeApi, IWorldTimeApi worldTimeApi)
        {
            _clock = clock;
            _dateTimeApi = dateTimeApi;
            _worldTimeApi = worldTimeApi;
        }

        public async Task<DateTime> GetAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                var dateTimeResponse = await _dateTimeApi.GetDateTimeUtcAsync(cancellationToken).ConfigureAwait(false);

                return dateTimeResponse.Date.ToUniversalTime().Date;
            }
            catch
            {
                var tryResult = await _worldTimeApi.TryGetUtcTimeAsync(cancellationToken).ConfigureAwait(false);

                return tryResult.IsFaulted ? _clock.UtcNow.Date : tryResult.Value.UtcDateTime.ToUniversalTime().Date;
            }
        }
    }
}
