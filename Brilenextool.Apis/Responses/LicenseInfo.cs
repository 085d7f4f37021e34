/*
 * License details read from the info object: payment and expiry dates, a numeric product code, and
 * nested subscription links.
 */
using System;
using Newtonsoft.Json;

namespace Brilenextool.Apis.Responses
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
