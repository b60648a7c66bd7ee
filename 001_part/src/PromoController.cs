using System;
using UnityEngine;

/// <summary>
/// The promotions the master server offers (command 47).
/// </summary>
public static class PromoController
{
	public static Promotion[] items = new Promotion[0];
	public static Promotion featured1;
	public static Promotion featured2;
	public static Promotion featured4;
	/// <summary>
	/// The promotion tagged "featured3".
	/// </summary>
	public static Promotion valuePack;

	public static Promotion getPromotion(int promoID)
	{
		foreach (Promotion promotion in items)
		{
			if (promotion != null && promotion.id == promoID)
			{
				return promotion;
			}
		}
		return null;
	}

	/// <summary>
	/// Byte n, n x {Int32 promoID, Str tag, Float discount, Float secondsLeft (-1 none), item record}.
	/// </summary>
	public static void receivedPromoData(BinaryStream b)
	{
		Promotion[] promotions = new Promotion[b.ReadByte()];
		featured1 = featured2 = featured4 = valuePack = null;
		for (int i = 0; i < promotions.Length; i++)
		{
			Promotion promotion = new Promotion();
			promotion.id = b.ReadInt32();
			promotion.tag = b.ReadString();
			promotion.discount = b.ReadFloat();
			float secondsLeft = b.ReadFloat();
			promotion.expiration = secondsLeft < 0 ? -1 : Time.time + secondsLeft;
			promotion.item = new InventoryItem(b);
			promotion.item.promoID = promotion.id;
			promotions[i] = promotion;
			switch (promotion.tag.ToLower())
			{
				case "featured1":
					featured1 = promotion;
					break;
				case "featured2":
					featured2 = promotion;
					break;
				case "featured3":
					valuePack = promotion;
					break;
				case "featured4":
					featured4 = promotion;
					break;
			}
		}
		items = promotions;
	}
}
