// Stand-in for the Google In-App Billing plug-in: no product is sold; every purchase answers failed as cancelled by the user.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// A purchase as the billing service reports it.
    /// </summary>
    public class GooglePurchase
    {
        public string productId;
        public string orderId;
        public string purchaseToken;
        public string developerPayload;
    }

    /// <summary>
    /// A product as the billing service lists it.
    /// </summary>
    public class GoogleSkuInfo
    {
        public string productId;
        public string title;
        public string price;
        public string description;
    }

    /// <summary>
    /// The billing answers. The stand-in raises only the inventory success (with empty lists) and
    /// the purchase failure.
    /// </summary>
    public static class GoogleIABManager
    {
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            if (queryInventorySucceededEvent != null)
            {
                queryInventorySucceededEvent(purchases, skus);
            }
        }

        internal static void RaisePurchaseFailed(string error, int response)
        {
            if (purchaseFailedEvent != null)
            {
                purchaseFailedEvent(error, response);
            }
        }
    }

    /// <summary>
    /// The billing calls; each answers at once through GoogleIABManager.
    /// </summary>
    public static class GoogleIAB
    {
        /// <summary>
        /// The billing's response code for a purchase the user cancelled.
        /// </summary>
        const int ResponseUserCancelled = 1;

        /// <summary>
        /// Nothing to connect to; the key is neither kept nor shown.
        /// </summary>
        public static void init(string publicKey)
        {
            Debug.Log("GoogleIAB: init (billing stand-in, nothing is sold)");
        }

        /// <summary>
        /// Answers with no past purchase and no product.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            Debug.Log("GoogleIAB: queryInventory of " + skus.Length + " products: none on sale");
            GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
        }

        /// <summary>
        /// Answers unpaid: the purchase fails as cancelled by the user.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            Debug.Log("GoogleIAB: purchaseProduct " + sku + ": cancelled, nothing is paid");
            GoogleIABManager.RaisePurchaseFailed("User cancelled the purchase", ResponseUserCancelled);
        }
    }
}
