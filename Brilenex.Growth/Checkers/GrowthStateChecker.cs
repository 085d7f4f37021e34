/*
 * Fetches an experiment's state and parameters from the experiment API and wraps the outcome in a
 * TryResult. On failure, any thrown exception is captured in the result and does not reach the
 * caller.
 */
using System;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Apis.Responses;
using Brilenex.Framework;

namespace Brilenex.Growth.Checkers
{
    public class GrowthStateChecker : IGrowthStateChecker
    {
        private readonly IExperimentApi _experimentApi;

        public GrowthStateChecker(IExperimentApi experimentApi)
        {
            _experimentApi = experimentApi;
        }

        public async Task<TryResult<ExperimentResponse>> GetStateAndParametersAsync(string id)
        {
            try
            {
                // ConfigureAwait(false) lets the continuation run off the caller's context.
                var result = await _experimentApi.GetAsync(id).ConfigureAwait(false);

                return new(result);
            }
            catch (Exception ex)
            {
                return new(ex);
            }
        }
    }
}
