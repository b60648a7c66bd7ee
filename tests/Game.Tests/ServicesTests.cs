/*
 * Tests the shared services for translated texts, saved key bindings and chat cleaning. Key
 * binding state lives in static classes. The test resets that state and points the data directory
 * at a fresh folder before it runs.
 */
using System.Collections;
using System.IO;
using Headless;
using UnityEngine;
using Xunit;

// The shared services that the menus and the match read their texts, keys and chat through.
public class ServicesTests
{
	[Fact]
	public void LanguageFindsADownloadedTextAndFallsBackToTheGivenOne ()
	{
		Assert.True (Language.Load ("{\"Menu\": {\"Play\": \"Jouer\"}, \"Cancel\": \"Annuler\"}"));
		Assert.Equal ("Jouer", Language.getText ("Menu", "Play"));
		// "Cancel" is a top-level key, yet it is found when looked up under "General".
		Assert.Equal ("Annuler", Language.getText ("General", "Cancel"));
		// A key missing from the downloaded texts returns the key name itself.
		Assert.Equal ("Browse", Language.getText ("Menu", "Browse"));

		// A failed load returns false and keeps the texts already loaded.
		Assert.False (Language.Load ("not json"));
		Assert.Equal ("Jouer", Language.getText ("Menu", "Play"));
	}

	[Fact]
	public void AKeyBindingSavedFromTheSettingsIsThereAfterARestart ()
	{
		// A fresh temporary folder means no saved preferences exist at the start.
		EngineSettings.DataDir = Path.Combine (Path.GetTempPath (), "prefs-" + Path.GetRandomFileName ());
		EngineLoop.Reset ();
		InputMapper.LoadConfig (0);
		InputMapper.GetKeyBinding ("Jump").primaryKey = KeyCode.J;
		SettingsViewController.ApplySettings (3, new Hashtable ());
		PlayerPrefs2.Save ();

		EngineLoop.Reset ();
		InputMapper.LoadConfig (0);
		// Reloading the config alone restores the default. The saved J only returns through
		// GetSettings.
		Assert.Equal (KeyCode.Space, InputMapper.GetKeyBinding ("Jump").primaryKey);
		SettingsViewController.GetSettings (3);
		Assert.Equal (KeyCode.J, InputMapper.GetKeyBinding ("Jump").primaryKey);
	}

	[Fact]
	public void ChatTextLosesMarkupAndControlCharacters ()
	{
		Assert.Equal ("hi there", RCUtils.CleanText ("<color=red>hi</color>\n\t <b>there</b>"));
		// Stripping the inner tag does not rebuild an outer tag around the text.
		Assert.Equal ("x", RCUtils.CleanText ("<co<b>lor=red>x"));
		Assert.Equal (string.Empty, RCUtils.CleanText (null));
	}
}
