using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Chooses the language of the game and downloads its texts for Language. The choice is the
/// setting "language" (environment variable GAME_LANGUAGE, else the preference "language"), an
/// ISO 639-2 code; an unknown or missing code means English. Texts are shown as written until the
/// file has arrived, and stay so if it cannot be had.
/// </summary>
[Serializable]
public class LocalizationController : MonoBehaviour
{
	[NonSerialized]
	public static LocalizationController theInstance;

	// Download attempts per language file, and the pause between them.
	public int retries = 3;
	public float retryDelay = 5f;

	[NonSerialized]
	public Language language = Language.languages[0];

	public virtual void Awake()
	{
		if (theInstance)
		{
			Destroy(gameObject);
			return;
		}
		theInstance = this;
		DontDestroyOnLoad(gameObject);

		string isoCode = FeatureManager.GetSetting("language", Language.languages[0].isoCode);
		Language chosen = Language.Find(isoCode);
		if (chosen == null)
		{
			LogMgr.LogWarning(LogCategory.Initialization, "Unknown language " + isoCode + ", using " + Language.languages[0].name);
			chosen = Language.languages[0];
		}
		language = chosen;
		Language.SetLanguage(language);
	}

	public virtual void Start()
	{
		StartCoroutine(LoadTexts(language));
	}

	public virtual void OnDestroy()
	{
		if (theInstance == this)
			theInstance = null;
	}

	/// <summary>
	/// Switches to another language, remembers the choice and loads its texts.
	/// </summary>
	public virtual bool SetLanguage(string isoCode)
	{
		Language chosen = Language.Find(isoCode);
		if (chosen == null)
			return false;
		PlayerPrefs2.SetString("language", chosen.isoCode);
		PlayerPrefs2.Save();
		if (chosen == language && Language.isLoaded)
			return true;
		language = chosen;
		Language.SetLanguage(language);
		StopAllCoroutines();
		StartCoroutine(LoadTexts(language));
		return true;
	}

	public static string GetTextURL(Language lang)
	{
		return FeatureManager.textURL + "language_" + lang.isoCode + ".txt";
	}

	private IEnumerator LoadTexts(Language lang)
	{
		string url = GetTextURL(lang);
		for (int attempt = 1; attempt <= retries; attempt++)
		{
			WWW www = new WWW(url);
			yield return www;

			// The player may have picked another language meanwhile.
			if (lang != language)
				yield break;

			if (string.IsNullOrEmpty(www.error))
			{
				if (Language.Load(www.text))
					LogMgr.Log(LogCategory.Initialization, "Loaded " + lang.name + " texts from " + url);
				yield break;
			}

			LogMgr.LogWarning(LogCategory.Download, "Language file " + url + " (attempt " + attempt + "): " + www.error);
			if (attempt < retries)
				yield return new WaitForSeconds(retryDelay);
		}
	}
}
