using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.InApps.Paddle.Checkout;
using Brilenex.Logic.Analytics;
using Brilenex.Logic.Executor;
using Brilenex.Logic.InApps.Checkers;
using Brilenex.OperatingSystem.Registry;
using Xunit;

namespace Licensing.Tests
{
    public class LicensingTests
    {
        [Fact]
        public async Task LicensingService_ServerRefusesStatusAndKey_UserStaysUnpaid()
        {
            using var rig = new Rig();
            // Only user/country is served, so both license calls get a refusal rather than a
            // fault.
            var licensing = rig.Licensing();

            var status = await licensing.CheckSubscriptionAvailableAsync();
            var key = await licensing.CheckSubscriptionLicenseKeyAsync("entered-key");

            // Each result must be neither faulted nor true.
            Assert.False(status.IsFaulted || status.Value);
            Assert.False(key.IsFaulted || key.Value);
            Assert.False(licensing.GetIsLicensed());
            var id = rig.ClientId.GetClientId();
            // Every status query carries this client's device guid.
            Assert.All(rig.Requests("/license/getStatusByDeviceGuid"), r => Assert.Equal("deviceGuid=" + id, r.Query));
            var activation = rig.Requests("/license/activateLicense").Single();
            Assert.Equal("POST", activation.Method);
            // Activation is a form POST with the fields in the order app, deviceGuid, licenseKey.
            Assert.Equal($"app={ConfigurationTokens.ApiAppName}&deviceGuid={id}&licenseKey=entered-key", activation.Body);
            // The refusal is stored as this client's encrypted false.
            Assert.Equal(new StatusEncryptor(rig.ClientId).Encrypt(false), rig.AppSettings.AppSettings.Subscription.LicenseStatus);
        }

        [Fact]
        public async Task LicenceCheck_ServerUnreachable_FallsBackToTheSaltedStatusOfThisClientOnly()
        {
            using var rig = new Rig();
            // Unlicensed, a check that fails is told apart from the server's "not active".
            Assert.True((await rig.Licensing(Rig.Unreachable).CheckSubscriptionAvailableAsync()).IsFaulted);

            // A paid status stored earlier by the code's own cache (the stand-in server never confirms one).
            new UserSettingsCryptoProductsCache(new StatusEncryptor(rig.ClientId), rig.AppSettings).SetSubscriptionStatus(true);
            var offline = rig.Licensing(Rig.Unreachable);
            // A second client id made from an empty registry, so it differs from the rig's.
            var otherClient = new Brilenex.Identification.ClientIdProvider(new MemoryRegistry(), new NoHardware());

            Assert.True((await offline.CheckSubscriptionAvailableAsync()).Value);
            Assert.True(offline.GetIsLicensed());
            // The stored status was encrypted for the rig's client, so for this other id the
            // offline check faults.
            Assert.True((await rig.LicenseChecker(Rig.Unreachable, otherClient).CheckSubscriptionAvailableAsync(otherClient.GetClientId())).IsFaulted);

            // The server's refusal replaces the stored status, so the next offline check is unpaid.
            Assert.False((await rig.Licensing().CheckSubscriptionAvailableAsync()).Value);
            // Offline, a stored unpaid status shows as a fault, just as no status at all does.
            Assert.True((await rig.LicenseChecker(Rig.Unreachable).CheckSubscriptionAvailableAsync(rig.ClientId.GetClientId())).IsFaulted);
        }

        [Fact]
        public async Task Checkout_OpensTheShopPageAndEndsUnpaidWhenCancelled()
        {
            using var rig = new Rig();
            var registry = new RegistryAppSettingsProvider(rig.Registry);
            // These registry values become clickId=c1&pid=p1 in the shop URL.
            registry.TrySetValue("IPClickId", "c1");
            registry.TrySetValue("IPPid", "p1");
            var runner = new RecordingRunner();
            var urls = new PaddleCheckoutUrlBuilder(rig.ClientId, new PropellerAdsClickIdProvider(registry),
                new InstallPartnersProvider(registry, rig.Amplitude, new InstallPartnersApi()));
            // The exception handler and the two currency APIs serve only the unused price conversion; the
            // date service only a confirmed purchase.
            var checkout = new DefaultBrowserPaddleCheckoutService(new ShellExecutor(runner, null), rig.Licensing(),
                rig.ClientTracker, urls, rig.Amplitude, null, null, null, null);

            // The service keeps polling the status until the token fires after 600 ms.
            using var cancel = new CancellationTokenSource(TimeSpan.FromMilliseconds(600));
            Assert.False(await checkout.CheckoutAsync("597610", null, cancel.Token, "SPRING"));

            // The query order is productCode, deviceGuid, coupon, clickId, pid.
            Assert.Equal(ConfigurationTokens.ShopBaseUrl + "/payment/getPaymentPage?productCode=597610&deviceGuid=" +
                         rig.ClientId.GetClientId() + "&coupon=SPRING&clickId=c1&pid=p1", runner.Started.Single().FileName);
            Assert.True(rig.Requests("/license/getStatusByDeviceGuid").Length >= 2);
            // The cancelled checkout is reported as a failure for the product code.
            Assert.Contains("inapp\tcategory=InAppPurchase\taction=fail: 597610", rig.Events);
            Assert.DoesNotContain("subscription_start", rig.Events);
        }
    }
}
