/// <summary>
/// None is 0; the levels rise in the order Low, Medium, High.
/// </summary>
public enum NetworkThrottleMode
{
	None,
	Low,
	Medium,
	High
}
