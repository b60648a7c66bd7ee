using System;
using System.Collections.Generic;

/// <summary>
/// One category's items, owned or for sale, with the parallel per-copy data.
/// </summary>
[Serializable]
public class InventoryBag
{
	public InventoryItem[] items;
	public ItemData[] itemData;
	/// <summary>
	/// Set once the server's list for this bag has arrived.
	/// </summary>
	public bool isLoaded;

	public InventoryBag() : this(0)
	{
	}

	public InventoryBag(int len)
	{
		items = new InventoryItem[len];
		itemData = new ItemData[len];
	}

	/// <summary>
	/// Drops the emptied entries, keeping the order of the others and their data beside them.
	/// </summary>
	public virtual void rebuild()
	{
		List<InventoryItem> keptItems = new List<InventoryItem>(items.Length);
		List<ItemData> keptData = new List<ItemData>(items.Length);
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] != null)
			{
				keptItems.Add(items[i]);
				keptData.Add(i < itemData.Length ? itemData[i] : new ItemData());
			}
		}
		items = keptItems.ToArray();
		itemData = keptData.ToArray();
	}
}
