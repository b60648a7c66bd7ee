using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The build's number, data addresses and feature switches. The statics are filled from the
/// settings when the class is first touched, so they are ready before any Awake reads them. A
/// setting named N is read from the environment variable GAME_N in upper snake case (textURL is
/// GAME_TEXT_URL, appID is GAME_APP_ID), then from the preference N, then the default below.
/// Booleans take 1/0, true/false, yes/no or on/off; lists are comma-separated.
///
/// The images are editor assets: the component on the features prefab (which GameControllerScript
/// instantiates) hands its inspector textures to the statics when it wakes.
/// </summary>
[Serializable]
public class FeatureManager : MonoBehaviour
{
	// Set once the settings have been read.
	[NonSerialized]
	public static bool isReady;

	// The client's build number, sent as an Int16 with every log-in and compared with the minimum
	// build in the master server's log-in reply. Builds up to 36 used an older reward-data layout
	// (MSConnectionClientSide command 46), so this code base is build 37 or later.
	[NonSerialized]
	public static int build;
	[NonSerialized]
	public static string versionString;
	// 0 and 1 select the two editions of the game (log-in tags, menu tints, app names).
	[NonSerialized]
	public static int appID;

	// Where the data files are downloaded from. Hosts point at this machine.
	[NonSerialized]
	public static string textURL;
	[NonSerialized]
	public static string itemsURL;
	[NonSerialized]
	public static string spawnableDataURL;
	[NonSerialized]
	public static string mysteryBoxDataURL;
	[NonSerialized]
	public static string achievementDataURL;
	[NonSerialized]
	public static string paymentWallURL;
	[NonSerialized]
	public static string boaPaymentURL;

	// Log-in and profile.
	[NonSerialized]
	public static bool emailAsLogin;
	[NonSerialized]
	public static bool loginAndEmail;
	[NonSerialized]
	public static string gamerIDPrefix;

	// Feature switches.
	[NonSerialized]
	public static bool achievements;
	[NonSerialized]
	public static bool antiAirAndArtilleryVehicles;
	[NonSerialized]
	public static bool colorCorrection;
	[NonSerialized]
	public static bool damageOverDistance;
	[NonSerialized]
	public static bool forwardRenderingOnly;
	[NonSerialized]
	public static bool offsetAssetVersion;
	[NonSerialized]
	public static bool operableCooldown;
	[NonSerialized]
	public static bool simpleCharacters;
	[NonSerialized]
	public static bool statNumbers;
	[NonSerialized]
	public static bool tier;
	[NonSerialized]
	public static bool timeOfDay;
	[NonSerialized]
	public static bool unlocks;
	[NonSerialized]
	public static bool vehicleStats;
	[NonSerialized]
	public static ViolenceLevel violenceLevel;
	// Item ids downloaded before an arena starts.
	[NonSerialized]
	public static int[] preloadItems;

	// Menu images, handed over by the features component.
	[NonSerialized]
	public static Texture2D menuBackgroundImage;
	[NonSerialized]
	public static Texture2D splashImage;
	[NonSerialized]
	public static Sprite newMenuBackgroundImage;

	public Texture2D m_menuBackgroundImage;
	public Texture2D m_splashImage;
	public Sprite m_newMenuBackgroundImage;

	static FeatureManager()
	{
		LoadSettings();
	}

	public virtual void Awake()
	{
		if (m_menuBackgroundImage != null)
			menuBackgroundImage = m_menuBackgroundImage;
		if (m_splashImage != null)
			splashImage = m_splashImage;
		if (m_newMenuBackgroundImage != null)
			newMenuBackgroundImage = m_newMenuBackgroundImage;
	}

