using System;
using System.Collections.Generic;

/// <summary>
/// Orders item references by name, Z to A.
/// </summary>
public class ItemRefNameReverseComparer : IComparer<ItemReference>
{
	public virtual int Compare(ItemReference x, ItemReference y)
	{
		return string.Compare(y == null ? null : y.itemName, x == null ? null : x.itemName, StringComparison.OrdinalIgnoreCase);
	}
}
