/*
 * Base component for store-specific purchase handling: every purchase method is an empty virtual
 * hook for subclasses to override. The state and IAPString fields are public, and state starts as
 * Idle.
 */
using UnityEngine;

public abstract class NorvitiaPlatformMonobehaviour : MonoBehaviour
{
	public enum PurchaseState
	{
		Purchasing,
		Restoring,
		Idle,
		RetrieveProducts		
	}
	public PurchaseState state = PurchaseState.Idle;
	public string IAPString = string.Empty;

	public void Awake()
	{
		// Keeps the platform object alive across scene loads, since NorvitiaPlatform holds a
		// reference to its component.
		GameObject.DontDestroyOnLoad(gameObject);
	}

	//---------------

	public virtual void RetrieveProducts()
	{		
	}

	//---------------
	
	public virtual void EnableIAPEvents()
	{
	}

	//---------------

	public virtual void DisableIAPEvents()
	{
	}

	//-----------------
	
	public virtual void StartIAPurchase(string id)
	{
	}

	//-----------------
	
	public virtual void RestorePurchases()
	{
	}

	//----------------
	
	protected virtual void FinishPurchase()
	{
	}

	//----------------
	
	protected virtual void PurchaseSuccessful(bool restoring)
	{
	}
}
