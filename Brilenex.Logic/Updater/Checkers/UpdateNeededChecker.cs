/*
 * Decides from version comparisons whether an update is critical and whether the user's update
 * mode calls for one. A missing current version is a caller error and throws, while missing update
 * info simply means no update.
 */
using System;
using Brilenex.Framework.Versions;
using Brilenex.Logic.Updater.Models;
using Brilenex.Settings.Enums;

namespace Brilenex.Logic.Updater.Checkers
{
    public class UpdateNeededChecker : IUpdateNeededChecker
    {
        public bool CheckIsCritical(VersionInfo current, UpdateInfo updateInfo)
        {
            if (current == null)
            {
                throw new ArgumentNullException(nameof(current));
            }

            if (updateInfo == null)
            {
                return false;
            }

            // Critical only when a critical release is newer than the running one; critical flags
            // on older releases do not count.
            return updateInfo.LastCriticalVersion > current;
        }

        public bool CheckIsUpdateNeeded(VersionInfo current, UpdateInfo updateInfo, UpdateModeEnum updateMode)
        {
            if (current == null)
            {
                throw new ArgumentNullException(nameof(current));
            }

            if (updateInfo == null)
            {
                return false;
            }

            // AutoUpdate takes any newer version, OnlyCritical only critical ones, DontUpdate none;
            // an unknown value throws.
            switch (updateMode)
            {
                case UpdateModeEnum.AutoUpdate:
                    // Example: running 1.2 with latest 1.3 and no newer critical release gives
                    // true here, but false under OnlyCritical.
                    return updateInfo.LastCriticalVersion > current || updateInfo.LatestVersion > current;
                case UpdateModeEnum.OnlyCritical:
                    return updateInfo.LastCriticalVersion > current;
                case UpdateModeEnum.DontUpdate:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(updateMode), updateMode, null);
            }
        }
    }
}
