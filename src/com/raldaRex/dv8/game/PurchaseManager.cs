/*
 * Wraps Google Play in-app billing through the Prime31 GoogleIAB plugin and turns its callbacks
 * into IAPProduct and IAPTransaction objects passed to handlers supplied by callers. The static
 * constructor subscribes to the plugin events once. Each request method stores its handler in a
 * static field before calling the plugin, so only the most recently supplied handler receives a
 * result. InitializePurchases gathers the Google SKUs from setup data, queries inventory, links
 * each returned product to its currency items and sends every past purchase from the query to
 * ActionManager.DoRequestVerifyTransaction. Init hands the plugin a key assembled from three
 * schema parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
    /// <summary>
    /// The success flag separates real purchases, built from a GooglePurchase, from failure results
    /// built with the parameterless constructor, whose string fields stay null.
    /// </summary>
    public class IAPTransaction
    {
        public string receiptToken;
        public string productId;
        public string orderId;
        public bool success;

        public IAPTransaction(Prime31.GooglePurchase purchase)
        {
            receiptToken = purchase.purchaseToken;
            productId = purchase.productId;
            success = true;
            orderId = purchase.orderId;
        }

        public IAPTransaction()
        {
            success = false;
        }
    }

    public static class PurchaseManager
    {
        /// <summary>
        /// Sent as the developer payload with each purchase and read back from developerPayload
        /// when the purchase succeeds.
        /// </summary>
        private const string CONSUMABLE_PAYLOAD = "consume";
        private const string NON_CONSUMABLE_PAYLOAD = "nonconsume";

        /// <summary>
        /// Each handler field is overwritten by the next request of its kind.
        /// </summary>
        private static Action<List<IAPProduct>, List<IAPTransaction>> productListReceivedAction;
        private static Action<IAPTransaction> purchaseCompletionAction;
        public static List<IAPProduct> products;
        private static Action<string> purchaseRestorationAction;

        static PurchaseManager()
        {
            //register for events
            GoogleIABManager.queryInventorySucceededEvent += ( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus
            ) => {
                //build an array of IAPProduct objects mapping GoogleSkuInfo objects to them
                List<IAPProduct> googleProducts = new List<IAPProduct>();
                // Each SKU reported by the store becomes one IAPProduct, and each owned purchase
                // becomes one successful IAPTransaction.
                foreach ( var sku in skus ) {
                    googleProducts.Add( new IAPProduct( sku ) );
                }

                List<IAPTransaction> pastTransactions = new List<IAPTransaction>();
                foreach ( GooglePurchase purchase in purchases ) {
                    pastTransactions.Add( new IAPTransaction( purchase ) );
                }

                if ( productListReceivedAction != null ) {
                    productListReceivedAction( googleProducts, pastTransactions );
                }
            };
            GoogleIABManager.queryInventoryFailedEvent += ( string error ) => {
                GameManager.UI.ConsoleLog( ConsoleLogType.ERROR, "Inventory Failed Event: " + error );
                if ( productListReceivedAction != null ) {
                    // A failed query passes null for both lists, so handlers must accept nulls, as
                    // the one in InitializePurchases does.
                    productListReceivedAction( null, null );
                }
            };

            //BILLING
            GoogleIABManager.purchaseSucceededEvent += ( GooglePurchase purchase ) => {
                IAPTransaction transaction = new IAPTransaction( purchase );

                // The completion handler gets the transaction whichever payload the purchase
                // carried.
                if ( purchase.developerPayload == NON_CONSUMABLE_PAYLOAD ) {
                    if ( purchaseCompletionAction != null ) {
                        purchaseCompletionAction( transaction );
                    }
                }
                else {
                    if ( purchaseCompletionAction != null ) {
                        purchaseCompletionAction( transaction );
                    }
                }
            };
            GoogleIABManager.purchaseFailedEvent += ( string error, int responseCode ) => {
                GameManager.UI.ConsoleLog( ConsoleLogType.ERROR, "Purchase Failed Event: " + error );
                
                if ( purchaseCompletionAction != null ) {
                    // Failures reach the same handler as successes, as an IAPTransaction with
                    // success false.
                    purchaseCompletionAction( new IAPTransaction() );
                }
            };

            GoogleIABManager.consumePurchaseSucceededEvent += ( GooglePurchase purchase ) => {
            };
            GoogleIABManager.consumePurchaseFailedEvent += ( string error ) => {
                GameManager.UI.ConsoleLog( ConsoleLogType.ERROR, "Consume Failed Event: " + error );
                
                if ( purchaseCompletionAction != null ) {
                    // A failed consume is also reported as a failed transaction through the
                    // purchase handler.
                    purchaseCompletionAction( new IAPTransaction() );
                }
            };
        }

        public static void Init()
        {
            BaseGameSchema schema = GameManager.Schema;
	        // The key is the concatenation of three schema parts in start, middle, end order.
	        string key = schema.GetStartBit() + schema.GetMiddleBit() + schema.GetEndBit();
            GoogleIAB.init( key );
        }

        public static void RequestProductData( string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>, List<IAPTransaction>> completionHandler )
        {
            productListReceivedAction = completionHandler;
            GoogleIAB.queryInventory( androidSkus );
        }

        public static void PurchaseConsumableProduct( string productId, Action<IAPTransaction> completionHandler )
        {
            purchaseCompletionAction = completionHandler;
            GoogleIAB.purchaseProduct( productId, CONSUMABLE_PAYLOAD );
        }

        public static void PurchaseNonconsumableProduct( string productId, Action<IAPTransaction> completionHandler )
        {
            purchaseCompletionAction = completionHandler;
            GoogleIAB.purchaseProduct( productId, NON_CONSUMABLE_PAYLOAD );
        }

        public static void RestoreCompletedTransactions( Action<string> completionHandler )
        {
            // Clearing purchaseCompletionAction means purchase and failure events arriving
            // afterwards reach no handler until the next purchase call sets one.
            purchaseCompletionAction = null;
            purchaseRestorationAction = completionHandler;
        }

        public static void PurchaseResource( string productId )
        {
            GameManager.TrackAdjustName( "payment_start" );
            // Logs the payment start, then routes the purchase result straight into transaction
            // verification.
            PurchaseConsumableProduct( productId, ActionManager.DoRequestVerifyTransaction );
        }

        public static void InitializePurchases()
        {
            List<string> purchaseIds = new List<string>();
            // Only currency items marked for the "google" platform contribute SKUs.
            string platformStr = "google";
            foreach ( CurrencyItemVO item in GameManager.SetupData.currencyItems ) {
                if ( item.platform == platformStr ) {
                    purchaseIds.Add( item.sku );
                }
            }

            RequestProductData( purchaseIds.ToArray(), purchaseIds.ToArray(), ( List<IAPProduct> products, List<IAPTransaction> purchases ) =>
            {
                // Products are stored even when the query failed and products is null.
                PurchaseManager.products = products;
                if ( products != null ) {
                    foreach ( IAPProduct product in products ) {
                        foreach ( CurrencyItemVO item in GameManager.SetupData.currencyItems ) {
                            // Every currency item with a matching SKU is linked, so two items
                            // sharing a SKU both get the product.
                            if ( item.sku == product.productId ) {
                                item.product = product;
                            }
                        }

                        GameManager.UI.ConsoleLog( ConsoleLogType.INFO, product.title + ": " + product.description );
                    }
                }

                // Make sure to look up the receipt on the app store and also not give people more 
                // credits than they should Get if they hack.

                if ( purchases != null ) {
                    foreach ( IAPTransaction transaction in purchases ) {
                        // Each past purchase returned by the inventory query is sent for
                        // verification again.
                        ActionManager.DoRequestVerifyTransaction( transaction );
                    }
                }
            } );
        }
    }
}
