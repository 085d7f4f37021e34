/*
 * Holds a subscription's update and cancel links and compares them by value, ignoring case.
 */
using Brilenex.Framework;
using System;

namespace Brilenex.Logic.InApps.Models
{
    public class SubscriptionInfo
    {
        public string UpdateUrl { get; }
        public string CancelUrl { get; }

        public SubscriptionInfo(string updateUrl, string cancelUrl)
        {
            UpdateUrl = updateUrl;
            CancelUrl = cancelUrl;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var item = obj as SubscriptionInfo;
            if (item == null)
            {
                return false;
            }

            return string.Equals(UpdateUrl, item.UpdateUrl, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(CancelUrl, item.CancelUrl, StringComparison.OrdinalIgnoreCase);
        }

        protected bool Equals(SubscriptionInfo other)
        {
            return other != null && string.Equals(UpdateUrl, other.UpdateUrl, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(CancelUrl, other.CancelUrl, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null, empty or whitespace link contributes 0; otherwise the string's own hash
                // is used.
                var hashCode = UpdateUrl.IsNullOrWhiteSpace() == false ? UpdateUrl.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (CancelUrl.IsNullOrWhiteSpace() == false ? CancelUrl.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
