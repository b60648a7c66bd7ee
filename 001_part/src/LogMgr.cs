// LogCategory is LogMgr.LogCategory: callers write it unqualified, and ClientScript also aliases it
// by its nested name, so the one enum is brought into every file by this using.
global using static LogMgr;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's log. Messages go to the engine's Debug log, tagged with their category. Categories
/// listed in the GAME_LOG_MUTE environment variable (comma-separated names, for example
/// "Items,GUI") drop their plain messages; their warnings and errors are always written.
/// </summary>
[Serializable]
public class LogMgr
{
	public enum LogCategory
	{
		All,
		Asset,
		Connection,
		Default,
		Download,
		Error,
		GUI,
		GameMode,
		General,
		Important,
		Initialization,
		InputMapping,
		InventoryMN,
		Items,
		Menu,
		NETWORK,
		Network,
		NetworkAndGFX,
		Networking,
		OtherMN,
		PREFAB,
		ServerQuery,
		Status,
		UI,
		Unknown,
		kGUINavigable
	}

	[NonSerialized]
	private static HashSet<LogCategory> mutedCategories;

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void Log(LogCategory category, object message)
	{
		if (IsMuted(category))
			return;
		Debug.Log(Format(category, message));
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogWarning(LogCategory category, object message)
	{
		Debug.LogWarning(Format(category, message));
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	public static void LogError(LogCategory category, object message)
	{
		Debug.LogError(Format(category, message));
	}

	/// <summary>
	/// Turns the plain messages of one category on or off for the rest of the run.
	/// </summary>
	public static void SetMuted(LogCategory category, bool muted)
	{
		LoadMutedCategories();
		if (muted)
			mutedCategories.Add(category);
		else
			mutedCategories.Remove(category);
	}

	public static bool IsMuted(LogCategory category)
	{
		LoadMutedCategories();
		return mutedCategories.Contains(category);
	}

	private static void LoadMutedCategories()
	{
		if (mutedCategories != null)
			return;
		mutedCategories = new HashSet<LogCategory>();
		string setting = Environment.GetEnvironmentVariable("GAME_LOG_MUTE");
		if (string.IsNullOrEmpty(setting))
			return;
		foreach (string name in setting.Split(','))
		{
			LogCategory category;
			if (Enum.TryParse(name.Trim(), false, out category))
				mutedCategories.Add(category);
		}
	}

	private static string Format(LogCategory category, object message)
	{
		return "[" + category + "] " + message;
	}
}
