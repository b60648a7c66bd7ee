using System;

/// <summary>
/// What the player holds of one owned copy of an item, kept parallel to its InventoryItem in a bag
/// or an equipment slot.
/// </summary>
[Serializable]
public class ItemData
{
	/// <summary>
	/// How many of the item the player owns; a single copy unless the server says otherwise.
	/// </summary>
	public int count = 1;
	/// <summary>
	/// The tier the item has been upgraded to.
	/// </summary>
	public int level;
	public string variation = string.Empty;
	/// <summary>
	/// Seconds left on a rental; -1 means the item is not a rental.
	/// </summary>
	public float expiration = -1;
	/// <summary>
	/// Seconds until the item can be used again.
	/// </summary>
	public float coolDownTimer;

	public ItemData()
	{
	}
}
