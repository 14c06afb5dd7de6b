/// <summary>
/// Cancelable alert type that adds nothing to AlertCancelable's title and message handling.
/// </summary>
public class AlertNotEnoughCoins : AlertCancelable {
	
}
