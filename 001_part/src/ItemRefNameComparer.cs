using System;
using System.Collections.Generic;

/// <summary>
/// Orders item references by name, A to Z; unnamed ones come first.
/// </summary>
public class ItemRefNameComparer : IComparer<ItemReference>
{
	public virtual int Compare(ItemReference x, ItemReference y)
	{
		return string.Compare(x == null ? null : x.itemName, y == null ? null : y.itemName, StringComparison.OrdinalIgnoreCase);
	}
}
