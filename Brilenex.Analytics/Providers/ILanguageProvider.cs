/*
 * Supplies the current language as a string for analytics use.
 */
namespace Brilenex.Analytics.Providers
{
    public interface ILanguageProvider
    {
        string GetLanguage();
    }
}
