using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Levels, unlock tables, arenas and the player's unlock progress, as the master server sends them
/// (commands 43, 44 and 45).
/// </summary>
public static class ProgressionController
{
	/// <summary>
	/// How many levels make one matchmaking pool.
	/// </summary>
	public const int poolSize = 5;

	/// <summary>
	/// The xp at which each level starts; levels[0] is level 1.
	/// </summary>
	public static int[] levels;
	public static ArenaProgression[] arenaProgression;
	/// <summary>
	/// How many arenas the player has unlocked.
	/// </summary>
	public static int arenaProgress;

	public static ItemProgression[] assaultProgression;
	public static ItemProgression[] supportProgression;
	public static ItemProgression[] sniperProgression;
	public static ItemProgression[] meleeProgression;
	public static ItemProgression[] secondaryProgression;
	public static ItemProgression[] armorProgression1;
	public static ItemProgression[] helmetProgression1;

	private static Dictionary<ProgressionType, ItemProgression[]> progressions = new Dictionary<ProgressionType, ItemProgression[]>();
	private static Dictionary<ProgressionType, int> progress = new Dictionary<ProgressionType, int>();

	/// <summary>
	/// Level 1 below the second threshold, up to the number of levels; 1 before the table arrives.
	/// </summary>
	public static int getLevel(int xp)
	{
		if (levels == null || levels.Length == 0)
		{
			return 1;
		}
		int level = 0;
		while (level < levels.Length && xp >= levels[level])
		{
			level++;
		}
		return Mathf.Max(1, level);
	}

	/// <summary>
	/// The xp at which a level starts; past the last level this is the last level's xp.
	/// </summary>
	public static int getLevelXP(int level)
	{
		if (levels == null || levels.Length == 0)
		{
			return 0;
		}
		return levels[Mathf.Clamp(level - 1, 0, levels.Length - 1)];
	}

	public static int getPool(int level)
	{
		return level / poolSize;
	}

	/// <summary>
	/// The highest level in the same pool, capped at the last level.
	/// </summary>
	public static int getPoolTop(int level)
	{
		int top = (getPool(level) + 1) * poolSize - 1;
		if (levels != null && levels.Length > 0 && top > levels.Length)
		{
			top = levels.Length;
		}
		return top;
	}

	public static int getProgress(ProgressionType type)
	{
		int value;
		return progress.TryGetValue(type, out value) ? value : 0;
	}

	/// <summary>
	/// An empty table for a type the server did not send.
	/// </summary>
	public static ItemProgression[] getProgression(ProgressionType type)
	{
		ItemProgression[] table;
		return progressions.TryGetValue(type, out table) ? table : new ItemProgression[0];
	}

	public static ArenaProgression[] getArenaProgression()
	{
		return arenaProgression;
	}

	public static ArenaProgression getArena(int arenaID)
	{
		int index = getArenaIndex(arenaID);
		return index == -1 ? null : arenaProgression[index];
	}

