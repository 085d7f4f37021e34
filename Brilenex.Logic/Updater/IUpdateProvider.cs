/*
 * Declares preparing an installer asynchronously, a ready flag and a ready event, and running the
 * update.
 */
using System;
using System.Threading.Tasks;

namespace Brilenex.Logic.Updater
{
    public interface IUpdateProvider
    {
        bool IsUpdateReady { get; }

        Task PrepareInstallerAsync();

        void Execute();

        event EventHandler UpdateReady;
    }
}
