/*
 * Declares applying either a saved culture or a given CultureInfo, with no result returned.
 */
using System.Globalization;

namespace Brilenex.Logic.Localization
{
    public interface ILocalizationService
    {
        void TrySetSavedCulture();

        void TrySetCulture(CultureInfo culture);
    }
}
