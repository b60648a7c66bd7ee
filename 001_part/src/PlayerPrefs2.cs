using System;
using UnityEngine;

/// <summary>
/// The game's preference store: the same calls as the engine's PlayerPrefs, kept through it. A
/// null key or value is treated as empty, so a missing config name or text never throws.
/// </summary>
[Serializable]
public class PlayerPrefs2
{
	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}

	public static int GetInt(string key, int defaultValue)
	{
		if (string.IsNullOrEmpty(key))
			return defaultValue;
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		if (string.IsNullOrEmpty(key))
			return;
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key)
	{
		return GetFloat(key, 0f);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		if (string.IsNullOrEmpty(key))
			return defaultValue;
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetFloat(string key, float value)
	{
		if (string.IsNullOrEmpty(key))
			return;
		PlayerPrefs.SetFloat(key, value);
	}

	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public static string GetString(string key, string defaultValue)
	{
		if (string.IsNullOrEmpty(key))
			return defaultValue;
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		if (string.IsNullOrEmpty(key))
			return;
		PlayerPrefs.SetString(key, value ?? string.Empty);
	}

	public static bool HasKey(string key)
	{
		return !string.IsNullOrEmpty(key) && PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		if (string.IsNullOrEmpty(key))
			return;
		PlayerPrefs.DeleteKey(key);
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
