using System;
using UnityEngine;

/// <summary>
/// What the menus show of one item: its id, name, type, tier, count, thumbnail and prices. A null
/// itemName means the item's info has not arrived yet. Reward entries that are not items carry a
/// negative id: -2 coins, -3 honors, -4 xp (the amount is in coins, honors or count).
/// </summary>
[Serializable]
public class ItemReference
{
	public int itemID = -1;
	public string itemName;
	public string objectName;
	public ItemType type = ItemType.Undefined;
	public int tier;
	public int count;
	public Texture2D thumbnail;
	public ItemWeaponType weaponType;
	public bool sellable;
	public bool rentable;
	public int coins;
	public int honors;
	/// <summary>
	/// The promotion the item is offered under; -1 for none.
	/// </summary>
	public int promoID = -1;
	public int rarity;

	public ItemReference()
	{
	}

	public ItemReference(string title, int itemID, string objectName, ItemType type, int tier, int count, Texture2D image, ItemWeaponType weaponType, bool sellable, bool rentable)
	{
		itemName = title;
		this.itemID = itemID;
		this.objectName = objectName;
		this.type = type;
		this.tier = tier;
		this.count = count;
		thumbnail = image;
		this.weaponType = weaponType;
		this.sellable = sellable;
		this.rentable = rentable;
	}

	public static ItemReference NewFromCoins(int coins)
	{
		ItemReference reward = new ItemReference();
		reward.itemID = -2;
		reward.coins = coins;
		return reward;
	}

	public static ItemReference NewFromHonors(int honors)
	{
		ItemReference reward = new ItemReference();
		reward.itemID = -3;
		reward.honors = honors;
		return reward;
	}

	public static ItemReference NewFromXP(int xp)
	{
		ItemReference reward = new ItemReference();
		reward.itemID = -4;
		reward.count = xp;
		return reward;
	}

	public virtual bool IsWeapon()
	{
		return type == ItemType.PrimaryWeapon || type == ItemType.SecondaryItem;
	}

	/// <summary>
	/// Clothing and the team characters: what the character wears.
	/// </summary>
	public virtual bool IsGear()
	{
		switch (type)
		{
			case ItemType.Skin:
			case ItemType.EyeWear:
			case ItemType.Shirt:
			case ItemType.Hands:
			case ItemType.Foot:
			case ItemType.Mask:
			case ItemType.HeadGear:
			case ItemType.Vest:
			case ItemType.Wrist:
			case ItemType.Legs:
			case ItemType.BackPack:
			case ItemType.WebGear:
			case ItemType.Belts:
			case ItemType.BlueCharacter:
			case ItemType.RedCharacter:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Things used up or opened: consumables, boosts, spawnables and mystery boxes.
	/// </summary>
	public virtual bool IsItem()
	{
		return type == ItemType.Consumable || type == ItemType.AddOn || type == ItemType.Spawnable || type == ItemType.MysteryBox;
	}

	public virtual bool IsVehicle()
	{
		return type >= ItemType.Tank && type <= ItemType.Artillery;
	}

	/// <summary>
	/// A chattel: coins, honors or xp won as if they were an item.
	/// </summary>
	public virtual bool IsCHX()
	{
		return itemID <= -2;
	}
}