	/// <summary>
	/// Reads every setting again. The defaults keep the game's own paths: the data hosts are this
	/// machine, log-in is by login ID, and the features the code base carries are on except those
	/// that need a scene object the arena may lack (time of day) or that change asset versions.
	/// </summary>
	public static void LoadSettings()
	{
		isReady = false;

		build = GetSetting("build", 37);
		versionString = GetSetting("versionString", typeof(FeatureManager).Assembly.GetName().Version.ToString(2));
		appID = GetSetting("appID", 0);

		textURL = GetSetting("textURL", "http://127.0.0.1/text/");
		itemsURL = GetSetting("itemsURL", "http://127.0.0.1/misc/items.php");
		spawnableDataURL = GetSetting("spawnableDataURL", "http://127.0.0.1/misc/spawnables.php");
		mysteryBoxDataURL = GetSetting("mysteryBoxDataURL", "http://127.0.0.1/misc/mysteryboxes.php");
		achievementDataURL = GetSetting("achievementDataURL", "http://127.0.0.1/misc/achievements.php");
		paymentWallURL = GetSetting("paymentWallURL", "http://127.0.0.1/payment/wall.php");
		boaPaymentURL = GetSetting("boaPaymentURL", "http://127.0.0.1/payment/card.php");

		emailAsLogin = GetSetting("emailAsLogin", false);
		loginAndEmail = GetSetting("loginAndEmail", false);
		gamerIDPrefix = GetSetting("gamerIDPrefix", string.Empty);

		achievements = GetSetting("achievements", true);
		antiAirAndArtilleryVehicles = GetSetting("antiAirAndArtilleryVehicles", true);
		colorCorrection = GetSetting("colorCorrection", true);
		damageOverDistance = GetSetting("damageOverDistance", true);
		forwardRenderingOnly = GetSetting("forwardRenderingOnly", false);
		offsetAssetVersion = GetSetting("offsetAssetVersion", false);
		operableCooldown = GetSetting("operableCooldown", true);
		simpleCharacters = GetSetting("simpleCharacters", true);
		statNumbers = GetSetting("statNumbers", true);
		tier = GetSetting("tier", true);
		timeOfDay = GetSetting("timeOfDay", false);
		unlocks = GetSetting("unlocks", true);
		vehicleStats = GetSetting("vehicleStats", true);
		violenceLevel = GetSetting("violenceLevel", ViolenceLevel.High);
		preloadItems = GetSetting("preloadItems", new int[0]);

		isReady = true;
	}

	/// <summary>
	/// The raw text of setting <paramref name="name"/>: the environment variable GAME_NAME, else
	/// the preference of that name, else <paramref name="defaultValue"/>.
	/// </summary>
	public static string GetSetting(string name, string defaultValue)
	{
		string value = Environment.GetEnvironmentVariable(EnvironmentName(name));
		if (value != null)
			return value;
		if (PlayerPrefs2.HasKey(name))
			return PlayerPrefs2.GetString(name, defaultValue);
		return defaultValue;
	}

	public static int GetSetting(string name, int defaultValue)
	{
		string value = GetSetting(name, (string)null);
		if (string.IsNullOrEmpty(value))
		{
			// A preference stored as a number has no text.
			if (Environment.GetEnvironmentVariable(EnvironmentName(name)) == null && PlayerPrefs2.HasKey(name))
				return PlayerPrefs2.GetInt(name, defaultValue);
			return defaultValue;
		}
		int result;
		if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			return result;
		LogMgr.LogWarning("Setting " + name + " is not a number: " + value);
		return defaultValue;
	}

	public static bool GetSetting(string name, bool defaultValue)
	{
		string value = GetSetting(name, (string)null);
		if (string.IsNullOrEmpty(value))
		{
			if (Environment.GetEnvironmentVariable(EnvironmentName(name)) == null && PlayerPrefs2.HasKey(name))
				return PlayerPrefs2.GetInt(name, defaultValue ? 1 : 0) != 0;
			return defaultValue;
		}
		switch (value.Trim().ToLowerInvariant())
		{
			case "1": case "true": case "yes": case "on":
				return true;
			case "0": case "false": case "no": case "off":
				return false;
		}
		LogMgr.LogWarning("Setting " + name + " is not a switch: " + value);
		return defaultValue;
	}

	public static ViolenceLevel GetSetting(string name, ViolenceLevel defaultValue)
	{
		string value = GetSetting(name, (string)null);
		ViolenceLevel result;
		if (string.IsNullOrEmpty(value))
			return defaultValue;
		if (Enum.TryParse(value.Trim(), true, out result) && Enum.IsDefined(typeof(ViolenceLevel), result))
			return result;
		LogMgr.LogWarning("Setting " + name + " is not a violence level: " + value);
		return defaultValue;
	}

	public static int[] GetSetting(string name, int[] defaultValue)
	{
		string value = GetSetting(name, (string)null);
		if (value == null)
			return defaultValue;
		List<int> list = new List<int>();
		foreach (string part in value.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int id;
			if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
				list.Add(id);
			else
				LogMgr.LogWarning("Setting " + name + " holds a value that is not a number: " + part);
		}
		return list.ToArray();
	}

	/// <summary>
	/// "textURL" becomes "GAME_TEXT_URL", "gamerIDPrefix" becomes "GAME_GAMER_ID_PREFIX".
	/// </summary>
	public static string EnvironmentName(string name)
	{
		StringBuilder sb = new StringBuilder("GAME_");
		for (int i = 0; i < name.Length; i++)
		{
			char c = name[i];
			if (i > 0 && char.IsUpper(c))
			{
				char prev = name[i - 1];
				bool nextIsLower = i + 1 < name.Length && char.IsLower(name[i + 1]);
				if (char.IsLower(prev) || char.IsDigit(prev) || (char.IsUpper(prev) && nextIsLower))
					sb.Append('_');
			}
			sb.Append(char.ToUpperInvariant(c));
		}
		return sb.ToString();
	}
}
