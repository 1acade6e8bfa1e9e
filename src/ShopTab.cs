/*
 * Pages a set of shop slots over the biller's products of one item type. Start fetches the
 * products, works out the page count, builds the dot indicator and fills page one; back and
 * forward move between pages and refill the slots, and Repopulate fetches the products again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTab : MonoBehaviour {

	public enum ItemType
	{
		Coins,
		Cue,
		TableFelt,
		TableTrim,
		ChatPack
	}

	public ItemType itemType;

	public ShopItem[] items;

	public Button back;
	public Button forward;
	public DotSlider dots;

	protected FOGBiller.BillingItem[] products;
	protected int pages = 1;
	protected int currentPage = 1;

	private void Start ()
	{
		products = FindObjectOfType<FOGBiller>().GetItemsOfType(itemType.ToString().ToLower());

		// Rounds the page count up: 7 products in 3 slots gives 3 pages, 6 gives 2, and fewer
		// products than slots, including none, gives 1.
		pages = products.Length / items.Length == 0 ? 1 : 
				products.Length % items.Length == 0 ? products.Length / items.Length : products.Length / items.Length + 1;
		dots.Populate (pages);
		Debug.Log (pages + " pages of " + itemType);
		PopulatePage (1);

	}

	private void Update ()
	{
		back.gameObject.SetActive(currentPage != 1);
		forward.gameObject.SetActive(currentPage != pages);
	}

	public void OnBack ()
	{
		if (!gameObject.activeInHierarchy)
			return;
		currentPage = Mathf.Max(currentPage - 1, 1);
		PopulatePage (currentPage);
	}

	public void OnForward ()
	{
		if (!gameObject.activeInHierarchy)
			return;
		currentPage = Mathf.Min(currentPage + 1, pages);
		PopulatePage (currentPage);
	}

	public void PopulatePage (int page)
	{
		// With 3 slots and 7 products, page 3 starts at product 6 and has 1 item, so the other two
		// slots are hidden.
		int min = (page-1) * items.Length;
		int count = Mathf.Min(min + items.Length, products.Length) - min;
		for (int i=0; i<items.Length; i++)
		{
			if (i < count)
			{
				items[i].gameObject.SetActive(true);
				items[i].FromBillingItem(products[min + i]);
			}
			else
			{
				items[i].gameObject.SetActive(false);
			}
		}
		// Pages are numbered from 1 but the slider value from 0.
		dots.slider.value = page - 1;
	}

	public void Repopulate ()
	{
		// The page count is not worked out again, so it stays what Start set.
		products = FindObjectOfType<FOGBiller>().GetItemsOfType(itemType.ToString().ToLower());
		PopulatePage (currentPage);
	}
}
