/*
 * Details of a license: payment date, expiry date, a numeric product code and the subscription
 * links.
 */
using System;
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class LicenseInfo
    {
        [JsonProperty("paymentDate")]
        public DateTime PaymentDate { get; set; }

        [JsonProperty("licenseUntilDate")]
        public DateTime LicenseUntilDate { get; set; }

        [JsonProperty("productCode")]
        public int ProductCode { get; set; }

        [JsonProperty("subscriptionInfo")]
        public SubscriptionInfo SubscriptionInfo { get; set; }
    }
}
