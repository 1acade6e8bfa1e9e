/*
 * Shows one shop slot and handles buying and equipping its item. ShopTab fills it with
 * FromBillingItem, copying the name, images, prices, ID and purchase type. Each frame Update shows
 * buy or equip by whether the item is owned, hides empty or owned prices, colors coin prices red
 * when unaffordable and labels the equip button by the tab's item type. OnBuy asks the player to
 * choose when both prices exist, sends cash purchases to the biller and pays coin purchases from
 * PlayerStats; OnBought then adds coins or equips the item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour {

	public ShopTab.ItemType type;
	public Text uiPriceCash;
	public Text uiPriceCoins;
	public Text uiItemNameText;
	public Button buy;
	public Button equip;
	public Image uiItem;
	public Image uiItemName;
	public string itemID;
	public PurchaseType itemType;

	/// <summary>
	/// With a name image the text label is hidden; without one the image is kept but made fully
	/// transparent and the text label is shown.
	/// </summary>
	public void FromBillingItem (FOGBiller.BillingItem b)
	{
		if (b.itemNameImage)
		{
			uiItemNameText.gameObject.SetActive(false);
			uiItemName.sprite = b.itemNameImage;
			uiItemName.color = new Color(1,1,1,1);
		}
		else
		{
			uiItemNameText.gameObject.SetActive(true);
			uiItemName.color = new Color(1,1,1,0);
		}

		if (uiPriceCash)
		{
			uiPriceCash.text = b.itemPriceCash;
		}
		if (uiPriceCoins)
		{
			uiPriceCoins.text = b.itemPriceCoins;
		}
		if (uiItem)
		{
			uiItem.sprite = b.itemImage;
		}
		if (uiItemNameText)
		{
			uiItemNameText.text = b.itemNameText;
		}
		this.itemID = b.itemID;
		this.itemType = b.itemType;
	}

	private void Update ()
	{
		// Consumables can always be bought again, so the owned check is skipped and equip stays
		// hidden.
		if (itemType == PurchaseType.Consumable)
		{
			equip.gameObject.SetActive(false);
			buy.interactable = true;
			return;
		}

		bool isBought = FOGBiller.IsBought(itemID);
		equip.gameObject.SetActive(isBought);
		buy.gameObject.SetActive (!isBought);

		if (uiPriceCash)
		{
			// Each price hides its parent panel, so an item with only a coin price shows only the
			// coin panel.
			uiPriceCash.transform.parent.gameObject.SetActive(uiPriceCash.text != string.Empty && !isBought);
		}
		if (uiPriceCoins)
		{
			uiPriceCoins.transform.parent.gameObject.SetActive(uiPriceCoins.text != string.Empty && !isBought);

			if (uiPriceCoins.text != string.Empty)
			{
				int cost = 0;
				// A coin price that doesn't parse leaves cost 0, so it shows white and, in OnBuy,
				// is taken as free.
				int.TryParse(uiPriceCoins.text, out cost);
				uiPriceCoins.color = cost <= PlayerStats.coins ? Color.white : Color.red;
			}
		}
		// Buying is enabled only when at least one price has text.
		buy.interactable = (uiPriceCash && uiPriceCash.text != string.Empty) || (uiPriceCoins && uiPriceCoins.text != string.Empty);

		if (equip.gameObject.activeInHierarchy)
		{
			// The equip label follows the first ShopTab in the scene: cues, felts and trims show
			// Equipped when the ID matches the equipped one, and chat packs always show Bought.
			if (FindObjectOfType<ShopTab>().itemType == ShopTab.ItemType.Cue)
			{
				if (itemID == PlayerStats.equippedCue)
				{
					equip.interactable = false;
					equip.GetComponentInChildren<Text>().text = "Equipped";
				}
				else
				{
					equip.interactable = true;
					equip.GetComponentInChildren<Text>().text = "Equip";					
				}
			}
			else if (FindObjectOfType<ShopTab>().itemType == ShopTab.ItemType.TableFelt)
			{
				if (itemID == PlayerStats.equippedFelt)
				{
					equip.interactable = false;
					equip.GetComponentInChildren<Text>().text = "Equipped";
				}
				else
				{
					equip.interactable = true;
					equip.GetComponentInChildren<Text>().text = "Equip";					
				}
			}
			else if (FindObjectOfType<ShopTab>().itemType == ShopTab.ItemType.TableTrim)
			{
				if (itemID == PlayerStats.equippedTrim)
				{
					equip.interactable = false;
					equip.GetComponentInChildren<Text>().text = "Equipped";
				}
				else
				{
					equip.interactable = true;
					equip.GetComponentInChildren<Text>().text = "Equip";					
				}
			}
			else if (FindObjectOfType<ShopTab>().itemType == ShopTab.ItemType.ChatPack)
			{
				equip.interactable = false;
				equip.GetComponentInChildren<Text>().text = "Bought";
			}

		}
	}

	public void OnBuy()
	{
		// When billing isn't ready only items without a cash price are refused here; items with a
		// cash price go on to the next checks.
		if (!FOGBiller.readyToBuy)
		{
			if (!uiPriceCash || uiPriceCash.text == string.Empty)
			{
				Global.Popup("Billing system not ready yet!\nTry again later...");
				return;
			}
		}

		// With both prices the item is passed to the shop screen, which shows the cash-or-coins
		// choice instead of buying at once.
		if (uiPriceCash && uiPriceCash.text != string.Empty && uiPriceCoins && uiPriceCoins.text != string.Empty)
		{
			ShopScreen s = FindObjectOfType<ShopScreen>();
			s.itemToBuy = this;
			s.cashOrCoins.SetActive(true);
		}
		else if (uiPriceCash && uiPriceCash.text != string.Empty)
		{
			FOGBiller.Buy(itemID);
		}
		else if (uiPriceCoins && uiPriceCoins.text != string.Empty)
		{
			// do coin thing here, 
			int cost = 0;
			int.TryParse(uiPriceCoins.text, out cost);
			// If the player has fewer coins than the price nothing happens; otherwise coins are
			// taken before the biller is told of the purchase.
			if (cost <= PlayerStats.coins)
			{
				PlayerStats.coins -= cost;
				FOGBiller.OnFOGPurchaseComplete(itemID, cost);
			}
		}
	}

	public void OnBought()
	{
		Debug.Log ("On "+itemID+" Bought");

		switch (FindObjectOfType<ShopTab>().itemType)
		{
		case ShopTab.ItemType.Coins:
			int value = 0;
			// The text after the prefix's length is parsed as the coin amount; a suffix that isn't
			// a number adds 0 coins.
			int.TryParse(itemID.Substring("com.fog.coins".Length), out value);
			PlayerStats.coins += value;
			break;
		default:
			// invoke the EQUIP button because its a cosmetic 
			equip.onClick.Invoke();
			break;
		}
	}

	public void OnEquip()
	{
		switch (FindObjectOfType<ShopTab>().itemType)
		{
		default:
			break;
		case ShopTab.ItemType.Cue:
			PlayerStats.equippedCue = itemID;
			break;
		case ShopTab.ItemType.TableFelt:
			PlayerStats.equippedFelt = itemID;
			break;
		case ShopTab.ItemType.TableTrim:
			PlayerStats.equippedTrim = itemID;
			break;
		}
	}
}
