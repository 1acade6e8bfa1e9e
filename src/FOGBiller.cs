/*
 * Wraps the Unibill purchase library. It subscribes event handlers and initialises Unibill with
 * every configured product except default ones. Ownership of non-consumables is recorded in
 * PlayerPrefs, keyed by item ID. Start waits for Global.myInstance before calling setUnibill. Buy
 * does nothing until OnBillerReady reports success. The purchase, refund and restore callbacks
 * send analytics, show popups and mark shop items bought. The static helpers use the first
 * FOGBiller found in the scene to read or update its products. GetItemsOfType orders cash-priced
 * items by local price, then by coin price, and appends the items that have no price.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Unibill;

public class FOGBiller : MonoBehaviour {

	/// <summary>
	/// Inspector entry for one product; ToUnibill passes on only its ID and purchase type.
	/// </summary>
	[System.Serializable]
	public struct BillingItem {
		public Sprite itemImage;
		public Sprite itemNameImage;
		public string itemID;
		public string itemNameText;
		public string itemPriceCash;
		public string itemPriceCoins;
		public PurchaseType itemType;
		public bool isBought;

		public ProductDefinition ToUnibill() {
			return new ProductDefinition(itemID,itemType);
		}
	}

	public const string NON_CONSUMABLE_NO_ADS = "com.fog.removeads";
	/// <summary>
	/// setUnibill leaves any ID containing this substring out of Unibill, case-sensitively.
	/// </summary>
	public const string FOG_DEFAULT_ITEM_SUBSTRING = "classic";

	public BillingItem[] products;
	/// <summary>
	/// Static flag shared by every caller. It is set only when OnBillerReady sees SUCCESS or
	/// SUCCESS_WITH_ERRORS and is never cleared here.
	/// </summary>
	public static bool readyToBuy = false;

	IEnumerator Start () {
		while(!Global.myInstance)
			yield return null;
		setUnibill ();
	}

	void Update () {
	}

	public void setUnibill() {
		
		Debug.Log("Unibilling");
		
		// Removing each handler before adding it keeps every handler subscribed only once, even if
		// setUnibill runs again.
		Unibiller.onBillerReady -= OnBillerReady;
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onPurchaseCompleteEvent -= OnPurchaseComplete;
		Unibiller.onPurchaseCompleteEvent += OnPurchaseComplete;
		Unibiller.onPurchaseDeferred -= OnPurchaseDeferred;
		Unibiller.onPurchaseDeferred += OnPurchaseDeferred;
		Unibiller.onPurchaseFailed -= OnPurchaseFailed;
		Unibiller.onPurchaseFailed += OnPurchaseFailed;
		Unibiller.onPurchaseRefunded -= OnPurchaseRefunded;
		Unibiller.onPurchaseRefunded += OnPurchaseRefunded;
		Unibiller.onTransactionsRestored -= OnTransactionsRestored;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;

		List<ProductDefinition> differentBills = new List<ProductDefinition>();
				
		foreach(BillingItem b in products) {
			// Marks inspector-flagged items as owned. It never clears ownership for unflagged
			// items.
			if(b.isBought) {
               PlayerPrefs.SetInt(b.itemID,1);
               PlayerPrefs.Save();
			}
			
			if(!b.itemID.Contains(FOG_DEFAULT_ITEM_SUBSTRING))
				differentBills.Add(b.ToUnibill());
		}
		
		Unibiller.Initialise(differentBills);
	}

	public static void Buy(string id) {
		if(!readyToBuy)
			return;
		Debug.Log ("Buying "+id);
		Unibiller.initiatePurchase(id,string.Empty);
	}

	public static void RestoreTransactions() {
		Unibiller.restoreTransactions();
	}

	public static void OnBillerReady(UnibillState state) {
		Debug.Log ("FOGBiller says OnBillerReady: " + state.ToString());

		if(state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS)
			readyToBuy = true;

		// The static callback reaches the inspector data through the first FOGBiller found in the
		// scene.
		FOGBiller instance = GameObject.FindObjectOfType<FOGBiller>() as FOGBiller;
		

		foreach(var x in Unibiller.AllPurchasableItems)
		{
			Debug.Log ("Item " + x.Id + "[" + x.LocalId + "] (" + x.name + "): " + x.PurchaseType + ", " + x.localizedPriceString + ". Available? " + x.AvailableToPurchase  + ", Purchased " + Unibiller.GetPurchaseCount(x) + " times");
		}

		// Writes through the array index because BillingItem is a struct, so a foreach copy would
		// discard the new price. An item whose lookup throws keeps its configured price.
		for(int i=0;i<instance.products.Length;i++)
		{
			try{
				instance.products[i].itemPriceCash = Unibiller.GetPurchasableItemById(instance.products[i].itemID).localizedPriceString;
            }catch{}
		}
		// Rebuilds the shop tabs so they show the localized prices just stored.
		try{
			foreach(ShopTab st in GameObject.FindObjectsOfType<ShopTab>()) {
				st.Repopulate();
			}
		}catch{}
	}

    public static void OnPurchaseComplete(Unibill.PurchaseEvent pe)
	{
		Debug.Log ("FOGBiller says OnPurchaseComplete for " + pe.PurchasedItem.Id + " (" + pe.PurchasedItem.LocalId + ")");

		// Restored purchases send no analytics and show no popup, but they still update shop items
		// and PlayerPrefs.
		if(pe.IsNewPurchase) {
			Analytics.gua.sendEventHit("InAppPurchases","PlayerBuys",pe.PurchasedItem.Id+"("+pe.PurchasedItem.localizedPriceString+")",-1);

			try{
				// Adds "!" only when the name doesn't already end with one. If building this
				// message throws, a generic message is shown instead.
				Global.Popup("You successfully purchased "+pe.PurchasedItem.name+(pe.PurchasedItem.name.EndsWith("!")?string.Empty:"!"));
			}catch{
				Global.Popup("Your purchase was successful!");
			}
		}
		
		try{
			ShopTab shopTab = GameObject.FindObjectOfType<ShopTab>();
			foreach(ShopItem item in shopTab.items) {
				if(item.itemID == pe.PurchasedItem.Id) {
					item.OnBought();
					break;
				}
			}
		} catch {}
		
        // Consumables are not recorded, so IsBought stays false for them.
        if(pe.PurchasedItem.PurchaseType != PurchaseType.Consumable) {
		   PlayerPrefs.SetInt(pe.PurchasedItem.Id,1);
		   PlayerPrefs.Save();
        }

		

	}

	/// <summary>
	/// Handles items bought with in-game currency. It records the ID as owned whatever the item's
	/// type.
	/// </summary>
	public static void OnFOGPurchaseComplete(string id,int coins) {
		Debug.Log ("FOGBiller says OnFOGPurchaseComplete for " + id);
	
		Analytics.gua.sendEventHit("InAppPurchases","PlayerBuys",id+"("+coins+" in-game currency)",-1);
		
		try{
			ShopTab shopTab = GameObject.FindObjectOfType<ShopTab>();
			foreach(ShopItem item in shopTab.items) {
				if(item.itemID == id) {
					item.OnBought();
					break;
				}
			}
		} catch {}

		PlayerPrefs.SetInt(id,1);
		PlayerPrefs.Save();
	}

    public static void OnPurchaseDeferred (PurchasableItem pi)
	{
		Debug.Log ("FOGBiller says OnPurchaseDeferred for " + pi.Id);
		Analytics.gua.sendEventHit("InAppPurchases","PlayerDefersPurchase",pi.Id,-1);
		Global.Popup("Your purchase of "+pi.name+" has been deferred for approval.");
    }

    public static void OnPurchaseFailed (Unibill.PurchaseFailedEvent pfe)
	{
		Debug.Log ("FOGBiller says OnPurchaseFailed for " + pfe.PurchasedItem.Id + " because " + pfe.Reason.ToString());
 		Analytics.gua.sendEventHit("InAppPurchases","PlayerFailsToBuy",pfe.PurchasedItem.Id,-1);
		// A cancelled purchase is still logged and sent to analytics, but shows no popup.
		if(pfe.Reason == PurchaseFailureReason.UserCancelled)
			return;

		string reason = string.Empty;
		switch(pfe.Reason) {
		case PurchaseFailureReason.PurchasingUnavailable:
			reason = "initialization may have not finished!";
			break;
		case PurchaseFailureReason.ExistingPurchasePending:
			reason = "billing may be disabled in security settings.";
			break;
		case PurchaseFailureReason.ItemAlreadyOwned:
			reason = "you already own the item!";
			break;
		case PurchaseFailureReason.ItemUnavailable:
			reason = "the item is unavailable!";
			break;
		case PurchaseFailureReason.SignatureValidationFailed:
			reason = "receipt signature validation failed.";
			break;
		case PurchaseFailureReason.UserCancelled:
			return;
		case PurchaseFailureReason.Unknown:
			reason = "there was a problem with the payment.";
			break;
		default:
			reason = "an unknown error occurred!";
			break;
		}
		
		Global.Popup("Your purchase of "+pfe.PurchasedItem.name+" was not successful: "+reason);
    }

    public static void OnPurchaseRefunded (PurchasableItem pi)
	{
		Debug.Log ("FOGBiller says OnPurchaseRefunded for " + pi.Id);
		Analytics.gua.sendEventHit("InAppPurchases","PlayerGetsRefund",pi.Id,-1);
		Global.Popup("Your purchase of "+pi.name+" was refunded");
		// Writes 0 instead of deleting the key; IsBought treats both the same way.
		PlayerPrefs.SetInt(pi.Id,0);
		PlayerPrefs.Save();

    }

    public static void OnTransactionsRestored (bool success)
	{
		Debug.Log ("FOGBiller says OnTransactionsRestored was" + (success?string.Empty:" not") + " successful");
		Global.Popup("Your transactions were"+(success ? string.Empty : " not")+" restored successfullly!");
    }

	public static void OnShopOpened() {
		Analytics.gua.sendEventHit("InAppPurchases","PlayerOpensShop",null,-1);
	}
	
	/// <summary>
	/// Matches type as a case-sensitive substring of the ID. Items with a cash price are sorted;
	/// items with neither price are appended in their configured order; items with only a coin
	/// price are left out.
	/// </summary>
	public BillingItem[] GetItemsOfType(string type) {
		List<BillingItem> returnitems = new List<BillingItem>();
		
		List<BillingItem> pureCoinItems = new List<BillingItem>();
		
		foreach(BillingItem bi in products) {
			if(bi.itemID.Contains(type)) {
				if(bi.itemPriceCash == string.Empty && bi.itemPriceCoins == string.Empty) {
					pureCoinItems.Add(bi);
				} else if(bi.itemPriceCash != string.Empty) {
					returnitems.Add(bi);
				}
			}
		}
		
        returnitems.Sort(SortItemsCash);
		returnitems.AddRange(pureCoinItems);

		return returnitems.ToArray();

	}

	public static bool IsBought(string id) {
	
		// A missing key and a stored 0 both read as not bought.
		return PlayerPrefs.HasKey(id) && PlayerPrefs.GetInt(id)!=0;

	}

	public static string[] GetBoughtItems() {

		FOGBiller instance = GameObject.FindObjectOfType<FOGBiller>() as FOGBiller;

		List<string> boughtOnes = new List<string>();

		// Reads ownership from PlayerPrefs, not from isBought, and skips consumables.
		for(int i=0;i<instance.products.Length;i++)
		{
			if(instance.products[i].itemType == PurchaseType.Consumable)
				continue;
			
			if(IsBought(instance.products[i].itemID))
				boughtOnes.Add(instance.products[i].itemID);
		}

		return boughtOnes.ToArray();

	}

	/// <summary>
	/// Marks matching products as bought, in memory and in PlayerPrefs. IDs that match no product
	/// are ignored.
	/// </summary>
	public static void SetBoughtItems(string[] items) {

		if(items == null || items.Length == 0)
			return;

		FOGBiller instance = GameObject.FindObjectOfType<FOGBiller>() as FOGBiller;
		
		foreach(string id in items)
		{
			for(int i=0;i<instance.products.Length;i++) {
				if(instance.products[i].itemID == id) {
					instance.products[i].isBought = true;
					PlayerPrefs.SetInt(instance.products[i].itemID,1);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// An item whose price lookup throws counts as costing 0 and sorts first. Equal cash prices,
	/// such as 0.99 and 0.99, fall through to SortItemsCoins.
	/// </summary>
	public static int SortItemsCash(BillingItem x, BillingItem y)
	{
		float costX = 0f;
		try {
			costX = (float)Unibiller.GetPurchasableItemById (x.itemID).priceInLocalCurrency;
		}catch{}
		
		float costY = 0f;
		try {
			costY = (float)Unibiller.GetPurchasableItemById (y.itemID).priceInLocalCurrency;
		}catch{}

		Debug.Log ("Cash: Sorting " + x.itemID + " ("+costX+") and " + y.itemID +" ("+costY+")");

		if(costX < costY) {
			return -1;
		} else if(costX > costY) {
			return 1;
		}
		return SortItemsCoins(x,y);
	}

	public static int SortItemsCoins(BillingItem x, BillingItem y)
	{

		int costX = 0;
		// An empty or non-numeric coin string parses to 0.
		int.TryParse(x.itemPriceCoins,out costX);
		int costY = 0;
		int.TryParse(y.itemPriceCoins,out costY);
		
		Debug.Log ("Coins: Sorting " + x.itemID + " ("+costX+") and " + y.itemID +" ("+costY+")");

		if(costX < costY) {
			return -1;
		} else if(costX > costY) {
			return 1;
		}

		return 0;
	}

	public static BillingItem GetItem(string id) {
		FOGBiller instance = GameObject.FindObjectOfType<FOGBiller>() as FOGBiller;

		// Returns a default BillingItem, with a null itemID, when there is no biller or no product
		// matches.
		if(!instance)
			return new BillingItem();

		foreach(BillingItem bi in instance.products) {
			if(bi.itemID == id)
				return bi;
		}
		return new BillingItem();

	}

	public static string[] GetBoughtItemsOfType(ShopTab.ItemType itemType) {

		FOGBiller instance = GameObject.FindObjectOfType<FOGBiller>() as FOGBiller;
		
		List<string> boughtOnes = new List<string>();

		for(int i=0;i<instance.products.Length;i++) {
			if(instance.products[i].itemType == PurchaseType.Consumable)
				continue;
			
			if(IsBought(instance.products[i].itemID)
			   && instance.products[i].itemID.ToLower().Contains(itemType.ToString().ToLower()))
				boughtOnes.Add(instance.products[i].itemID);
		}
		
		return boughtOnes.ToArray();
	}
}
