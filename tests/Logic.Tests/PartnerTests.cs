using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Logic.Analytics;
using Brilenex.Logic.SearchPartners;
using StandIn;
using TestSupport;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other test
    /// collection while the proxy is in place.
    /// </summary>
    [CollectionDefinition("https_proxy", DisableParallelization = true)]
    public class HttpsProxyCollection
    {
    }

    /// <summary>The partner services have fixed https URLs: they are reached through https_proxy, so these tests run alone.</summary>
    [Collection("https_proxy")]
    public class PartnerTests
    {
        [Fact]
        public async Task InstallPartnerEventsReachTheServiceWithTheClickId()
        {
            var www = Temp.Folder();
            Write(www, "install.partners/CPAActions/BidderOffers/pid", "[{\"Id\":\"7\",\"Score\":0.5,\"GenericId\":\"g1\",\"OfferUrl\":\"https://offer.example/a\"}]");
            // Empty answer files are enough for these events to get a 2xx answer. BidderRejected
            // gets no file, so that request is answered with 404.
            foreach (var path in new[] { "FirstRun/pid", "impression/g1", "click/g1", "InstallCompleted/g1" })
                Write(www, "install.partners/CPAActions/" + path, "");
            using (var server = new StandInServer(www))
            using (new HttpsProxy(server))
            {
                var registry = new MemoryRegistry();
                var provider = new InstallPartnersProvider(registry, new AnalyticsTrackers.LoggingAmplitudeTracker(Path.Combine(www, "a.log")), new InstallPartnersApi());

                provider.SetClickId("click");
                // No pid has been set yet, so nothing may be sent. The expected request list holds
                // a single FirstRun, which shows this call made no request.
                var withoutPid = await provider.SendInstallEventIfRequiredAsync();
                provider.SetPid("pid");
                var sent = await provider.SendInstallEventIfRequiredAsync();
                // The event has already gone out, so the repeat call sends nothing and reports
                // false.
                var again = await provider.SendInstallEventIfRequiredAsync();
                var offer = (await provider.GetOffersAsync("pid", "click")).Value.Single();
                var events = new[]
                {
                    await provider.SendOfferImpressionEventAsync(offer.GenericId, "click"),
                    await provider.SendOfferAcceptedEventAsync(offer.GenericId, "click"),
                    await provider.SendOfferInstallFinishEventAsync(offer.GenericId, "click"),
                    await provider.SendOfferRejectedEventAsync(offer.GenericId, "click", "busy")
                };

                Assert.Equal((false, true, false), (withoutPid.Value, sent.Value, again.Value));
                Assert.Equal(("7", 0.5, "g1"), (offer.Id, offer.Score, offer.GenericId));
                // Only 2xx counts: the rejection has no answer file here, so the server's 404 fails it.
                Assert.Equal(new[] { false, false, false, true }, events.Select(e => e.IsFaulted));
                // The requests are expected in this exact order. The rejection goes under
                // /Installer rather than /CPAActions.
                Assert.Equal(new[] { "FirstRun/pid", "BidderOffers/pid", "impression/g1", "click/g1", "InstallCompleted/g1" }.Select(p => "/CPAActions/" + p)
                    .Concat(new[] { "/Installer/BidderRejected/g1" }), server.Requests.Select(r => r.Path));
                // Every request carries only the click id, and the rejection adds its reason on
                // top. Stripping that reason lets one query string check them all.
                Assert.All(server.Requests, r => Assert.Equal(("install.partners", "clickId=click"), (r.Host, r.Query.Replace("&reason=busy", ""))));
                Assert.EndsWith("&reason=busy", server.Requests.Last().Query);
            }
        }

        [Fact]
        public async Task SearchPluginPromptComesOnceWhenThePluginIsUnused()
        {
            var www = Temp.Folder();
            var clientId = new ClientId().GetClientId();
            var lpn = $"lookup.example/api/{ConfigurationTokens.SearchPartnersApiKey}/lpns/{clientId}";
            Write(www, lpn, "{\"LPN\":\"x\",\"CreatedOn\":\"2024-04-01T00:00:00Z\",\"LastEntry\":\"2024-04-16T10:00:00Z\",\"UninstalledOn\":\"2024-04-06T10:00:00Z\"}");
            using (var server = new StandInServer(www))
            using (new HttpsProxy(server))
            {
                var registry = new MemoryRegistry();
                // The same clock is shared by the provider and the service, so both see one time.
                var clock = new Clock();
                registry.TrySetValue("SPCreated", "2024-04-01 00:00:00Z");
                var provider = new SearchPartnersProvider(new SearchPartnersApi(), new ClientId(), registry, clock);
                var service = new SearchPartnersService(System.TimeSpan.FromHours(1), provider, clock, new Unlicensed());
                var prompts = 0;
                service.UseSearchForActivate += (s, e) => prompts++;

                // A second check right after the first must not prompt again, even though the
                // plugin data is unchanged.
                await service.CheckAsync();
                await service.CheckAsync();
                // The file is rewritten only after both checks. The later
                // IsSearchPluginUsedRecentlyAsync call reads the newer LastEntry.
                Write(www, lpn, "{\"LPN\":\"x\",\"CreatedOn\":\"2024-04-01T00:00:00Z\",\"LastEntry\":\"2024-05-03T10:00:00Z\",\"UninstalledOn\":\"2024-04-06T10:00:00Z\"}");

                Assert.Equal(1, prompts);
                Assert.True((await provider.IsSearchPluginUsedRecentlyAsync()).Value);
                var request = server.Requests.Last();
                // The expected path is the lpn path without its host folder, for example
                // "/api/{key}/lpns/{id}".
                Assert.Equal(("lookup.example", "/" + lpn.Substring(lpn.IndexOf('/') + 1)), (request.Host, request.Path));
                // The stamp is TripleDES cipher text of the time, key, days and client id: only its presence is checked.
                Assert.Matches("^days=14&stamp=.{8,}$", request.Query);
            }
        }

        private static void Write(string root, string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
            // Files and folders are created on demand. Rewriting a file changes the answer for
            // every later request.
            File.WriteAllText(Path.Combine(root, path), text);
        }
    }
}
