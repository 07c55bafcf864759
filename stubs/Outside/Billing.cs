// Stand-in for the platform's billing service (in-app purchases of the app stores), which is not
// rebuilt here. It answers unpaid: the store lists no products, a purchase is declined and a
// restore finds nothing. Only a test's own calls (Catalogue, TakePayments) change that; what was
// bought stays bought across new starts of the game, as with a real store.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class BillingService
    {
        private static readonly HashSet<string> owned = new HashSet<string>();
        private static bool takesPayments;

        /// <summary>Tests only: the products on sale with their prices, and their currency.</summary>
        public static readonly Dictionary<string, string> Catalogue = new Dictionary<string, string>();
        public static string Currency;

        /// <summary>Tests only: from now on purchases are paid.</summary>
        public static void TakePayments()
        {
            takesPayments = true;
        }

        public static void RequestProducts(string[] productIds, Action<string[], string> onPrices)
        {
            List<string> prices = new List<string>();
            foreach (string id in productIds)
            {
                if (!Catalogue.TryGetValue(id, out string price))
                {
                    Engine.Output("store: no products available");
                    onPrices(null, null);
                    return;
                }
                prices.Add(price);
            }
            onPrices(prices.ToArray(), Currency);
        }

        public static void Buy(string productId, Action<bool> onFinished)
        {
            Engine.Output("store: purchase of " + productId + (takesPayments ? " paid" : " declined"));
            if (takesPayments)
                owned.Add(productId);
            onFinished(takesPayments);
        }

        public static void RestorePurchases(Action<string[]> onRestored)
        {
            Engine.Output(owned.Count == 0 ? "store: restore found nothing" : "store: restored " + string.Join(", ", owned));
            onRestored(new List<string>(owned).ToArray());
        }

        /// <summary>Tests only: a store that has sold nothing and takes no payments.</summary>
        public static void Reset()
        {
            owned.Clear();
            Catalogue.Clear();
            Currency = null;
            takesPayments = false;
        }
    }
}
