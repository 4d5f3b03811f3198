// Stand-in for Unibill: PurchaseEvent and PurchaseFailedEvent, the arguments of the purchase events.
public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }

	internal PurchaseEvent(PurchasableItem item)
	{
		PurchasedItem = item;
	}
}

public class PurchaseFailedEvent
{
	public PurchasableItem PurchasedItem { get; private set; }
	public PurchaseFailureReason Reason { get; private set; }

	internal PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason)
	{
		PurchasedItem = item;
		Reason = reason;
	}
}
