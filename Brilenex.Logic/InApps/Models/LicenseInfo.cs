/*
 * Immutable license details: payment date, end date, product code and subscription links. They are
 * compared by value, so the licensing service can tell when the info actually changed.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.Logic.InApps.Models
{
    public class LicenseInfo
    {
        public DateTime PaymentDate { get; }
        public DateTime LicenseUntilDate { get; }
        public int ProductCode { get; }
        public SubscriptionInfo SubscriptionInfo { get; }

        public LicenseInfo(DateTime paymentDate, DateTime licenseUntilDate, int productCode, SubscriptionInfo subscriptionInfo)
        {
            PaymentDate = paymentDate;
            LicenseUntilDate = licenseUntilDate;
            ProductCode = productCode;
            SubscriptionInfo = subscriptionInfo;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Instances of subclasses pass this cast, so equality compares only the four fields
            // below.
            var item = obj as LicenseInfo;
            if (item == null)
            {
                return false;
            }

            // Subscription info goes through object.Equals, so two nulls are equal and non-null
            // values use SubscriptionInfo's case-insensitive comparison of the links.
            return PaymentDate.Equals(item.PaymentDate) 
                && LicenseUntilDate.Equals(item.LicenseUntilDate)
                && ProductCode == item.ProductCode
                && Equals(SubscriptionInfo, item.SubscriptionInfo);
        }

        /// <summary>
        /// Typed overload with the same field checks; because it is protected, outside callers
        /// reach the object override.
        /// </summary>
        protected bool Equals(LicenseInfo other)
        {
            return other != null 
                && PaymentDate.Equals(other.PaymentDate) 
                && LicenseUntilDate.Equals(other.LicenseUntilDate)
                && ProductCode == other.ProductCode 
                && Equals(SubscriptionInfo, other.SubscriptionInfo);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Fields are combined by multiplying by 397 and XOR-ing; unchecked lets the
                // multiplication wrap instead of throwing in a checked build.
                var hashCode = PaymentDate.GetHashCode();
                hashCode = (hashCode * 397) ^ LicenseUntilDate.GetHashCode();
                hashCode = (hashCode * 397) ^ ProductCode;
                hashCode = (hashCode * 397) ^ (SubscriptionInfo != null ? SubscriptionInfo.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
