/*
 * Player options with defaults: Volume 0.5, IsPlayNext true, IsExternalPlayer false.
 */
namespace Brilenex.Settings
{
    internal class PlayerSettings : IPlayerSettings
    {
        public double Volume { get; set; } = 0.5;

        public bool IsPlayNext { get; set; } = true;

        public bool IsExternalPlayer { get; set; }
    }
}
