/*
 * Declares a synchronous and a remote asynchronous way to run an NFunction from its body with one
 * named argument and value, both returning a TryResult of string.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers
{
    public interface IJsAlgorithmProvider
    {
        TryResult<string> ExecuteNFunction(string argumentName, string argumentValue, string funcBody);

        /// <summary>
        /// Only the remote form takes a CancellationToken, defaulting to none.
        /// </summary>
        Task<TryResult<string>> ExecuteNFunctionRemoteAsync(
            string argumentName,
            string argumentValue,
            string funcBody,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