	public static int getArenaIndex(int arenaID)
	{
		if (arenaProgression == null)
		{
			return -1;
		}
		for (int i = 0; i < arenaProgression.Length; i++)
		{
			if (arenaProgression[i] != null && arenaProgression[i].id == arenaID)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Fetches an arena's thumbnail (folder "thumbs/") or screen shot (any other folder) and hands it
	/// to the menus when it arrives.
	/// </summary>
	public static void downloadMapScreens(int arenaIndex, int arenaID, string folder, string file, int version)
	{
		if (arenaProgression == null || arenaIndex < 0 || arenaIndex >= arenaProgression.Length || string.IsNullOrEmpty(file))
		{
			return;
		}
		ArenaProgression arena = arenaProgression[arenaIndex];
		bool isThumb = folder == "thumbs/";
		DynamicAssetController.theInstance.downloadThumb(folder + file, version, (int id, Texture texture) =>
		{
			if (!texture)
			{
				return;
			}
			if (isThumb)
			{
				arena.thumbnail = texture;
				NavMenuViewController.OnArenaThumbLoaded(arenaID, texture);
			}
			else
			{
				arena.screen = texture;
				NavMenuViewController.OnArenaScreenLoaded(arenaID, texture);
			}
		});
	}

	/// <summary>
	/// Command 43: Byte n, n x {Byte progressionType, Byte progress}.
	/// </summary>
	public static void receivedPlayerProgress(BinaryStream b)
	{
		int count = b.ReadByte();
		for (int i = 0; i < count; i++)
		{
			ProgressionType type = (ProgressionType)b.ReadByte();
			progress[type] = b.ReadByte();
		}
		arenaProgress = getProgress(ProgressionType.Arena);
		if (InventoryViewController.instance && InventoryViewController.instance.view)
		{
			InventoryViewController.instance.view.OnReceivedProgress();
		}
	}

	/// <summary>
	/// Command 44: Byte n, n x {Int16 id, Str name, Byte level, Str thumbFile, Str screenFile, Byte
	/// version, Byte m, m x Byte gameMode}.
	/// </summary>
	public static void receivedArenas(BinaryStream b)
	{
		Texture generic = InventoryController.theInstance && InventoryController.theInstance.genericItem ? InventoryController.theInstance.genericItem.image : null;
		ArenaProgression[] arenas = new ArenaProgression[b.ReadByte()];
		for (int i = 0; i < arenas.Length; i++)
		{
			ArenaProgression arena = new ArenaProgression();
			arena.id = b.ReadInt16();
			arena.name = b.ReadString();
			arena.level = b.ReadByte();
			arena.thumbFile = b.ReadString();
			arena.screenFile = b.ReadString();
			arena.version = b.ReadByte();
			arena.gameModes = new int[b.ReadByte()];
			for (int j = 0; j < arena.gameModes.Length; j++)
			{
				arena.gameModes[j] = b.ReadByte();
			}
			// Kept from the previous list, so a thumbnail is not fetched again.
			ArenaProgression old = getArena(arena.id);
			arena.thumbnail = old != null ? old.thumbnail : generic;
			arena.screen = old != null ? old.screen : null;
			arenas[i] = arena;
		}
		arenaProgression = arenas;
	}

	/// <summary>
	/// Command 45 (16 on a game server): Int16 n, n x Int32 xp at which level i+1 starts; Byte t, t x
	/// {Byte progressionType, Byte k, k x {Int16 itemID, Byte level}}.
	/// </summary>
	public static void receivedProgressionInfo(BinaryStream b)
	{
		int[] xp = new int[b.ReadInt16()];
		for (int i = 0; i < xp.Length; i++)
		{
			xp[i] = b.ReadInt32();
		}
		levels = xp;
		progressions.Clear();
		int tables = b.ReadByte();
		for (int t = 0; t < tables; t++)
		{
			ProgressionType type = (ProgressionType)b.ReadByte();
			ItemProgression[] table = new ItemProgression[b.ReadByte()];
			for (int i = 0; i < table.Length; i++)
			{
				int id = b.ReadInt16();
				int level = b.ReadByte();
				table[i] = new ItemProgression(getItem(id), level);
			}
			progressions[type] = table;
		}
		assaultProgression = getTable(ProgressionType.Assault);
		supportProgression = getTable(ProgressionType.Support);
		sniperProgression = getTable(ProgressionType.Sniper);
		meleeProgression = getTable(ProgressionType.Melee);
		secondaryProgression = getTable(ProgressionType.Secondary);
		armorProgression1 = getTable(ProgressionType.Armor1);
		helmetProgression1 = getTable(ProgressionType.Helmet1);
	}

	private static ItemProgression[] getTable(ProgressionType type)
	{
		ItemProgression[] table;
		return progressions.TryGetValue(type, out table) ? table : null;
	}

	/// <summary>
	/// The catalogue's entry, so the table shows the item as it loads; an id outside the catalogue
	/// gets a bare item.
	/// </summary>
	private static InventoryItem getItem(int id)
	{
		InventoryItem[] list = InventoryController.itemList;
		if (list != null && id >= 0 && id < list.Length && list[id] != null)
		{
			return list[id];
		}
		return new InventoryItem(id);
	}
}
