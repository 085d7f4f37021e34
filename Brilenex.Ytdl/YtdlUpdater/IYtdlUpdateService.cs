/*
 * Starts the automatic ytdl update check as an asynchronous operation.
 */
using System.Threading.Tasks;

namespace Brilenex.Ytdl.YtdlUpdater
{
    public interface IYtdlUpdateService
    {
        Task StartAutomaticCheckAsync();
    }
}
