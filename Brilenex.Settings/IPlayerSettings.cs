/*
 * Contract for player options: a volume level and two flags.
 */
using Brilenex.Common;

namespace Brilenex.Settings
{
    public interface IPlayerSettings
    {
        double Volume { get; set; }

        bool IsPlayNext { get; set; }

        bool IsExternalPlayer { get; set; }
    }
}
