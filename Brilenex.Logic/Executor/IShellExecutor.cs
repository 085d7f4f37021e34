/*
 * Declares launching a URI or a program with arguments, and optionally waiting for the program
 * under a cancellation token.
 */
using System.Threading;

namespace Brilenex.Logic.Executor
{
    public interface IShellExecutor
    {
        void Execute(string uri);

        void Execute(string filename, string arguments);

        void ExecuteAndWait(string filename, string arguments, CancellationToken cancellationToken = default);
    }
}
