using System;
using Billing;

namespace WelraNo.Purchasing
{
    /// <summary>
    /// In-app purchases through the platform's billing service. Callbacks get the product id and
    /// the store's answer.
    /// </summary>
    public static class Store
    {
        public static void PurchaseProduct(string productId, Action<string, string> onPurchased, Action<string, string> onFailed)
        {
            BillingService.Purchase(productId, answer => onPurchased?.Invoke(productId, answer), answer => onFailed?.Invoke(productId, answer));
        }

        public static bool Purchased(string productId)
        {
            return BillingService.IsPurchased(productId);
        }
    }
}
