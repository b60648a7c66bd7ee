using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// A language the game can be shown in, and the translated texts of the current one.
///
/// The code is written in English: every text is looked up by its English wording within a
/// section ("Login", "Store", ...). A language file, downloaded by LocalizationController from
/// FeatureManager.textURL + "language_" + isoCode + ".txt" like the game's other text files, is a
/// JSON object. Each member whose value is an object is a section mapping English texts to
/// translations; a member whose value is a string is a text that belongs to no section:
///   { "Login": { "Login ID": "Benutzerkennung" }, "Cancel": "Abbrechen" }
/// Anything not translated is shown as written.
/// </summary>
[Serializable]
public class Language
{
	public int id;
	public string isoCode;
	public string name;

	// The languages a player can choose, by ISO 639-2 code. The id is what the web API is sent
	// (helpdesk and account requests).
	[NonSerialized]
	public static readonly Language[] languages = new Language[]
	{
		new Language(0, "eng", "English"),
		new Language(1, "deu", "Deutsch"),
		new Language(2, "fra", "Français"),
		new Language(3, "spa", "Español"),
		new Language(4, "por", "Português"),
		new Language(5, "ita", "Italiano"),
		new Language(6, "pol", "Polski"),
		new Language(7, "rus", "Русский"),
		new Language(8, "tur", "Türkçe")
	};

	// The language the texts are shown in.
	[NonSerialized]
	public static Language currentLanguage = languages[0];
	// True once a language file has been read for currentLanguage.
	[NonSerialized]
	public static bool isLoaded;

	[NonSerialized]
	private static Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
	[NonSerialized]
	private static Dictionary<string, string> commonTexts = new Dictionary<string, string>();

	public Language(int id, string isoCode, string name)
	{
		this.id = id;
		this.isoCode = isoCode;
		this.name = name;
	}

	/// <summary>
	/// A text that belongs to no section, translated, or as given.
	/// </summary>
	public static string getText(string text)
	{
		string translated;
		if (text != null && commonTexts.TryGetValue(text, out translated))
			return translated;
		return text;
	}

	/// <summary>
	/// The text in the section, translated, or as given. A text missing from its section is
	/// looked up among the texts of no section.
	/// </summary>
	public static string getText(string section, string text)
	{
		Dictionary<string, string> texts;
		string translated;
		if (text != null && section != null && sections.TryGetValue(section, out texts) && texts.TryGetValue(text, out translated))
			return translated;
		return getText(text);
	}

	/// <summary>
	/// The language with that ISO 639-2 code (case ignored), or null.
	/// </summary>
	public static Language Find(string isoCode)
	{
		if (isoCode == null)
			return null;
		isoCode = isoCode.Trim();
		foreach (Language language in languages)
		{
			if (string.Equals(language.isoCode, isoCode, StringComparison.OrdinalIgnoreCase))
				return language;
		}
		return null;
	}

	/// <summary>
	/// Makes <paramref name="language"/> current and drops the texts of the previous one, so
	/// every text is shown as written until its file is loaded.
	/// </summary>
	public static void SetLanguage(Language language)
	{
		if (language == null)
			return;
		currentLanguage = language;
		sections = new Dictionary<string, Dictionary<string, string>>();
		commonTexts = new Dictionary<string, string>();
		isLoaded = false;
	}

	/// <summary>
	/// Reads a language file for the current language. On a malformed file nothing changes and
	/// false is returned.
	/// </summary>
	public static bool Load(string data)
	{
		if (string.IsNullOrEmpty(data))
			return false;

		Dictionary<string, Dictionary<string, string>> newSections = new Dictionary<string, Dictionary<string, string>>();
		Dictionary<string, string> newCommon = new Dictionary<string, string>();
		try
		{
			using (JsonDocument document = JsonDocument.Parse(data, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				if (document.RootElement.ValueKind != JsonValueKind.Object)
				{
					LogMgr.LogWarning("Language file for " + currentLanguage.isoCode + " is not an object");
					return false;
				}
				foreach (JsonProperty member in document.RootElement.EnumerateObject())
				{
					if (member.Value.ValueKind == JsonValueKind.String)
					{
						newCommon[member.Name] = member.Value.GetString();
					}
					else if (member.Value.ValueKind == JsonValueKind.Object)
					{
						Dictionary<string, string> texts = new Dictionary<string, string>();
						foreach (JsonProperty entry in member.Value.EnumerateObject())
						{
							if (entry.Value.ValueKind == JsonValueKind.String)
								texts[entry.Name] = entry.Value.GetString();
						}
						newSections[member.Name] = texts;
					}
				}
			}
		}
		catch (JsonException e)
		{
			LogMgr.LogWarning("Language file for " + currentLanguage.isoCode + " could not be read: " + e.Message);
			return false;
		}

		sections = newSections;
		commonTexts = newCommon;
		isLoaded = true;
		return true;
	}
}
