/*
 * Runs a JavaScript snippet and returns its result as a string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IJsExecuteApi
    {
        Task<string> ExecuteJsAsync(string jsScript, CancellationToken cancellationToken = default);
    }
}
