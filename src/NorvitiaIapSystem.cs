/*
 * Drives in-app purchases and restores through Unibiller and reports outcomes to the game's buy,
 * pack and message box behaviours. Instance lazily creates one shared object; Setup attaches
 * handlers and starts Unibiller, and onBillerReady sets billingSuccess, which BuyItem and
 * RestoreItems check before calling the store. customerRequestedPurchase, customerRequestedRestore
 * and didUnlockPurchase carry state from those calls to the asynchronous purchase, failure and
 * restore callbacks, deciding whether a success counts as a restore and whether a message is
 * shown. Most paths end in FinishPurchase, which clears the purchase flag and tells the buy
 * behaviour the flow is over.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class NorvitiaIapSystem
{
	/// <summary>
	/// Set by RestoreItems and cleared by the silent restore and by onTransactionsRestored; a
	/// restore ends with a message only while it is true.
	/// </summary>
	public bool customerRequestedRestore 		= false;
	/// <summary>
	/// True from BuyItem until FinishPurchase; onPurchased passes its negation as the restoring
	/// flag, so purchases arriving without it count as restored.
	/// </summary>
	public bool customerRequestedPurchase 		= false;
	/// <summary>
	/// Reset before each restore and set by a purchase or an already-owned result;
	/// onTransactionsRestored uses it to pick the complete or none message.
	/// </summary>
	public bool didUnlockPurchase 				= false;

	/// <summary>
	/// Set only in onBillerReady, so buys and restores before the biller reports ready take the
	/// failure branch.
	/// </summary>
	bool billingSuccess;

	static NorvitiaIapSystem s_Instance = null;
	
	public static NorvitiaIapSystem Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new NorvitiaIapSystem();
			
			return s_Instance;
		}
	}

	public void Setup(NorvitiaPlatform platform)
	{
		// On PC no handlers are attached and Unibiller is not initialised, so billingSuccess stays
		// false.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC)
			return;

		// Handlers are attached before Initialise so the ready callback has a listener; each
		// further Setup call would attach them again.
		Unibiller.onBillerReady += onBillerReady;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
		Unibiller.onPurchaseFailed += onFailed;
		Unibiller.onPurchaseCompleteEvent += onPurchased;

		Unibiller.Initialise();
	}

	public void BuyItem(string id)
	{
		if(billingSuccess)
		{
			StandaloneChecks();

			customerRequestedPurchase = true;

			Unibiller.initiatePurchase(id);
		}
		else
		{
			// The suffix comes from the newest Unibiller error, e.g. ": " plus the error name, and
			// is empty when none is recorded.
			string tmp = HasAnyErrors() ? ": " + GetLastError().ToString() : string.Empty;
			
			if (HasAnyErrors() && GetLastError() == UnibillError.ITEM_ALREADY_OWNED)
			{
				didUnlockPurchase = true;
				// customerRequestedPurchase is not set on this path, so restoring is true unless
				// an earlier purchase is still pending.
				PurchaseSuccessful(!customerRequestedPurchase);
				return;
			}
			else if (HasAnyErrors() && GetLastError() == UnibillError.UNIBILL_BILLING_UNAVAILABLE)
			{
				tmp = " Check if In-App Purchases are Restricted/Disabled in Settings.";
			}

			FinishPurchase();

			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
			                                               Globals.TextManager.GetText("purchase failed") + tmp,
			                                               Globals.TextManager.GetText("OK"),
			                                               string.Empty, string.Empty, ClosedMessageBox, false);
		}
	}

	public void RestoreItems()
	{
		if(billingSuccess)
		{
			StandaloneChecks();

			didUnlockPurchase = false;

			customerRequestedRestore = true;
			
			Unibiller.restoreTransactions();
		}
		else
		{
			string tmp = HasAnyErrors() ? ": " + GetLastError().ToString() : string.Empty;

			if (HasAnyErrors() && GetLastError() == UnibillError.UNIBILL_BILLING_UNAVAILABLE)
			{
				tmp = " Check if In-App Purchases are Restricted/Disabled in Settings.";
			}

			FinishPurchase();

			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
			                                               Globals.TextManager.GetText("restore failed") + tmp,
			                                               Globals.TextManager.GetText("OK"),
			                                               string.Empty, string.Empty, ClosedMessageBox, false);
		}
	}

	public void SilentRestoreItems()
	{
        // Clearing customerRequestedRestore keeps onTransactionsRestored from showing a message
        // for this restore.
        didUnlockPurchase = false;
		customerRequestedRestore = false;
        Unibiller.restoreTransactions();
	}

	void StandaloneChecks()
	{
	}

	public void ClosedMessageBox(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
	}

	public void UpdatePrices()
	{
		// Update iap prices
		if (Unibiller.Initialised && Unibiller.AllNonConsumablePurchasableItems != null && SceneMain.Instance != null &&
				SceneMain.Instance.ThePacksBehaviour != null)
		{
			foreach (PurchasableItem item in Unibiller.AllNonConsumablePurchasableItems)
			{
				if (item != null)
				{
					PackDataGroup dynamicPackGroup = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(item.Id);

					// The price drops ",00" and ".00" wherever they occur, e.g. "$2.00" becomes
					// "$2" and "€1,00" becomes "€1".
					if (dynamicPackGroup != null && !string.IsNullOrEmpty(item.localizedPriceString))
						dynamicPackGroup.Price = item.localizedPriceString.Replace(",00", "").Replace(".00", "");
				}
			}
		}
	}

	public void UpdatePurchasedItems()
	{
		// Update the database of purchased items
		if (Unibiller.Initialised && Unibiller.AllNonConsumablePurchasableItems != null && SceneMain.Instance != null &&
				SceneMain.Instance.ThePacksBehaviour != null)
		{
			foreach (PurchasableItem item in Unibiller.AllNonConsumablePurchasableItems)
			{
				if (item != null && Unibiller.GetPurchaseCount(item) > 0)
				{
					PackDataGroup groupWithItem = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(item.Id);
					
					// The IsBought check keeps packs from being marked as purchased again on every
					// restore.
					if(groupWithItem != null && !groupWithItem.IsBought)
						SceneMain.Instance.TheBuyBehaviour.PurchasedPack(groupWithItem);
				}
			}
		}
	}

	void FinishPurchase()
	{
		customerRequestedPurchase = false;

		if (SceneMain.Instance != null && SceneMain.Instance.TheBuyBehaviour != null)
			SceneMain.Instance.TheBuyBehaviour.FinishThePurchase();
	}

	void PurchaseSuccessful(bool restoring)
	{
		// Mark puzzle and items as purchased
		if (SceneMain.Instance != null && SceneMain.Instance.TheBuyBehaviour != null)
			SceneMain.Instance.TheBuyBehaviour.PurchaseWasSuccessful(restoring);

		FinishPurchase();
	}

	// What is the error?
	bool HasAnyErrors()
	{
		// An empty array has upper bound -1, so this is true only when at least one error is
		// recorded.
		if (Unibiller.Errors != null && Unibiller.Errors.GetUpperBound(0) >= 0)
		{
			return true;
		}
				
		return false;
	}

	/// <summary>
	/// Returns the newest error; call only after HasAnyErrors is true, since an empty array would
	/// be indexed at -1.
	/// </summary>
	UnibillError GetLastError()
	{
		return Unibiller.Errors[Unibiller.Errors.GetUpperBound(0)];
	}

	void onBillerReady(UnibillState state)
	{
		Debug.Log("onBillerReady:" + state);
		billingSuccess = (state != UnibillState.UNIBILL_INITIALISATION_FAILED);

		if (billingSuccess)
		{
			UpdatePrices();

			// Has bought items via iap?
			if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
			    NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry ||
			    NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
			    NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung ||
			    NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal)
			{
				// On these store platforms earlier purchases are restored at startup without any
				// message.
				SilentRestoreItems();
			}
		}
		else
		{
			if (HasAnyErrors())
			{
				UnibillError lastError = GetLastError();
				
				// These availability and configuration errors are not sent to the crash log; any
				// other initialisation error is.
				if (lastError != UnibillError.GOOGLEPLAY_BILLING_UNAVAILABLE &&
				    lastError != UnibillError.UNIBILL_BILLING_UNAVAILABLE && 
				    lastError != UnibillError.ERROR_CONFIG_PLAY &&
				    lastError != UnibillError.ERROR_CONFIG_IOS &&
				    lastError != UnibillError.JSON_INVALID)
				{
					NorvitiaExceptionHandler.Instance.CrashLog(lastError.ToString(), "onBillerReady FAILED", string.Empty);
				}
			}
		}
	}

	void onTransactionsRestored(bool success)
	{
		Debug.Log("Transactions restored.");

		// Packs are synced with Unibiller purchase counts whether or not the restore reported
		// success.
		UpdatePurchasedItems();

		// Dont show a message when not restoring
		if (customerRequestedRestore)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
			                                               Globals.TextManager.GetText(didUnlockPurchase ? "restore complete" : "restore none"),
			                                               Globals.TextManager.GetText("OK"),
			                                               string.Empty, string.Empty, ClosedMessageBox, false);
		}

		customerRequestedRestore = false;
		FinishPurchase();
	}

	void onPurchased(PurchaseEvent e)
	{
		Debug.Log("Purchase OK: " + e.PurchasedItem.Id);

		didUnlockPurchase = true;
		// A user purchase passes restoring false; a purchase event while customerRequestedPurchase
		// is false, such as during a restore, passes true.
		PurchaseSuccessful(!customerRequestedPurchase);

		// Analytics
		UnityAnalytics.Transaction(e.PurchasedItem.Id, e.PurchasedItem.priceInLocalCurrency, e.PurchasedItem.isoCurrencySymbol, null, null);
	}

	void onFailed(PurchaseFailedEvent e)
    {
        if(e.Reason == PurchaseFailureReason.CustomerCancelled)
		{
			Debug.Log("Purchase cancelled: " + e.PurchasedItem.Id);
			FinishPurchase();
			return;
		}

		Debug.Log("Purchase failed: " + e.PurchasedItem.Id + ", " + e.Reason);

		// Failures not started by BuyItem show no message and only reset the flow.
		if (customerRequestedPurchase)
		{
            string tmp = HasAnyErrors() ? ": " + GetLastError().ToString() : string.Empty;

			if (HasAnyErrors())
			{
				// Cancel/Error/No internet
				if (GetLastError() == UnibillError.TRANSACTIONS_UNAVAILABLE ||
				    GetLastError() == UnibillError.ASYNC_ERROR)
				{
					FinishPurchase();
					return;
				}
			}

			if (HasAnyErrors() && GetLastError() == UnibillError.ITEM_ALREADY_OWNED)
			{
				didUnlockPurchase = true;
				// customerRequestedPurchase is still true here, so an already-owned item is
				// reported as a normal purchase, not a restore.
				PurchaseSuccessful(!customerRequestedPurchase);
				return;
			}
			else if (HasAnyErrors() && GetLastError() == UnibillError.UNIBILL_BILLING_UNAVAILABLE)
			{
				tmp = " Check if In-App Purchases are Restricted/Disabled in Settings.";
			}

			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
			                                               Globals.TextManager.GetText("PURCHASE FAILED") + tmp,
			                                               Globals.TextManager.GetText("OK"),
			                                               string.Empty, string.Empty, ClosedMessageBox, false);
		}

		customerRequestedPurchase = false;
		FinishPurchase();
    }
}
