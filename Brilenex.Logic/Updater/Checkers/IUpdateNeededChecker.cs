/*
 * Declares two decisions that compare the current VersionInfo with an UpdateInfo: whether an
 * update is needed under a given UpdateModeEnum, and whether it is critical, which takes no update
 * mode.
 */
using Brilenex.Framework.Versions;
using Brilenex.Logic.Updater.Models;
using Brilenex.Settings.Enums;

namespace Brilenex.Logic.Updater.Checkers
{
    public interface IUpdateNeededChecker
    {
        bool CheckIsUpdateNeeded(
            VersionInfo current,
            UpdateInfo updateInfo,
            UpdateModeEnum updateMode
        );

        bool CheckIsCritical(
            VersionInfo current,
            UpdateInfo updateInfo
        );
    }
}
