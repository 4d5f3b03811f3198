// Stand-in for Unibill: Unibiller, a billing service that answers unpaid (a purchase is declined, a restore finds nothing) unless a test recorded a purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

	private static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
	private static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

	public static bool Initialised { get; private set; }

	public static UnibillError[] Errors { get; private set; } = new UnibillError[0];

	// The store's products: those a test recorded a purchase of.
	public static PurchasableItem[] AllNonConsumablePurchasableItems
	{
		get { return items.Values.ToArray(); }
	}

	public static void Initialise()
	{
		Log("Initialise");
		ServiceAnswers.Later(() =>
		{
			Initialised = true;
			if (onBillerReady != null)
			{
				onBillerReady(UnibillState.SUCCESS);
			}
		});
	}

	// Succeeds only for an id a test recorded a purchase of; otherwise the payment is declined.
	public static void initiatePurchase(string id)
	{
		Log("initiatePurchase: " + id);
		ServiceAnswers.Later(() =>
		{
			PurchasableItem item;
			if (items.TryGetValue(id, out item) && GetPurchaseCount(item) > 0)
			{
				if (onPurchaseCompleteEvent != null)
				{
					onPurchaseCompleteEvent(new PurchaseEvent(item));
				}
			}
			else if (onPurchaseFailed != null)
			{
				onPurchaseFailed(new PurchaseFailedEvent(item ?? new PurchasableItem(id), PurchaseFailureReason.PaymentDeclined));
			}
		});
	}

	// Each recorded purchase comes back as a completed purchase, then the restore ends.
	public static void restoreTransactions()
	{
		Log("restoreTransactions");
		ServiceAnswers.Later(() =>
		{
			foreach (PurchasableItem item in items.Values.Where(i => GetPurchaseCount(i) > 0).ToList())
			{
				if (onPurchaseCompleteEvent != null)
				{
					onPurchaseCompleteEvent(new PurchaseEvent(item));
				}
			}
			if (onTransactionsRestored != null)
			{
				onTransactionsRestored(true);
			}
		});
	}

	public static int GetPurchaseCount(PurchasableItem item)
	{
		int count;
		return purchaseCounts.TryGetValue(item.Id, out count) ? count : 0;
	}

	// Stand-in only, for tests: the store records a paid purchase of id, so a restore finds it and
	// initiatePurchase(id) succeeds. Nothing in the game or the player calls this.
	public static void TestRecordPurchase(string id)
	{
		if (!items.ContainsKey(id))
		{
			items[id] = new PurchasableItem(id);
		}
		int count;
		purchaseCounts.TryGetValue(id, out count);
		purchaseCounts[id] = count + 1;
	}

	private static void Log(string call)
	{
		Debug.Log("Unibiller." + call);
	}
}
