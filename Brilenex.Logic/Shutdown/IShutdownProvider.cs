/*
 * Declares a shutdown-readiness flag and a shutdown call that takes an exit code, zero by default.
 */
namespace Brilenex.Logic.Shutdown
{
    public interface IShutdownProvider
    {
        bool IsShutdownPrepared { get; }

        void Shutdown(int exitCode = 0);
    }
}
