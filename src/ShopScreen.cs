using UnityEngine;

/// <summary>
/// The shop; it holds the choice of currency for items priced in both.
/// </summary>
public class ShopScreen : MonoBehaviour {

	public ShopItem itemToBuy;
	public GameObject cashOrCoins;

	private void OnEnable ()
	{
		FOGBiller.OnShopOpened();
	}

	public void PayWithCash()
	{
		FOGBiller.Buy(itemToBuy.itemID);
		cashOrCoins.SetActive(false);
	}

	public void PayWithCoins()
	{
		int cost = 0;
		int.TryParse(itemToBuy.uiPriceCoins.text, out cost);
		// Too few coins leaves the purchase ignored, as ShopItem does.
		if (cost <= PlayerStats.coins)
		{
			PlayerStats.coins -= cost;
			FOGBiller.OnFOGPurchaseComplete(itemToBuy.itemID, cost);
		}
		cashOrCoins.SetActive(false);
	}
}
