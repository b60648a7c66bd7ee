using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Prices and rewards that the master server sets (command 46, or 15 on a game server): unlocks,
/// upgrades, resale, the value pack and the xp and honors a match pays.
/// </summary>
public static class RewardController
{
	/// <summary>
	/// When set, a day's rental costs no honors.
	/// </summary>
	public static bool freeRentals;
	/// <summary>
	/// The share of an item's honor price paid back when it is sold.
	/// </summary>
	public static float honorSellRatio;

	public static int unlockWeaponCoins;
	public static int unlockWeaponHonors;
	public static int unlockArenaCoins;
	public static int unlockArenaHonors;
	/// <summary>
	/// The price of one upgrade step.
	/// </summary>
	public static int upgradeWeaponCoins;
	public static int upgradeWeaponHonors;

	/// <summary>
	/// The coin amount of the value pack.
	/// </summary>
	public static int valuePackCoins;
	/// <summary>
	/// The value pack on sale now, and the one the player last bought (command 63).
	/// </summary>
	public static int valuePackVersion;
	public static int playerValuePackVersion;

	public static int coinsPerLevel;
	public static int honorsPerLevel;
	public static int honorsPerKill;
	public static int honorsHeadKill;
	public static int honorsKnifeKill;
	public static int honorsPerAssistedKill;
	public static float honorsMultiplier = 1;
	public static int xpPerKill;
	public static int xpHeadKill;
	public static int xpKnifeKill;
	public static int xpPerAssistedKill;
	public static float xpMultiplier = 1;
	/// <summary>
	/// Honors (and xp) per point of damage done to vehicles.
	/// </summary>
	public static float operableDamageHonors;

	/// <summary>
	/// Upgrades are paid in coins when they have no honor price.
	/// </summary>
	public static bool showUpgradeCoins()
	{
		return upgradeWeaponHonors <= 0;
	}

	/// <summary>
	/// The coin price of upgrading to the given tier, one step's price per tier.
	/// </summary>
	public static int getUpgradePrice(int tier)
	{
		return upgradeWeaponCoins * Mathf.Max(1, tier);
	}

	/// <summary>
	/// The value pack can be bought once per version.
	/// </summary>
	public static bool isValuePackAvailable()
	{
		return playerValuePackVersion < valuePackVersion;
	}

	/// <summary>
	/// Int16 n, n x {Str name, Float value}; each name is one of the fields above. Unknown names are
	/// skipped.
	/// </summary>
	public static void receivedRewardData(BinaryStream b)
	{
		int count = b.ReadInt16();
		for (int i = 0; i < count; i++)
		{
			string name = b.ReadString();
			float value = b.ReadFloat();
			FieldInfo field = typeof(RewardController).GetField(name, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
			{
				LogMgr.LogWarning("Unknown reward setting: " + name);
			}
			else if (field.FieldType == typeof(bool))
			{
				field.SetValue(null, value != 0);
			}
			else if (field.FieldType == typeof(int))
			{
				field.SetValue(null, Mathf.RoundToInt(value));
			}
			else
			{
				field.SetValue(null, value);
			}
		}
	}
}
