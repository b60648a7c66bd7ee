/// <summary>
/// The buy window (WindowManager.BuyWindow); the code names only the answer it gives.
/// </summary>
public class BuyDialog
{
	/// <summary>
	/// Called when the player confirms: the item, whether it is rented and for which of the offered
	/// durations, how many, and whether coins pay for it.
	/// </summary>
	public delegate void OnBuy(ItemReference item, bool rent, int durationOption, int quantity, bool useCoins);
}
