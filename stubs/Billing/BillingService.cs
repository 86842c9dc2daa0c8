// Stand-in for the app store's in-app billing service: nothing is paid here, so it answers unpaid
// for every product; only a test's own call to SetPurchased records a purchase.
using System;
using System.Collections.Generic;

namespace Billing
{
    public static class BillingService
    {
        private static readonly HashSet<string> purchased = new HashSet<string>();

        public static bool IsPurchased(string productId)
        {
            return purchased.Contains(productId);
        }

        // The store's purchase dialog: succeeds only for a product already paid for.
        public static void Purchase(string productId, Action<string> onPurchased, Action<string> onFailed)
        {
            if (IsPurchased(productId)) onPurchased?.Invoke(productId);
            else onFailed?.Invoke("Payment declined");
        }

        public static void SetPurchased(string productId, bool paid)
        {
            if (paid) purchased.Add(productId);
            else purchased.Remove(productId);
        }
    }
}
