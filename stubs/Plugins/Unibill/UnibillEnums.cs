// Stand-in for Unibill: UnibillState, UnibillError and PurchaseFailureReason (the members the game uses, plus the ones the stand-in answers with).
public enum UnibillState
{
	SUCCESS,
	UNIBILL_INITIALISATION_FAILED,
}

public enum UnibillError
{
	ITEM_ALREADY_OWNED,
	UNIBILL_BILLING_UNAVAILABLE,
	GOOGLEPLAY_BILLING_UNAVAILABLE,
	ERROR_CONFIG_PLAY,
	ERROR_CONFIG_IOS,
	JSON_INVALID,
	TRANSACTIONS_UNAVAILABLE,
	ASYNC_ERROR,
}

public enum PurchaseFailureReason
{
	CustomerCancelled,
	PaymentDeclined,
}
