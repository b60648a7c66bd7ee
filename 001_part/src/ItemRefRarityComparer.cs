using System.Collections.Generic;

/// <summary>
/// Orders item references by rarity, lowest first.
/// </summary>
public class ItemRefRarityComparer : IComparer<ItemReference>
{
	public virtual int Compare(ItemReference x, ItemReference y)
	{
		return (x == null ? -1 : x.rarity).CompareTo(y == null ? -1 : y.rarity);
	}
}
