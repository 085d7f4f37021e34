/*
 * Declares update-check state (whether an update is available, whether it is critical, and the
 * UpdateInfo found), an automatic check and a one-off check returning a bool, and two events: one
 * for a found update and one for when a manual check is due.
 */
using System;
using System.Threading.Tasks;

using Brilenex.Logic.Updater.Models;

namespace Brilenex.Logic.Updater.Checkers
{
    public interface IUpdateCheckService
    {
        bool IsCritical { get; }

        bool IsUpdateAvailable { get; }

        UpdateInfo UpdateInfo { get; }

        Task StartAutomaticCheckAsync();

        Task<bool> CheckAsync();

        // нашли апдейт
        event EventHandler<UpdateEventArgs> UpdateFound;

        // прошло время для проверки апдейта
        event EventHandler TimeToManuallyUpdateCheck;
    }
}
