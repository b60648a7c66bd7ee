/// <summary>
/// How an item is bought; sent to the master server as a byte, so the order is fixed.
/// </summary>
public enum BuyMethod
{
	Permanent,
	DayRental,
	WeekRental,
	MonthRental
}
