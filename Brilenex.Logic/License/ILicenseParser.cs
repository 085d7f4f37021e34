/*
 * Declares parsing a license key into a string, wrapped in a TryGetResult.
 */
using Brilenex.Framework;

namespace Brilenex.Logic.License
{
    public interface ILicenseParser
    {
        TryGetResult<string> TryParse(
            string licenseKey
        );
    }
}
