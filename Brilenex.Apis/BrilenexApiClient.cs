/*
 * Builds one configured REST client and hands the same instance to every service-area API, so all
 * ten share one HttpClient, base address, timeout and User-Agent header. The provider-based
 * constructor reads the app version and chains into the full constructor with the default base
 * address and timeout. Callers can pass their own HttpClient and values to the full constructor
 * instead.
 */
using System;
using System.Net.Http;
using Brilenex.Framework.Providers;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class BrilenexApiClient : IBrilenexApiClient
    {
        public BrilenexApiClient(IAppVersionProvider appVersionProvider) : this(new HttpClient(),
                                                                                                                       appVersionProvider.GetAppVersion(),
                                                                                                                       ConfigurationTokens.DefaultBaseUrl,
                                                                                                                       ConfigurationTokens.DefaultTimeoutSeconds)
        {
        }

        public BrilenexApiClient(HttpClient httpClient, string appVersion, string baseUrl, int timeoutSeconds)
        {
            // The timeout is written onto the given HttpClient itself. HttpClient only allows that
            // before it has sent any request, so a client already in use cannot be passed here.
            httpClient.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
            var client = new TinyRestClient(httpClient, baseUrl);
            // Example header value: with app version 2.1 it becomes the app name, a space, then
            // 2.1.
            client.Settings.DefaultHeaders.Add("User-Agent", $"{ConfigurationTokens.ApiAppName} {appVersion}");
            // Every API below gets this same client, so changing its default headers later affects
            // all of them.
            CountryCodeApi = new CountryCodeApi(client);
            ExperimentApi = new ExperimentApi(client);
            UpdateApi = new UpdateApi(client);
            DateTimeApi = new DateTimeApi(client);
            DecipherApi = new DecipherApi(client);
            OfferApi = new OfferApi(client);
            MoneyApi = new MoneyApi(client);
            LicenseApi = new LicenseApi(client);
            JsExecuteApi = new JsExecuteApi(client);
            VideoCheckApi = new VideoCheckApi(client);
        }

        public ICountryCodeApi CountryCodeApi { get; }

        public IExperimentApi ExperimentApi { get; }

        public IUpdateApi UpdateApi { get; }

        public IDateTimeApi DateTimeApi { get; }

        public IDecipherApi DecipherApi { get; }

        public IOfferApi OfferApi { get; }

        public IMoneyApi MoneyApi { get; }

        public ILicenseApi LicenseApi { get; }

        public IJsExecuteApi JsExecuteApi { get; }

        public IVideoCheckApi VideoCheckApi { get; }
    }
}
