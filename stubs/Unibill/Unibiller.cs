// Stand-in for Unibiller (Unibill billing): it initialises, knows no owned items, and answers every purchase and restore as failed, on the next frame.
using System;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id { get; private set; }

	public PurchasableItem(string id) { Id = id; }
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	/// <summary>Never raised: nothing is ever bought or restored here.</summary>
	public static event Action<Unibill.PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	public static bool Initialised { get; private set; }

	public static void Initialise()
	{
		Engine.AnswerNextFrame(() =>
		{
			Initialised = true;
			if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
		});
	}

	/// <summary>No purchase is ever paid here: the store answers that it failed.</summary>
	public static void initiatePurchase(string purchasableId, string developerPayload = "")
	{
		Engine.AnswerNextFrame(() =>
		{
			if (onPurchaseFailed != null) onPurchaseFailed(new PurchasableItem(purchasableId));
		});
	}

	/// <summary>There is nothing to restore: no purchase event, then a failed restore.</summary>
	public static void restoreTransactions()
	{
		Engine.AnswerNextFrame(() =>
		{
			if (onTransactionsRestored != null) onTransactionsRestored(false);
		});
	}
}
