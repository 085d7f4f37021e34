/*
 * Numbers the installation kinds Wix, WixSilent and Sfx, starting from one.
 */
namespace Brilenex.Common.Enums
{
    public enum InstallationRegistryKeys
    {
        Wix = 1,
        WixSilent = 2,
        Sfx = 3
    }
}
