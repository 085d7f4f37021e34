/*
 * Builds the checkout page URL from the shop base address, the product code and the device id,
 * then appends an optional coupon and click-tracking parameters. The partner click id and pid are
 * added only when the ad click id is null or whitespace and both partner values pass the
 * significance check.
 */
using System.Text;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.Identification;
using Brilenex.Logic.Analytics;

namespace Brilenex.InApps.Paddle.Checkout
{
    public class PaddleCheckoutUrlBuilder : IPaddleCheckoutUrlBuilder
    {
        private readonly IClientIdProvider _clientIdProvider;
        private readonly IPropellerAdsClickIdProvider _propellerAdsClickIdProvider;
        private readonly IInstallPartnersProvider _installPartnersProvider;

        public PaddleCheckoutUrlBuilder(IClientIdProvider clientIdProvider,
            IPropellerAdsClickIdProvider propellerAdsClickIdProvider,
            IInstallPartnersProvider installPartnersProvider)
        {
            _clientIdProvider = clientIdProvider;
            _propellerAdsClickIdProvider = propellerAdsClickIdProvider;
            _installPartnersProvider = installPartnersProvider;
        }

        public string Build(string featureProductId, string coupon = null)
        {
            var stringBuilder = new StringBuilder();
            // The product code and device id are appended on every call, and values are inserted
            // as given.
            stringBuilder.Append(ConfigurationTokens.ShopBaseUrl)
                .Append("/payment/getPaymentPage")
                .Append($"?productCode={featureProductId}")
                .Append($"&deviceGuid={_clientIdProvider.GetClientId()}");

            if (!coupon.IsNullOrWhiteSpace())
            {
                stringBuilder.Append($"&coupon={coupon}");
            }

            var clickId = _propellerAdsClickIdProvider.GetClickId();

            if (clickId.IsSignificant())
            {
                stringBuilder.Append($"&clickId={clickId}");
            }

            var instaclickId = _installPartnersProvider.GetClickId();
            var pid = _installPartnersProvider.GetPid();

            // Both partner values are needed. With no ad click id, the partner click id "a1" and
            // pid "p2" give "&clickId=a1&pid=p2".
            if (instaclickId.IsSignificant() && pid.IsSignificant() && clickId.IsNullOrWhiteSpace())
            {
                stringBuilder.Append($"&clickId={instaclickId}").Append($"&pid={pid}");
            }

            return stringBuilder.ToString();
        }
    }
}
