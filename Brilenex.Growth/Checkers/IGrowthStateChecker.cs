/*
 * Contract for fetching an experiment's state by ID, wrapped in a TryResult.
 */
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;

namespace Brilenex.Growth.Checkers
{
    public interface IGrowthStateChecker
    {
        Task<TryResult<ExperimentResponse>> GetStateAndParametersAsync(string id);
    }
}
