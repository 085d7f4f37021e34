/*
 * Contract for looking up an experiment's state and data by its id.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;

namespace Brilenex.Apis
{
    public interface IExperimentApi
    {
        Task<ExperimentResponse> GetAsync(string id, CancellationToken cancellationToken = default);
    }
}
