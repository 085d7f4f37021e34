/*
 * Gathers ten service APIs behind one interface, so callers reach each service through a single
 * client property instead of creating each one separately.
 */
namespace Brilenex.Apis
{
    public interface IBrilenexApiClient
    {
        ICountryCodeApi CountryCodeApi { get; }
        IExperimentApi ExperimentApi { get; }
        IUpdateApi UpdateApi { get; }
        IDateTimeApi DateTimeApi { get; }
        IDecipherApi DecipherApi { get; }
        IOfferApi OfferApi { get; }
        IMoneyApi MoneyApi { get; }
        ILicenseApi LicenseApi { get; }
        IJsExecuteApi JsExecuteApi { get; }
        IVideoCheckApi VideoCheckApi { get; }
    }
}
