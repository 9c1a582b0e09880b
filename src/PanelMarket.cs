/*
 * Drives the in-game shop panel. Its coin-priced upgrades (mana, stage time, time freeze, stone
 * turtle) are built from UserData levels. Its store-priced items (starter pack, golden turtle,
 * three coin packs) get buttons only after androidBuy delivers a product list. Show(true) runs
 * Restart, which resets the coin label, hides store buttons and prices, rebuilds every item
 * through Initialize and requests products; the androidBuy events subscribed in Start then fill in
 * prices, report failures or grant purchases. Balance changes go through the write-only coins
 * property, which animates the label. A rewarded-ad button is offered at most once per calendar
 * day, and Escape acts as back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class PanelMarket : MonoBehaviour {

	/// <summary>
	/// Separator placed between the two translated sentences of the alert messages.
	/// </summary>
	private const string ENTER = "\n";

	public GoogleAnalyticsV3 googleAnalytics;
	public AdsController adsController;
	public IOSBuy iosBuy;
	public AndroidBuy androidBuy;
	public PanelAlert panelAlert;
	public Action OnEventBack;
	public MarketItem marketStarterPack;
	public MarketItem marketTurtleGolden;
	public MarketItem marketTurtleStone;
	public MarketItem marketManaBottle;
	public MarketItem marketStageTime;
	public MarketItem marketTimeFreeze;
	public MarketItem marketCoinPack1;
	public MarketItem marketCoinPack2;
	public MarketItem marketCoinPack3;
	public GameObject marketUnityAds;
	public GameObject glow24Hs;
	public Text coinsLabel;
	public GameObject restoreButton;
	
	/// <summary>
	/// pointsCoins is the balance the label counts toward, previousPointsCoins the number currently
	/// shown, and differencePointAmount the amount added per tick, never below 1.
	/// </summary>
	private int pointsCoins;
	private int previousPointsCoins;
	private int differencePointAmount = 1;

	#region Properties
	/// <summary>
	/// Write-only: assigning a balance starts the label count-up rather than storing a value. In
	/// the upgrade handlers a local named coins shadows this property, so they must write
	/// this.coins to reach it.
	/// </summary>
	private int coins {
		set {
			AddCoinsPoints(value);
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// Sets the target and a step of one tenth of the gap, truncated and raised to at least 1, then
	/// restarts a tick every 50 ms. Example: shown 100, new 350 gives step 25, reaching 350 after
	/// ten ticks. A gap under 10, or a new balance lower than the shown one, gives step 1.
	/// </summary>
	public void AddCoinsPoints(int value) {
		this.pointsCoins = value;
		this.differencePointAmount = (int)((this.pointsCoins - this.previousPointsCoins) / 10f);
		if(this.differencePointAmount < 1) {
			this.differencePointAmount = 1;
		}
		float rapid = 0.050f;
		// Cancelling first keeps repeated calls from stacking two repeating invokes of the same
		// method.
		CancelInvoke("AddingPointsCoinsByTime");
		InvokeRepeating("AddingPointsCoinsByTime", rapid, rapid);
	}
	
	/// <summary>
	/// Each tick adds one step while the shown value is below the target. Once at or past it, the
	/// tick stops itself and shows the exact target, which also settles a step that went past it:
	/// from 0 toward 105 with step 10 the value reaches 110, then snaps to 105. A target below the
	/// shown value snaps on the first tick.
	/// </summary>
	private void AddingPointsCoinsByTime() {
		if(this.previousPointsCoins < this.pointsCoins) {
			this.previousPointsCoins = this.previousPointsCoins + this.differencePointAmount;
			this.coinsLabel.text = this.previousPointsCoins.ToString();
		} else {
			CancelInvoke("AddingPointsCoinsByTime");
			this.previousPointsCoins = this.pointsCoins;
			this.coinsLabel.text = this.pointsCoins.ToString();
		}
	}
	
	/// <summary>
	/// Only notifies the owner through OnEventBack; the panel is not hidden here.
	/// </summary>
	public void OnBack() {
		Debug.Log("PanelMarket.OnBack");
		if(OnEventBack != null) {
			OnEventBack();
		}
	}
	
	/// <summary>
	/// Every show rebuilds all item state and requests store products again; hiding only
	/// deactivates the object.
	/// </summary>
	public void Show(bool status) {
		this.gameObject.SetActive(status);
		if(status) {
			
			Restart();
		}
	}
	
	/// <summary>
	/// Hides the connection labels, puts the translated connecting text on the five store items,
	/// then requests the product list. The outcome arrives through the androidBuy events subscribed
	/// in Start.
	/// </summary>
	public void OnReconnect() {
		Debug.Log("OnReconnect.Request");
		SetConnecting();
		
		string connecting = Lang.Translate(Lang.Connecting);
		marketStarterPack.messageConnection.text = connecting;
		marketTurtleGolden.messageConnection.text = connecting;
		marketCoinPack1.messageConnection.text = connecting;
		marketCoinPack2.messageConnection.text = connecting;
		marketCoinPack3.messageConnection.text = connecting;
				
		androidBuy.Request();
	}
	
	public void OnRestoreTransactions() {
	}
	
	/// <summary>
	/// Hides the connection label of each store-priced item; OnEventProductListRequestFailed turns
	/// them back on.
	/// </summary>
	private void SetConnecting() {
		Debug.Log("PanelMarket.SetConnecting()");
		marketStarterPack.connectionLabel.SetActive(false);
		marketTurtleGolden.connectionLabel.SetActive(false);
		marketCoinPack1.connectionLabel.SetActive(false);
		marketCoinPack2.connectionLabel.SetActive(false);
		marketCoinPack3.connectionLabel.SetActive(false);
	}
	
	/// <summary>
	/// Fills the descriptions and single-entry value lists of the store-priced items from GameData
	/// constants. It then resets level and complete on the three coin packs through
	/// SetCoinPack123InitText.
	/// </summary>
	private void SetDescriptionsItemsToBuy() {
		
		string description = string.Empty;
		
		//Init descriptions buy
		description = string.Format(Lang.Translate(Lang.StarterPackDescription), GameData.STARTER_PACK_COINS, "100", "8", "40");
		marketStarterPack.ShowDescription(description);
		
		marketTurtleGolden.valueList.Clear();
		marketTurtleGolden.valueList.Add(GameData.SECONDS_GOLDEN_TURTLE);
		description = string.Format(Lang.Translate(Lang.TurtleGoldenDescriptionFormat), GameData.SECONDS_GOLDEN_TURTLE);
		marketTurtleGolden.ShowDescription(description);
		
		marketCoinPack1.valueList.Clear();
		marketCoinPack1.valueList.Add(GameData.COINS_PACK1);
		description = string.Format(Lang.Translate(Lang.Pack1DescriptionFormat), GameData.COINS_PACK1);
		marketCoinPack1.ShowDescription(description);
		
		marketCoinPack2.valueList.Clear();
		marketCoinPack2.valueList.Add(GameData.COINS_PACK2);
		description = string.Format(Lang.Translate(Lang.Pack2DescriptionFormat), GameData.COINS_PACK2);
		marketCoinPack2.ShowDescription(description);
		
		marketCoinPack3.valueList.Clear();
		marketCoinPack3.valueList.Add(GameData.COINS_PACK3);
		description = string.Format(Lang.Translate(Lang.Pack3DescriptionFormat), GameData.COINS_PACK3);
		marketCoinPack3.ShowDescription(description);
		
		SetCoinPack123InitText();
	}
	
	/// <summary>
	/// Seeding previousPointsCoins with the real balance makes the next count-up start from it
	/// rather than from an older number. Store buttons and prices stay hidden until
	/// OnEventProductListReceived enables each product it gets, so an item missing from the list
	/// cannot be bought.
	/// </summary>
	private void Restart() {
		
		this.coinsLabel.text = UserData.Instance.coins.ToString();
		this.previousPointsCoins = UserData.Instance.coins;
		
		marketStarterPack.readyIcon.SetActive(false);
		marketTurtleGolden.readyIcon.SetActive(false);
		
		marketStarterPack.button.gameObject.SetActive(false);
		marketTurtleGolden.button.gameObject.SetActive(false);
		marketCoinPack1.button.gameObject.SetActive(false);
		marketCoinPack2.button.gameObject.SetActive(false);
		marketCoinPack3.button.gameObject.SetActive(false);
		
		marketStarterPack.SetActivePrices(false);
		marketTurtleGolden.SetActivePrices(false);
		marketCoinPack1.SetActivePrices(false);
		marketCoinPack2.SetActivePrices(false);
		marketCoinPack3.SetActivePrices(false);
		
		Initialize();
		
		SetConnecting();
		OnReconnect();
	}
	
	/// <summary>
	/// The restore flag is set to true just before it is read, so the restore button always ends up
	/// hidden. The androidBuy handlers are added once here and are not removed anywhere in this
	/// class.
	/// </summary>
	void Start() {
		UserData.Instance.isRestoredBuys = true;
		this.restoreButton.SetActive(!UserData.Instance.isRestoredBuys);
		
		androidBuy.OnMakePurchaseOK += OnEventMakePurchaseOK;
		androidBuy.OnProductListReceived += OnEventProductListReceived;
		androidBuy.OnProductListRequestFailed += OnEventProductListRequestFailed;
		androidBuy.OnError += OnEventError;
		androidBuy.OnProductStarterBuyed += SetStarterPackBuyed;
		androidBuy.OnProductGoldenBuyed += SetGoldenPackBuyed;
	}
	
	/// <summary>
	/// Order matters: SetTimeFreeze and SetTurtleStone read marketStageTime.value and level, so
	/// SetStageTime must configure that item first.
	/// </summary>
	public void Initialize() {
		Debug.Log("PanelMarket.Initialize()");
		SetManaBottle();
		SetStageTime();
		Debug.Log(">>>>> this.marketStageTime.level: " + this.marketStageTime.value);
		SetTimeFreeze();
		SetTurtleStone();
		SetDescriptionsItemsToBuy();
	}
	
	/// <summary>
	/// Shows the store's error text in the alert under a translated title.
	/// </summary>
	private void OnEventError(string error) {
		panelAlert.Hide();
		panelAlert.title.text = Lang.Translate(Lang.Attention);
		panelAlert.SetMessage(error, true);
	}
	
	/// <summary>
	/// The five store items show the translated connection-failure text, not the raw error, and
	/// their connection labels become visible again.
	/// </summary>
	private void OnEventProductListRequestFailed(string error) {
		string messageError = Lang.Translate(Lang.InternetConnectionFail);
		marketStarterPack.messageConnection.text = messageError;
		marketTurtleGolden.messageConnection.text = messageError;
		marketCoinPack1.messageConnection.text = messageError;
		marketCoinPack2.messageConnection.text = messageError;
		marketCoinPack3.messageConnection.text = messageError;
		
		marketStarterPack.connectionLabel.SetActive(true);
		marketTurtleGolden.connectionLabel.SetActive(true);
		marketCoinPack1.connectionLabel.SetActive(true);
		marketCoinPack2.connectionLabel.SetActive(true);
		marketCoinPack3.connectionLabel.SetActive(true);
	}
	
	/// <summary>
	/// Grants a completed store purchase by identifier. The starter pack goes through its
	/// eligibility check, the golden turtle is marked owned, and each coin pack adds its item's
	/// value to the saved balance and animates the label. An unknown identifier only clears the
	/// messages.
	/// </summary>
	private void OnEventMakePurchaseOK(string productIdentifier) {
		panelAlert.Hide();
		marketStarterPack.messageConnection.text = string.Empty;
		marketTurtleGolden.messageConnection.text = string.Empty;
		marketCoinPack1.messageConnection.text = string.Empty;
		marketCoinPack2.messageConnection.text = string.Empty;
		marketCoinPack3.messageConnection.text = string.Empty;
		switch(productIdentifier) {
			case "mtstarter":
				OnStarterPackBuyed();
				break;
			case "mtgolden":
				OnGoldenPackBuyed();
				break;
			case "mtc1k":
				UserData.Instance.coins += this.marketCoinPack1.value;
				coins = UserData.Instance.coins;
				break;
			case "mtc3k":
				UserData.Instance.coins += this.marketCoinPack2.value;
				coins = UserData.Instance.coins;
				break;
			case "mtc5k":
				UserData.Instance.coins += this.marketCoinPack3.value;
				coins = UserData.Instance.coins;
				break;
		}
	}
	
	private void OnRestoreTransactionsFailedEvent(string error) {
		panelAlert.Hide();
		panelAlert.SetMessage(error, true);
	}
	
	/// <summary>
	/// Records that purchases were restored and hides the restore button accordingly.
	/// </summary>
	private void OnRestoreTransactionsFinishedEvent() {
		panelAlert.Hide();
		UserData.Instance.isRestoredBuys = true;
		this.restoreButton.SetActive(!UserData.Instance.isRestoredBuys);
	}
	
	/// <summary>
	/// Clears the connection messages and routes each received product to its setter by identifier.
	/// Products with other identifiers are ignored, and items absent from the list keep their
	/// buttons hidden.
	/// </summary>
	private void OnEventProductListReceived(List<StoreKitProduct> storeKitProductList) {
		string messageClear = string.Empty;
		marketStarterPack.messageConnection.text = messageClear;
		marketTurtleGolden.messageConnection.text = messageClear;
		marketCoinPack1.messageConnection.text = messageClear;
		marketCoinPack2.messageConnection.text = messageClear;
		marketCoinPack3.messageConnection.text = messageClear;
		for(int i = 0; i < storeKitProductList.Count; i++) {
			StoreKitProduct product = storeKitProductList[i];
			switch(product.productIdentifier) {
				case "mtc1k":
					SetCoinPack1(product);
					break;
				case "mtc3k":
					SetCoinPack2(product);
					break;
				case "mtc5k":
					SetCoinPack3(product);
					break;
				case "mtstarter":
					SetStarterPack(product);
					break;
				case "mtgolden":
					SetTurtleGolden(product);
					break;
			}
		}
	}
	
	/// <summary>
	/// Stores the product, shows the buy button and its single price, then reapplies the owned
	/// state from UserData before ConfigValues refreshes the item. float.Parse uses the current
	/// culture and throws if the price string is not a number.
	/// </summary>
	private void SetStarterPack(StoreKitProduct product) {
		marketStarterPack.productKit = product;
		marketStarterPack.connectionLabel.SetActive(false);
		marketStarterPack.button.gameObject.SetActive(true);
		var price = float.Parse(product.price);
		marketStarterPack.priceList.Clear();
		marketStarterPack.priceList.Add(price);
		marketStarterPack.SetActivePrices(true);
		SetStarterPackInitText();
		marketStarterPack.ConfigValues();
	}
	
	private void SetStarterPackInitText() {
		marketStarterPack.level = 0;
		marketStarterPack.complete = UserData.Instance.starterPackComplete;
	}
	
	/// <summary>
	/// The stone turtle is free (price 0) and has one value: the stage time value minus five per
	/// level, with level 0 counted as 1. Example: value 40 at level 1 gives 40 - 2*5 = 30.
	/// </summary>
	private void SetTurtleStone() {
		var timeValue = this.marketStageTime.value - ((this.marketStageTime.level + 1) * 5);
		marketTurtleStone.valueList.Clear();
		marketTurtleStone.priceList.Clear();
		marketTurtleStone.valueList.Add(timeValue);
		marketTurtleStone.priceList.Add(0f);
		
		marketTurtleStone.level = 0;
		marketTurtleStone.complete = UserData.Instance.turtleStoneComplete;
	}
	
	private void SetTurtleGolden(StoreKitProduct product) {
		marketTurtleGolden.productKit = product;
		marketTurtleGolden.connectionLabel.SetActive(false);
		marketTurtleGolden.button.gameObject.SetActive(true);
		var price = float.Parse(product.price);
		marketTurtleGolden.priceList.Clear();
		marketTurtleGolden.priceList.Add(price);
		marketTurtleGolden.SetActivePrices(true);
		SetTurtleGoldenInitText();
		marketTurtleGolden.ConfigValues();
	}
	
	private void SetTurtleGoldenInitText() {
		marketTurtleGolden.level = 0;
		marketTurtleGolden.complete = UserData.Instance.turtleGoldenComplete;
	}
	
	/// <summary>
	/// Five tiers of price, value and description, indexed by level. The level comes from UserData
	/// and ConfigValues applies it. Upgrade purchases cap the level at 4, the last index.
	/// </summary>
	private void SetManaBottle() {
		//Init
		marketManaBottle.level = UserData.Instance.manaLevel;
		marketManaBottle.complete = false;
		
		string description = string.Empty;
		
		//Configuring levels
		marketManaBottle.descriptionList.Clear();
		marketManaBottle.priceList.Clear();
		marketManaBottle.valueList.Clear();
		description = string.Format(Lang.Translate(Lang.ManaBottleDescriptionFormat), "50");
		marketManaBottle.priceList.Add(500f);
		marketManaBottle.valueList.Add(50);
		marketManaBottle.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.ManaBottleDescriptionFormat), "100");
		marketManaBottle.priceList.Add(750f);
		marketManaBottle.valueList.Add(100);
		marketManaBottle.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.ManaBottleDescriptionFormat), "150");
		marketManaBottle.priceList.Add(2000f);
		marketManaBottle.valueList.Add(150);
		marketManaBottle.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.ManaBottleDescriptionFormat), "200");
		marketManaBottle.priceList.Add(4000f);
		marketManaBottle.valueList.Add(200);
		marketManaBottle.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.ManaBottleDescriptionFormat), "250");
		marketManaBottle.priceList.Add(6000f);
		marketManaBottle.valueList.Add(250);
		marketManaBottle.descriptionList.Add(description);
		
		marketManaBottle.ConfigValues();
	}
	
	/// <summary>
	/// Same five-tier layout as SetManaBottle, with its level taken from UserData.timeLevel.
	/// </summary>
	private void SetStageTime() {
		//Init
		marketStageTime.level = UserData.Instance.timeLevel;
		marketStageTime.complete = false;
		
		string description = string.Empty;
		
		//Configuring levels
		marketStageTime.descriptionList.Clear();
		marketStageTime.priceList.Clear();
		marketStageTime.valueList.Clear();
		description = string.Format(Lang.Translate(Lang.StageTimeDescriptionFormat), "30");
		marketStageTime.priceList.Add(500f);
		marketStageTime.valueList.Add(30);
		marketStageTime.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.StageTimeDescriptionFormat), "40");
		marketStageTime.priceList.Add(1500f);
		marketStageTime.valueList.Add(40);
		marketStageTime.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.StageTimeDescriptionFormat), "50");
		marketStageTime.priceList.Add(4500f);
		marketStageTime.valueList.Add(50);
		marketStageTime.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.StageTimeDescriptionFormat), "60");
		marketStageTime.priceList.Add(9000f);
		marketStageTime.valueList.Add(60);
		marketStageTime.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.StageTimeDescriptionFormat), "75");
		marketStageTime.priceList.Add(18000f);
		marketStageTime.valueList.Add(75);
		marketStageTime.descriptionList.Add(description);
		
		marketStageTime.ConfigValues();
	}
	
	/// <summary>
	/// Same five-tier layout as SetManaBottle, with its level taken from UserData.freezeLevel.
	/// </summary>
	private void SetTimeFreeze() {
		
		Debug.Log("SET TIME FREEZE >>>>>>>>>>>>>>>>>>>>>>>");
		
		//Init
		marketTimeFreeze.level = UserData.Instance.freezeLevel;
		marketTimeFreeze.complete = false;
		
		string description = string.Empty;
		
		//Configuring levels
		marketTimeFreeze.descriptionList.Clear();
		marketTimeFreeze.priceList.Clear();
		marketTimeFreeze.valueList.Clear();
		
		// Uses the same formula as SetTurtleStone: stage value 50 at level 2 gives 50 - 3*5 = 35.
		GameData.FREEZE_RECHARGE = this.marketStageTime.value - ((this.marketStageTime.level + 1) * 5);
		
		description = string.Format(Lang.Translate(Lang.TimeFreezeDescriptionFormat), "4");
		marketTimeFreeze.priceList.Add(500f);
		marketTimeFreeze.valueList.Add(4);
		marketTimeFreeze.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.TimeFreezeDescriptionFormat), "8");
		marketTimeFreeze.priceList.Add(2000f);
		marketTimeFreeze.valueList.Add(8);
		marketTimeFreeze.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.TimeFreezeDescriptionFormat), "12");
		marketTimeFreeze.priceList.Add(6000f);
		marketTimeFreeze.valueList.Add(12);
		marketTimeFreeze.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.TimeFreezeDescriptionFormat), "15");
		marketTimeFreeze.priceList.Add(12000f);
		marketTimeFreeze.valueList.Add(15);
		marketTimeFreeze.descriptionList.Add(description);
		description = string.Format(Lang.Translate(Lang.TimeFreezeDescriptionFormat), "18");
		marketTimeFreeze.priceList.Add(18000f);
		marketTimeFreeze.valueList.Add(18);
		marketTimeFreeze.descriptionList.Add(description);
		marketTimeFreeze.ConfigValues();
	}
	
	/// <summary>
	/// The coin-pack setters follow the SetStarterPack pattern, but leave level and complete to
	/// SetCoinPack123InitText, which Initialize has already run.
	/// </summary>
	private void SetCoinPack1(StoreKitProduct product) {
		marketCoinPack1.productKit = product;
		marketCoinPack1.connectionLabel.SetActive(false);
		marketCoinPack1.button.gameObject.SetActive(true);
		float price = float.Parse(product.price);
		marketCoinPack1.priceList.Clear();
		marketCoinPack1.priceList.Add(price);
		marketCoinPack1.SetActivePrices(true);
		marketCoinPack1.ConfigValues();
	}
	
	private void SetCoinPack123InitText() {
		marketCoinPack1.level = 0;
		marketCoinPack1.complete = false;
		marketCoinPack2.level = 0;
		marketCoinPack2.complete = false;
		marketCoinPack3.level = 0;
		marketCoinPack3.complete = false;
	}
	
	private void SetCoinPack2(StoreKitProduct product) {
		marketCoinPack2.productKit = product;
		marketCoinPack2.connectionLabel.SetActive(false);
		marketCoinPack2.button.gameObject.SetActive(true);
		float price = float.Parse(product.price);
		marketCoinPack2.priceList.Clear();
		marketCoinPack2.priceList.Add(price);
		marketCoinPack2.SetActivePrices(true);
		marketCoinPack2.ConfigValues();
	}
	
	private void SetCoinPack3(StoreKitProduct product) {
		marketCoinPack3.productKit = product;
		marketCoinPack3.connectionLabel.SetActive(false);
		marketCoinPack3.button.gameObject.SetActive(true);
		float price = float.Parse(product.price);
		marketCoinPack3.priceList.Clear();
		marketCoinPack3.priceList.Add(price);
		marketCoinPack3.SetActivePrices(true);
		marketCoinPack3.ConfigValues();
	}
	
	/// <summary>
	/// Eligible only while no upgrade is above level 1: levels 0 and 1 pass, and any level of 2 or
	/// more in one upgrade blocks it.
	/// </summary>
	private bool CheckStarterPack() {
		bool hasStarterPack = true;
		
		if(UserData.Instance.manaLevel > 1 || UserData.Instance.timeLevel > 1 || UserData.Instance.freezeLevel > 1) {
			hasStarterPack = false;
		}
		
		return hasStarterPack;
	}
	
	/// <summary>
	/// Returns early once UserData records the golden turtle, so a repeated call from the
	/// androidBuy event or from the purchase handler changes nothing. It also makes Gold the last
	/// turtle used.
	/// </summary>
	private void SetGoldenPackBuyed() {
		if(UserData.Instance.turtleGoldenComplete) {
			return;
		}
		
		UserData.Instance.turtleGoldenComplete = true;
		marketTurtleGolden.level = 0;
		marketTurtleGolden.complete = true;
		marketTurtleGolden.ConfigValues();
		UserData.Instance.lastTurtleUsed = "Gold";
	}
	
	public void OnGoldenPackBuyed() {
		SetGoldenPackBuyed();
	}
	
	/// <summary>
	/// Also returns early once owned. Otherwise it sets all three upgrades to exactly level 1 and
	/// adds the starter coins, refreshing each item and animating the balance.
	/// </summary>
	private void SetStarterPackBuyed() {
		if(UserData.Instance.starterPackComplete) {
			return;
		}
		
		UserData.Instance.starterPackComplete = true;
		marketStarterPack.level = 0;
		marketStarterPack.complete = true;
		marketStarterPack.ConfigValues();
		UserData.Instance.manaLevel = 1;
		marketManaBottle.level = UserData.Instance.manaLevel;
		marketManaBottle.ConfigValues();
		UserData.Instance.timeLevel = 1;
		marketStageTime.level = UserData.Instance.timeLevel;
		marketStageTime.ConfigValues();
		UserData.Instance.freezeLevel = 1;
		marketTimeFreeze.level = UserData.Instance.freezeLevel;
		marketTimeFreeze.ConfigValues();
		UserData.Instance.coins += GameData.STARTER_PACK_COINS;
		coins = UserData.Instance.coins;
	}
	
	/// <summary>
	/// This is the purchase-handler path, with the eligibility check. androidBuy's
	/// OnProductStarterBuyed event calls SetStarterPackBuyed directly, without the check.
	/// </summary>
	public void OnStarterPackBuyed() {
		bool hasStarterPack = CheckStarterPack();
		if(!hasStarterPack) {
			ShowAlertErrorStarterPack();
			return;
		}
		
		SetStarterPackBuyed();
	}
	
	/// <summary>
	/// Spends priceNext coins to go up one level. The check is on the remaining balance, so an
	/// exact balance (500 coins for a 500 price) is allowed and leaves 0. The level caps at 4,
	/// which also marks the item complete: buying from level 3 gives 4 and complete.
	/// </summary>
	public void OnMarketManaBottle() {
		int coins = UserData.Instance.coins - (int)marketManaBottle.priceNext;
		
		if(coins < 0) {
			ShowAlertNoCredit();
			return;
		}
		
		int levelSelected = marketManaBottle.level + 1;
		if(levelSelected >= 4) {
			levelSelected = 4;
			marketManaBottle.complete = true;
		}
		
		marketManaBottle.level = levelSelected;
		UserData.Instance.coins = coins;
		this.coins = UserData.Instance.coins;
		UserData.Instance.manaLevel = levelSelected;
		marketManaBottle.ConfigValues();
		
		// Logs the level reached after the upgrade.
		googleAnalytics.LogEvent("Market", "Upgrade", "Mana", (long)marketManaBottle.level);
	}
	
	/// <summary>
	/// Same flow as OnMarketManaBottle, with the level saved to UserData.timeLevel.
	/// </summary>
	public void OnMarketStageTime() {
		int coins = UserData.Instance.coins - (int)marketStageTime.priceNext;
		
		if(coins < 0) {
			ShowAlertNoCredit();
			return;
		}
		
		int levelSelected = marketStageTime.level + 1;
		if(levelSelected >= 4) {
			levelSelected = 4;
			marketStageTime.complete = true;
		}
		marketStageTime.level = levelSelected;
		
		UserData.Instance.coins = coins;
		this.coins = UserData.Instance.coins;
		UserData.Instance.timeLevel = levelSelected;
		marketStageTime.ConfigValues();	
		
		googleAnalytics.LogEvent("Market", "Upgrade", "StageTime", (long)(marketStageTime.level));
	}
	
	/// <summary>
	/// Same flow as OnMarketManaBottle, with the level saved to UserData.freezeLevel.
	/// </summary>
	public void OnMarketTimeFreeze() {
		int coins = UserData.Instance.coins - (int)marketTimeFreeze.priceNext;
		
		if(coins < 0) {
			ShowAlertNoCredit();
			return;
		}
		
		int levelSelected = marketTimeFreeze.level + 1;
		if(levelSelected >= 4) {
			levelSelected = 4;
			marketTimeFreeze.complete = true;
		}
		
		marketTimeFreeze.level = levelSelected;
		
		UserData.Instance.coins = coins;
		this.coins = UserData.Instance.coins;
		UserData.Instance.freezeLevel = levelSelected;
		marketTimeFreeze.ConfigValues();
		
		googleAnalytics.LogEvent("Market", "Upgrade", "TimeFreeze", (long)(marketTimeFreeze.level));
	}
	
	/// <summary>
	/// Shows the connecting message with a false second argument, unlike the error alerts.
	/// OnEventMakePurchaseOK and OnEventError later hide the alert.
	/// </summary>
	private void AlertConnecting() {
		panelAlert.SetMessage(Lang.Translate(Lang.Connecting), false);
	}
	
	/// <summary>
	/// Each click handler starts a store purchase by identifier. The result comes back through
	/// OnEventMakePurchaseOK or OnEventError.
	/// </summary>
	public void OnStarterPackClicked() {
		AlertConnecting();
		androidBuy.MakePurchase("mtstarter");
	}
	
	public void OnTurtleGoldenClicked() {
		AlertConnecting();
		androidBuy.MakePurchase("mtgolden");
	}
	
	public void OnMarketCoinPack1() {
		AlertConnecting();
		androidBuy.MakePurchase("mtc1k");
	}
	
	public void OnMarketCoinPack2() {
		AlertConnecting();
		androidBuy.MakePurchase("mtc3k");
	}
	
	public void OnMarketCoinPack3() {
		AlertConnecting();
		androidBuy.MakePurchase("mtc5k");
	}
	
	private void ShowAlertNoCredit() {
		panelAlert.title.text = Lang.Translate(Lang.NoCredit);
		panelAlert.SetMessage(Lang.Translate(Lang.NotEnoughtCoinsBuying) + ENTER + Lang.Translate(Lang.BuyMore), true);
	}
	
	private void ShowAlertErrorStarterPack() {
		panelAlert.title.text = Lang.Translate(Lang.Sorry);
		panelAlert.SetMessage(Lang.Translate(Lang.PurchaseNotPossible) + ENTER + Lang.Translate(Lang.AlreadyHaveSomeUpdates), true);
	}
	
	/// <summary>
	/// Shows the ad button when a day has passed since the last view, and the glow otherwise.
	/// </summary>
	private void OnUnityAdsIsReady() {
		bool viewed24Hs = VerifyLastedUnityAdsViewed();
		marketUnityAds.SetActive(viewed24Hs);
		glow24Hs.SetActive(!viewed24Hs);
	}
	
	/// <summary>
	/// Compares whole days. The stored string holds the ticks of the midnight of the last view, and
	/// a missing value counts as yesterday. The ad is available once that day plus one is at or
	/// before today. Example: a view today gives tomorrow, later than today, so false; a view
	/// yesterday gives today, so true. A non-numeric stored string makes long.Parse throw.
	/// </summary>
	private bool VerifyLastedUnityAdsViewed() {
		long now = DateTime.Today.Ticks;
		string lastedTicks = UserData.Instance.lastedUnityAdsViewed;
		DateTime viewDateTime = new DateTime();
		long ticks = 0;
		if(string.IsNullOrEmpty(lastedTicks)) {
			lastedTicks = DateTime.Today.AddDays(-1).Ticks.ToString();
		}
		ticks = long.Parse(lastedTicks);
		viewDateTime = viewDateTime.AddTicks(ticks);
		viewDateTime = viewDateTime.AddDays(1);
		
		return viewDateTime.Ticks <= now;
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means ad results reach this panel only while
	/// it is active. Availability is also recomputed on each enable.
	/// </summary>
	void OnEnable() {
		adsController.OnShowResultFINISHED += OnUnityAdViewedComplete;
		OnUnityAdsIsReady();
		adsController.isLoading = false;
	}
	
	void OnDisable() {
		adsController.OnShowResultFINISHED -= OnUnityAdViewedComplete;
	}
	
	public void OnUnityAds() {
		adsController.isLoading = false;
		adsController.LoadIncentivizeAds(true);
	}
	
	/// <summary>
	/// Records today as the last view and credits the coins to UserData at once. The label only
	/// counts up after the alert's OK, through OnAddViewedOK.
	/// </summary>
	private void OnUnityAdViewedComplete(ShowResult result) {
		Debug.Log("OnUnityAdViewedComplete ( MARKET MONEY ) : " + result);
		marketUnityAds.SetActive(false);
		long now = DateTime.Today.Ticks;
		UserData.Instance.lastedUnityAdsViewed = now.ToString();
		panelAlert.OnOK += OnAddViewedOK;
		panelAlert.title.text = Lang.Translate(Lang.Congratulations);
		panelAlert.SetMessage(string.Format(Lang.Translate(Lang.EarnCoins), GameData.ADS_EARNED_COINS), true);
		UserData.Instance.coins += GameData.ADS_EARNED_COINS;
		
		googleAnalytics.LogEvent("UnityAds", "VideoComplete", "EarnCoins", (long)(UserData.Instance.coins));
	}
	
	/// <summary>
	/// Removes itself, so it runs once per reward.
	/// </summary>
	private void OnAddViewedOK() {
		panelAlert.OnOK -= OnAddViewedOK;
		coins = UserData.Instance.coins;
	}
	
	void Update() {
		KeyEvent();
	}
	
	/// <summary>
	/// Unity reports the Android back button as Escape too, so either one triggers OnBack.
	/// </summary>
	private void KeyEvent() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnBack();
		}
	}
	#endregion Methods
}
