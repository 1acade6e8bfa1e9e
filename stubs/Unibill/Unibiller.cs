// Stands in for the Unibill billing plugin: it answers unpaid; only a test's own call completes, defers or refunds a purchase.
using System;
using System.Collections.Generic;
using Unibill;

public enum PurchaseType { Consumable, NonConsumable }

public class PurchasableItem
{
	public string Id;
	public string LocalId;
	public string name;
	public PurchaseType PurchaseType;
	public string localizedPriceString = string.Empty;
	public decimal priceInLocalCurrency;
	public bool AvailableToPurchase;

	public PurchasableItem(ProductDefinition definition)
	{
		Id = definition.Id;
		LocalId = definition.Id;
		name = definition.Id;
		PurchaseType = definition.Type;
	}
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	static List<ProductDefinition> products = new List<ProductDefinition>();

	// The store lists nothing.
	public static PurchasableItem[] AllPurchasableItems
	{
		get { return new PurchasableItem[0]; }
	}

	public static void Initialise(List<ProductDefinition> definitions)
	{
		products = definitions;
		// Reports SUCCESS at once, inside this call, and no store is contacted.
		onBillerReady?.Invoke(UnibillState.SUCCESS);
	}

	// The store knows no item and so no price.
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		throw new ArgumentException("The store lists no item " + id);
	}

	// The store records no purchase.
	public static int GetPurchaseCount(PurchasableItem item)
	{
		return 0;
	}

	public static void initiatePurchase(string id, string developerPayload)
	{
		// No store is asked: every purchase fails at once with reason Unknown, so only
		// TestCompletePurchase raises a completion.
		onPurchaseFailed?.Invoke(new PurchaseFailedEvent(Item(id), PurchaseFailureReason.Unknown));
	}

	public static void restoreTransactions()
	{
		// Reports success without restoring any purchase.
		onTransactionsRestored?.Invoke(true);
	}

	public static void TestCompletePurchase(string id)
	{
		onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(Item(id), true));
	}

	public static void TestDeferPurchase(string id)
	{
		onPurchaseDeferred?.Invoke(Item(id));
	}

	public static void TestRefund(string id)
	{
		onPurchaseRefunded?.Invoke(Item(id));
	}

	static PurchasableItem Item(string id)
	{
		return new PurchasableItem(products.Find(product => product.Id == id));
	}
}

namespace Unibill
{
	public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ItemAlreadyOwned, ItemUnavailable, SignatureValidationFailed, UserCancelled, Unknown }

	public class ProductDefinition
	{
		public string Id;
		public PurchaseType Type;

		public ProductDefinition(string id, PurchaseType type)
		{
			Id = id;
			Type = type;
		}
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem;
		public bool IsNewPurchase;

		public PurchaseEvent(PurchasableItem item, bool isNewPurchase)
		{
			PurchasedItem = item;
			IsNewPurchase = isNewPurchase;
		}
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem;
		public PurchaseFailureReason Reason;

		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason)
		{
			PurchasedItem = item;
			Reason = reason;
		}
	}
}
