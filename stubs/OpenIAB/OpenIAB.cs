// Stand-in for the OpenIAB billing plug-in (Google Play store): lists the asked products at one price
// and answers every purchase unpaid; nothing is ever bought. Events are raised at once. An unreachable
// store is a device whose billing service is there but cannot reach the store: queries fail.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public class OpenIAB
    {
        // Stand-in settings: whether the store can be reached, and the price it shows for every product.
        public static bool storeReachable = true;
        public static string price = "$0.99";

        /// <summary>
        /// The empty body records no mapping, unlike OpenIAB, which maps the game's SKU to that
        /// store's own SKU for later calls.
        /// </summary>
        public static void mapSku(string sku, string storeName, string storeSku)
        {
            // the stand-in store knows every product by the game's own SKU
        }

        public static void init(Options options)
        {
            Debug.Log("OpenIAB.init: store reachable " + storeReachable);
            OpenIABEventManager.OnBillingSupported();
        }

        public static void queryInventory(string[] inAppSkus)
        {
            Debug.Log("OpenIAB.queryInventory: " + string.Join(",", inAppSkus));
            if (storeReachable)
            {
                OpenIABEventManager.OnQueryInventorySucceeded(new Inventory(inAppSkus));
            }
            else
            {
                OpenIABEventManager.OnQueryInventoryFailed("Billing service unavailable on device");
            }
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            Debug.Log("OpenIAB.purchaseProduct: " + sku + ": not paid");
            if (storeReachable)
            {
                // A purchase here always fails at once, with no store dialog, where OpenIAB opens
                // the store's purchase flow and raises purchaseSucceededEvent once the player
                // pays.
                OpenIABEventManager.OnPurchaseFailed(6, "Error: the stand-in store takes no payment");
            }
            else
            {
                OpenIABEventManager.OnPurchaseFailed(3, "Billing service unavailable on device");
            }
        }

        public static void consumeProduct(Purchase purchase)
        {
            Debug.Log("OpenIAB.consumeProduct: " + purchase.Sku);
            OpenIABEventManager.OnConsumePurchaseFailed("Item not owned: " + purchase.Sku);
        }
    }

    public class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
#pragma warning disable 0067 // the stand-in never raises these three: billing is there, nothing is paid or owned
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
#pragma warning restore 0067
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void OnBillingSupported()
        {
            billingSupportedEvent?.Invoke();
        }

        internal static void OnQueryInventorySucceeded(Inventory inventory)
        {
            queryInventorySucceededEvent?.Invoke(inventory);
        }

        internal static void OnQueryInventoryFailed(string error)
        {
            queryInventoryFailedEvent?.Invoke(error);
        }

        internal static void OnPurchaseFailed(int errorCode, string errorMessage)
        {
            purchaseFailedEvent?.Invoke(errorCode, errorMessage);
        }

        internal static void OnConsumePurchaseFailed(string error)
        {
            consumePurchaseFailedEvent?.Invoke(error);
        }
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING
    }

    public enum SearchStrategy
    {
        INSTALLER_THEN_BEST_FIT
    }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public string[] prefferedStoreNames;
        public string[] availableStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public class Inventory
    {
        private readonly List<SkuDetails> skus;

        internal Inventory(string[] inAppSkus)
        {
            skus = inAppSkus.Select(s => new SkuDetails(s, OpenIAB.price)).ToList();
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return skus;
        }

        public bool HasPurchase(string sku)
        {
            // This gives false for any sku, where an OpenIAB inventory reports the purchases the
            // player owns.
            return false; // nothing is ever paid
        }
    }

    public class SkuDetails
    {
        internal SkuDetails(string sku, string price)
        {
            Sku = sku;
            Price = price;
            PriceValue = new string(price.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray());
        }

        public string Sku { get; private set; }
        public string Price { get; private set; }
        public string PriceValue { get; private set; }
    }

    public class Purchase
    {
        public string Sku { get; set; }
    }
}
