/// <summary>
/// None is 0; the levels rise in the order Low, Medium, High.
/// </summary>
public enum NetworkThrottleMode
{
	None,
	Low,
	Medium,
	High,
	// Other names the code uses for the same four levels.
	NONE = None,
	NoThrottling = None,
	LOW = Low,
	HIGH = Medium,
	INSANE = High,
	MobileDataConnection = High
}
