using System;

/// <summary>
/// One step of an unlock table: the item and the player level it unlocks at.
/// </summary>
[Serializable]
public class ItemProgression
{
	public int level;
	public InventoryItem item;

	public ItemProgression(InventoryItem item, int level)
	{
		this.item = item;
		this.level = level;
	}
}
