/*
 * Update policy choices; AutoUpdate is value 0, the default for unset fields.
 */
namespace Brilenex.Settings.Enums
{
    public enum UpdateModeEnum
    {
        AutoUpdate,
        OnlyCritical,
        DontUpdate
    }
}
