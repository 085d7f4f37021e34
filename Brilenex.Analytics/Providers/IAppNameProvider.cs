/*
 * Supplies the application's name as a string for analytics use.
 */
namespace Brilenex.Analytics.Providers
{
    public interface IAppNameProvider
    {
        string GetAppName();
    }
}
