/*
 * Extends ILanguageProvider with a test for whether a culture is contained, setting and getting
 * the active culture, and translating a resource key to a string.
 */
using System.Globalization;

using Brilenex.Analytics.Providers;

namespace Brilenex.Logic.Localization
{
    public interface ITranslationService :
        ILanguageProvider
    {
        bool ContainsCulture(
            CultureInfo culture
        );

        void SetCulture(
            CultureInfo culture
        );

        CultureInfo GetCulture();

        string Translate(string resourceKey);
    }
}
