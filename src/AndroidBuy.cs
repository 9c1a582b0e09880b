/*
 * Wraps OpenIAB for Google Play purchases of five product ids and reports the results through
 * public Action callbacks. Start subscribes handlers to OpenIABEventManager, maps each SKU and
 * calls OpenIAB.init. The billing-supported event sets _isInitialized and queries the inventory.
 * Each inventory result, whether fresh or the cached _inventory replayed by Request, becomes a
 * StoreKitProduct list and fires the owned-product callbacks for the starter and golden items.
 * Purchases start in MakePurchase, and the success handler reports the SKU and then consumes only
 * the three coin packs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using OnePF;

public class AndroidBuy: MonoBehaviour {
    
    public const string SKU_1K = "mtc1k";
    public const string SKU_3K = "mtc3k";
    public const string SKU_5K = "mtc5k";
    public const string SKU_STARTER = "mtstarter";
    public const string SKU_GOLDEN = "mtgolden";

	/// <summary>
	/// Purchase failures with this code get the cancelled text, and every other code gets the
	/// generic market error.
	/// </summary>
	private const int USER_CANCELLED_ERROR = -1005;

	public Action<string> OnMakePurchaseOK;
	
	public Action<List<StoreKitProduct>> OnProductListReceived;
	public Action<string> 				 OnProductListRequestFailed;
	public Action<string>				 OnError;
	public Action						 OnProductStarterBuyed;
	public Action						 OnProductGoldenBuyed;
	
	private List<StoreKitProduct> storeKitProductList;
	
	#region UNITY_METHODS
	
	private bool _isInitialized = false;

	private Inventory _inventory;

	#endregion

	#region PRIVATE_METHODS

    /// <summary>
    /// Subscribes to static events on OpenIABEventManager; RemoveEvents detaches the same eight
    /// handlers, so any handler added here must also be removed there.
    /// </summary>
    private void AddEvents() {
        OpenIABEventManager.billingSupportedEvent += BillingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += PurchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
    }
    
    private void RemoveEvents() {
        OpenIABEventManager.billingSupportedEvent -= BillingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= PurchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;
    }

	/// <summary>
	/// Events are subscribed before Initialize calls OpenIAB.init, so the handlers are in place
	/// when the billing result arrives; each SKU maps to the identical id on the Google store.
	/// </summary>
	private void Start () {
		Debug.Log ( "AndroidBuy.Start()" );
        AddEvents ();
        
        OpenIAB.mapSku(SKU_1K, OpenIAB_Android.STORE_GOOGLE, SKU_1K);
        OpenIAB.mapSku(SKU_3K, OpenIAB_Android.STORE_GOOGLE, SKU_3K);
        OpenIAB.mapSku(SKU_5K, OpenIAB_Android.STORE_GOOGLE, SKU_5K);
        OpenIAB.mapSku(SKU_STARTER, OpenIAB_Android.STORE_GOOGLE, SKU_STARTER);
        OpenIAB.mapSku(SKU_GOLDEN, OpenIAB_Android.STORE_GOOGLE, SKU_GOLDEN);

		Initialize ();
	}

    /// <summary>
    /// Does nothing until billing is supported. After that it queries the store when no inventory
    /// is cached yet; otherwise it re-runs the success handler on the cached inventory, so
    /// listeners get the list and owned flags again without a store round trip.
    /// </summary>
    public void Request() {
        if (_isInitialized) {
			if ( _inventory == null ) SettingInventory (); else SetInventory ();
        }
    }

	private void Initialize () {
		string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        Options options = new Options();
        options.checkInventoryTimeoutMs = 20000;  // Increase inventory check timeout as Google Play take some time to return it in case of many products
        options.discoveryTimeoutMs = 10000;       // Increase discovery timeout as Play Market in some cases need more time to return all store info
        // Inventory is not fetched during init; BillingSupportedEvent queries it explicitly once
        // billing is confirmed.
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.prefferedStoreNames = new string[]{OpenIAB_Android.STORE_GOOGLE};
        options.availableStoreNames = new string[]{OpenIAB_Android.STORE_GOOGLE};
        // The public key is registered only for the Google store, which is the only name in both
        // store lists.
        options.storeKeys = new Dictionary<string, string> {{ OpenIAB_Android.STORE_GOOGLE, base64EncodedPublicKey }};
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;

		OpenIAB.init(options);

	}

    /// <summary>
    /// Asks for all five SKUs; the answer arrives asynchronously through
    /// QueryInventorySucceededEvent or QueryInventoryFailedEvent.
    /// </summary>
    private void SettingInventory() {
		OpenIAB.queryInventory(new string[] { 
            SKU_1K, SKU_3K, SKU_5K, SKU_STARTER, SKU_GOLDEN
		});
	}
	#endregion
	#region EVENTS

	/// <summary>
	/// This flag gates Request, so Request stays a no-op until this event has fired.
	/// </summary>
	private void BillingSupportedEvent() {
		_isInitialized = true;
		Debug.Log("BillingSupportedEvent");
		SettingInventory ();
	}

	/// <summary>
	/// Only OnError is raised here; _isInitialized stays false, so later Request calls do nothing.
	/// </summary>
	private void BillingNotSupportedEvent(string error) {
		Debug.Log("BillingNotSupportedEvent: " + error);

		string errorMessage = Lang.Translate ( Lang.MarketError );
		if ( OnError != null ) OnError ( errorMessage );
	}
	
	/// <summary>
	/// A null inventory returns early, so no callbacks fire and any previously cached inventory is
	/// kept.
	/// </summary>
	private void QueryInventorySucceededEvent(Inventory inventory) {
		Debug.Log("QueryInventorySucceededEvent: " + inventory);
		if( inventory != null ){
			this._inventory = inventory;
		}else{
			return;
		}

		List<SkuDetails> skuDetailsList = _inventory.GetAllAvailableSkus ();
		// A new list is built on every call, so each listener call receives a fresh instance
		// rather than one that keeps growing.
		storeKitProductList = new List<StoreKitProduct> ();
		
		for ( int i = 0; i < skuDetailsList.Count; i ++ ) {
			StoreKitProduct productKit = new StoreKitProduct ();
			SkuDetails skuDetail = skuDetailsList[i];
			productKit.productIdentifier = skuDetail.Sku;
			// The numeric PriceValue fills price, and the store's Price string fills
			// formattedPrice, which MarketItem shows in its price label.
			productKit.price 			 = skuDetail.PriceValue;
			productKit.formattedPrice 	 = skuDetail.Price;
			
			storeKitProductList.Add (productKit);
			
		}
		
		if ( OnProductListReceived != null ) OnProductListReceived ( storeKitProductList );

		// Starter and golden purchases are never consumed, so the inventory keeps reporting them
		// and these callbacks fire again on every query or Request replay.
		if (_inventory.HasPurchase (SKU_STARTER) && OnProductStarterBuyed !=null )
			OnProductStarterBuyed ();

		if (_inventory.HasPurchase (SKU_GOLDEN) && OnProductGoldenBuyed !=null )
			OnProductGoldenBuyed ();

	}

	/// <summary>
	/// Replays the cached inventory through the success handler; a null _inventory makes it return
	/// without any callbacks.
	/// </summary>
	private void SetInventory( ) {
		QueryInventorySucceededEvent ( this._inventory );
	}
	
	private void QueryInventoryFailedEvent(string error) {
		Debug.Log("QueryInventoryFailedEvent: " + error);

		string errorMessage = Lang.Translate ( Lang.MarketError );
		if ( OnProductListRequestFailed != null ) OnProductListRequestFailed ( errorMessage );
	}
	
	private void PurchaseSucceededEvent(Purchase purchase) {
		Debug.Log("+++<<< PurchaseSucceededEvent: +++<<< " + purchase);
		Debug.Log("+++<<< PurchaseSucceededEvent: +++<<< " + purchase.Sku);
		
		//Consumable: buy more coints
		if ( OnMakePurchaseOK != null ) 
			OnMakePurchaseOK ( purchase.Sku );
		
		// Only the three coin packs are consumed, which lets Google Play sell them again;
		// OnMakePurchaseOK has already been raised for every SKU before this check.
		if ( purchase.Sku == SKU_1K ||
		    purchase.Sku == SKU_3K ||
		    purchase.Sku == SKU_5K ) {
			
			Debug.Log("==== OpenIAB.consumeProduct ==== " + purchase.Sku);
			OpenIAB.consumeProduct(purchase);
		}
	}

	private void PurchaseFailedEvent(int errorCode, string errorMessage) {
		Debug.Log("PurchaseFailedEvent.errorCode: " + errorCode);
		Debug.Log("PurchaseFailedEvent.errorMessage: " + errorMessage);

		string error = string.Empty;

		if( errorCode == USER_CANCELLED_ERROR ){
			error = Lang.Translate ( Lang.MarketCancelled );
		}else{
			error = Lang.Translate ( Lang.MarketError );
		}
		
		if ( OnError != null ) OnError ( error );
	}

	/// <summary>
	/// Consume results are only logged; the purchase was already reported through OnMakePurchaseOK
	/// before consumption started, so a failed consume does not withdraw that report.
	/// </summary>
	private void ConsumePurchaseSucceededEvent(Purchase purchase) {
		Debug.Log("++++++++ ConsumePurchaseSucceededEvent +++++++++ " + purchase.Sku);
		
	}
	
	private void ConsumePurchaseFailedEvent(string error) {
		Debug.Log("++++++++ ConsumePurchaseFailedEvent.error +++++++++ " + error);
	}
    
	#endregion



	#region PUBLIC_METHODS


	/// <summary>
	/// Expects a completed inventory query, because the log line calls HasPurchase on _inventory.
	/// The outcome comes back asynchronously through PurchaseSucceededEvent or PurchaseFailedEvent,
	/// and the second argument is passed as an empty string.
	/// </summary>
	public void MakePurchase(  string inAppCode   ) {
		Debug.Log ( "_MakePurchase: " + inAppCode );

		Debug.Log ( "_inventory.HasPurchase (" + inAppCode + ") /// Has purchase: " + _inventory.HasPurchase ( inAppCode ) );

		Debug.Log ( "OpenIAB.purchaseProduct: " + inAppCode );
		OpenIAB.purchaseProduct(inAppCode, string.Empty);
	}
	#endregion
}
