/// <summary>
/// Item list order; kept as an int under the "InventorySortType" preference, so the order is fixed.
/// </summary>
public enum ItemSortType
{
	Date,
	Alphabetical,
	Rarity
}
