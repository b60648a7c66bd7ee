using System;
using UnityEngine;

/// <summary>
/// An item on offer: its tag ("featured1".."featured4"; "featured3" is the value pack), discount
/// and end time.
/// </summary>
[Serializable]
public class Promotion
{
	public int id;
	public string tag = string.Empty;
	/// <summary>
	/// A fraction of the price, 0.25 for a quarter off.
	/// </summary>
	public float discount;
	/// <summary>
	/// The game time the offer ends at; -1 when it does not end.
	/// </summary>
	public float expiration = -1;
	/// <summary>
	/// Art of the promotion itself; the menus fall back to the item's image while it is empty.
	/// </summary>
	public Texture image;
	/// <summary>
	/// The promotion's own copy of the item, carrying the promotion id.
	/// </summary>
	public InventoryItem item;

	/// <summary>
	/// Asks for the item's thumbnail unless it is already there.
	/// </summary>
	public virtual void loadThumb()
	{
		if (item == null)
		{
			return;
		}
		if (!item.image || (InventoryController.theInstance && InventoryController.theInstance.genericItem && item.image == InventoryController.theInstance.genericItem.image))
		{
			InventoryController.downloadThumb(item);
		}
	}
}
