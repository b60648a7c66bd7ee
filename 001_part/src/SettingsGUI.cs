/*
 * Runs a four-tab settings screen (graphics, gameplay, audio, key bindings) built from a retained
 * control tree plus one immediate-mode list for key bindings. Init must run first: it builds the
 * tree, wires every control to one handler per tab and allocates the settings array. Show then
 * loads one Hashtable per tab from SettingsViewController and copies it into the controls. From
 * there the handlers write each change back into settings[tab], and nothing takes effect until
 * Save, Apply or Default hands a table to SettingsViewController.ApplySettings. Key bindings work
 * differently: they are edited live on InputMapper, with a JSON snapshot that Back restores. A key
 * press is caught in DrawKeyBindingList or polled in OnUpdate, parked in tempKeyDown, and written
 * to the binding on a later OnUpdate.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;

/// <summary>
/// Holds the whole control tree and the key-editing state for the settings screen; only
/// currentKeyConfig is kept out of serialization by its attribute.
/// </summary>
[System.Serializable]
public class SettingsGUI:INavigable
{
	/// <summary>
	/// Used through its instance for SetPlatformID and GetDefaultSettings, while loading, quality
	/// presets and applying go through static SettingsViewController calls.
	/// </summary>
	public SettingsViewController controller;
	/// <summary>
	/// Root of the control tree; OnUpdate pushes the fade alpha into it and OnDraw draws it, which
	/// draws every child added in Init.
	/// </summary>
	public ControlGroup parent;
	/// <summary>
	/// The four tab buttons share OnTabButton, which tells them apart by id and lights only the
	/// chosen one.
	/// </summary>
	public Button graphicsTab;
	public Button gameplayTab;
	public Button audioTab;
	public Button keysTab;
	/// <summary>
	/// Only one of these four groups is active at a time; OnTabButton turns all off and then
	/// enables the one matching curTab.
	/// </summary>
	public ControlGroup graphicsParent;
	public ControlGroup gameplayParent;
	public ControlGroup audioParent;
	public ControlGroup keysParent;
	public Label tabBG;
	public Label optionsBG;
	public Label buttonBG;
	public Label settingsLabel;
	/// <summary>
	/// Holds every graphics control; it sits inside graphicsParent instead of the graphics controls
	/// being added to that group directly.
	/// </summary>
	public ScrollArea scrollArea;
	public Label qLabel;
	/// <summary>
	/// Index 0 to 3 are the Low, Medium, High and Ultra presets and index 4 is Custom; prevSelected
	/// keeps the last real preset while Custom is shown.
	/// </summary>
	public Setting quality;
	public Label texQLabel;
	/// <summary>
	/// Four levels, 0 Low to 3 Very high, stored as the "TexQuality" entry of the graphics table.
	/// </summary>
	public Setting texQuality;
	public Label rLabel;
	/// <summary>
	/// Its values are built from Screen.resolutions in Init, so the selected index stored as
	/// "Resolution" is an index into that array.
	/// </summary>
	public Setting resolution1;
	public Label aaLabel;
	public Button antiAliasingOn;
	public Button antiAliasingOff;
	public Label mbLabel;
	public Button motionBlurOn;
	public Button motionBlurOff;
	public Label dbLabel;
	public Button damageBlurOn;
	public Button damageBlurOff;
	public Label bLabel;
	public Button bloomOn;
	public Button bloomOff;
	public Label dofLabel;
	public Button depthOfFieldOn;
	public Button depthOfFieldOff;
	public Label aoLabel;
	public Button aoOn;
	public Button aoOff;
	public Label sdLabel;
	/// <summary>
	/// Its percent is stored unchanged as the "Shadow" entry and read back with SetPercent.
	/// </summary>
	public Slider shadowDistance;
	public Label vdLabel;
	public Slider viewDistance;
	public Label bloodLabel;
	public Button bloodlustOn;
	public Button bloodlustOff;
	public Label senLabel;
	public Slider sensitivity;
	public Label imLabel;
	public Button invertOn;
	public Button invertOff;
	public Label ifLabel;
	public Button invertFlightOn;
	public Button invertFlightOff;
	public Label chatLabel;
	public Button chatOn;
	public Button chatOff;
	public Label hudLabel;
	public Button hudOn;
	public Button hudOff;
	public Label mmRotateLabel;
	public Button mmRotateOn;
	public Button mmRotateOff;
	public Label fpsLabel;
	public Button fpsOn;
	public Button fpsOff;
	public Label hudScaleLabel;
	public Label hudScaleMin;
	public Label hudScaleMax;
	public Slider hudScaleSlider;
	public Label missionTrackLabel;
	public Button missionTrackOn;
	public Button missionTrackOff;
	public Label holdAim;
	public Button holdAimOn;
	public Button holdAimOff;

	/// <summary>
	/// Single button whose own active state is read as sound on or off, unlike the paired On/Off
	/// buttons used elsewhere.
	/// </summary>
	public Button sToggle;
	public Label svLabel;
	public Slider sVolume;
	public Button mToggle;
	public Label mvLabel;
	public Slider mVolume;
	
	public Label presetLabel;
	/// <summary>
	/// Index 0 is Keyboard and 1 is Controller; a change is copied to currentKeyConfig and stored
	/// right away.
	/// </summary>
	public Dropdown presetDropdown;
	public Label keyTitleBG;
	public Label keyName;	
	public Label priKey;
	public Label secKey;
	/// <summary>
	/// Draws nothing of its own here; Init points its drawCall at DrawKeyBindingList.
	/// </summary>
	public CustomControl keyList;
	/// <summary>
	/// Shows the click prompt while idle and the ESC prompt once a cell is being edited.
	/// </summary>
	public Label keyHelpLabel;
	/// <summary>
	/// Row counted among visible bindings only, so it matches VisibleCounter in DrawKeyBindingList
	/// and not the binding index; -1 means no selection.
	/// </summary>
	int selectedRow;
	/// <summary>
	/// Loop index from DrawKeyBindingList; the binding it names is
	/// InputMapper.GetKeyBinding(editingKeyIndex + 1).
	/// </summary>
	int editingKeyIndex;
	/// <summary>
	/// 0 for the primary cell, 1 for the secondary cell, -1 when nothing is selected.
	/// </summary>
	int selectedColumn;
	[NonSerialized] public int currentKeyConfig = 0; //references the currently loaded key bindings set.
	/// <summary>
	/// Key waiting to be written to the selected binding; set in DrawKeyBindingList or by polling
	/// in OnUpdate, and KeyCode.None means nothing is waiting.
	/// </summary>
	KeyCode tempKeyDown = KeyCode.None;
	/// <summary>
	/// True while the axis list is shown for an Axis-type binding; key capture is skipped while it
	/// is set.
	/// </summary>
	bool useAxisPopup = false;
	/// <summary>
	/// Runs from 0 to 1 and scales the popup's height, so the popup unrolls as it grows.
	/// </summary>
	float popupOpenPercent = 0;
	/// <summary>
	/// Scroll position of the key list, also subtracted when placing the axis popup next to its
	/// row.
	/// </summary>
	Vector2 keyListScroll;
	Vector2 popupScroll;
	int highlightedRow;
	int highlightedColumn;
	public Button okButton;
	public Button backButton;
	public Button applyButton;
	public Button defaultButton;
	public Button cacheButton;
	
	public Texture2D background;
	public Texture2D lockIcon;
	public Texture2D dropdownIcon;
	
	/// <summary>
	/// Copy of the skin's label style whose font size, alignment and content offset
	/// DrawKeyBindingList rewrites on every call.
	/// </summary>
	GUIStyle keyStyle;
	/// <summary>
	/// True from a click on a binding cell until a key is taken, ESC is pressed or an axis is
	/// picked; OnUpdate copies it to GameControllerScript.isEditingKeys on every call.
	/// </summary>
	bool editingKeys;
	/// <summary>
	/// 0 graphics, 1 gameplay, 2 audio, 3 keys; it survives Hide, so Show reopens the last tab.
	/// </summary>
	public int curTab;
	/// <summary>
	/// One table per tab, indexed like curTab; allocated in Init and refilled on each Show, so
	/// handlers must not run before Init.
	/// </summary>
	public Hashtable[] settings;
	/// <summary>
	/// JSON of the bindings taken when the keys tab opens; Back loads it if it is not empty, and
	/// Apply or Default empties it.
	/// </summary>
	string tempKeyBindings;
	string onString;
	string offString;
	
	/// <summary>
	/// Localizes every text, copies the skin's label style for the key list and sets the menu
	/// background and button-bar tint.
	/// </summary>
	public override void OnStart()
	{
		SetupLocalization();
		keyStyle = new GUIStyle(GUIControl.TheSkin.label);
		background = FeatureManager.menuBackgroundImage;
		// Multiplying a Color by 1.5 scales its alpha as well, so the next line sets alpha back to
		// a fixed 0.86.
		buttonBG.bgColor = GUIControl.MenuTint * 1.5f;
		buttonBG.bgColor.a = 0.86f;
		
		controller.SetPlatformID();
	}
	
	public override void OnUpdate()
	{
		GameControllerScript.isEditingKeys = editingKeys; //this line is for the hack that prevents movement while editing key bindings.
		if (showGUI)
		{
			// The cache-clearing button is shown only when running in the editor.
			cacheButton.activeSelf = Application.isEditor;
			
			// Passes the fade value down the tree so every retained control fades together with
			// the background drawn in OnDraw.
			parent.Alpha (alpha);
			
			if (editingKeys)
			{
				// While the axis popup is open, only the opening animation and ESC are handled
				// here; the axis choice is made in DrawKeyBindingList.
				if (useAxisPopup)
				{
					// Adds five units per second, so at 60 frames a second each frame adds about
					// 0.083 and the popup is fully open after about 12 frames.
					popupOpenPercent += Time.deltaTime * 5;
					if (popupOpenPercent > 1) popupOpenPercent = 1;
					// ESC closes the popup and clears the whole editing state without touching the
					// binding.
					if (Input.GetKeyDown(KeyCode.Escape))
					{
						keyHelpLabel.text = Language.getText("Options", "Click on a key to change it").ToUpper();
						editingKeys = false;
						useAxisPopup = false;
						popupOpenPercent = 0;
						selectedRow = selectedColumn = -1;
						editingKeyIndex = -1;
						tempKeyDown = KeyCode.None;
					}
				}
				else
				{
					// Shift keys are polled here in addition to the GUI event capture in
					// DrawKeyBindingList.
					if (Input.GetKeyDown(KeyCode.LeftShift))
					{
						tempKeyDown = KeyCode.LeftShift;
					}
					else if (Input.GetKeyDown(KeyCode.RightShift))
					{
						tempKeyDown = KeyCode.RightShift;
					}
					// A key stored here by DrawKeyBindingList or by the polling below is written
					// on this pass, so a polled key is applied on the following update.
					if (tempKeyDown != KeyCode.None)
					{
						if (tempKeyDown == KeyCode.Numlock || 
						    tempKeyDown == KeyCode.CapsLock || 
						    tempKeyDown == KeyCode.ScrollLock || 
						    tempKeyDown == KeyCode.LeftApple ||
						    tempKeyDown == KeyCode.LeftWindows || 
						    tempKeyDown == KeyCode.RightApple || 
						    tempKeyDown == KeyCode.RightWindows || 
						    tempKeyDown == KeyCode.Menu)
						{
							// Lock and system keys cannot be bound; wait for another key.
							tempKeyDown = KeyCode.None;
						}
						else
						{
							// ESC ends editing and leaves the binding as it was; any other key
							// goes into the primary or secondary slot depending on selectedColumn.
							if (tempKeyDown != KeyCode.Escape)
							{
								if (selectedColumn == 0)
								{
									// The list shows bindings from index 1, which is why one is
									// added back to the loop index saved in editingKeyIndex.
									InputMapper.GetKeyBinding (editingKeyIndex + 1).primaryKey = tempKeyDown;
								}
								else
								{
									InputMapper.GetKeyBinding (editingKeyIndex + 1).secondaryKey = tempKeyDown;
								}
								// Marks the binding as changed so later saving of bindings can
								// tell it apart from untouched ones.
								InputMapper.GetKeyBinding(editingKeyIndex + 1).changed = true;
							}
							// Both the ESC path and the write path clear the selection and return
							// the help text to the click prompt.
							tempKeyDown = KeyCode.None;
							selectedRow = selectedColumn = -1;
							editingKeyIndex = -1;
							editingKeys = false;
							useAxisPopup = false;
							keyHelpLabel.text = Language.getText("Options", "Click on a key to change it").ToUpper();
						}
					}
					else if (Input.anyKeyDown)
					{
						// Joystick buttons 0 to 19 and mouse buttons 3 to 6 are polled; each later
						// match overwrites an earlier one, so with two pressed in one frame the
						// later check wins, for example Mouse4 over JoystickButton5.
						for (int i = 0; i < 20; i++)
						{
							if (Input.GetKeyDown(KeyCode.JoystickButton0 + i))
								tempKeyDown = KeyCode.JoystickButton0 + i;
						}
						if (Input.GetKeyDown(KeyCode.Mouse3))
							tempKeyDown = KeyCode.Mouse3;
						if (Input.GetKeyDown(KeyCode.Mouse4))
							tempKeyDown = KeyCode.Mouse4;
						if (Input.GetKeyDown(KeyCode.Mouse5))
							tempKeyDown = KeyCode.Mouse5;
						if (Input.GetKeyDown(KeyCode.Mouse6))
							tempKeyDown = KeyCode.Mouse6;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the menu background stretched and cropped to fill the screen at the fade alpha, then
	/// resets GUI.color so the control tree is not tinted; nothing draws until the skin exists.
	/// </summary>
	public override void OnDraw()
	{
		if (showGUI && GUIControl.TheSkin)
		{
			GUI.color = new Color(1,1,1,alpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), background, ScaleMode.ScaleAndCrop, false);
			GUI.color = Color.white;
			parent.Draw ();
		}
	}

	/// <summary>
	/// Every text is upper-cased, and the order of the quality, texture and preset value arrays
	/// sets the indices the handlers and stored tables rely on.
	/// </summary>
	void SetupLocalization ()
	{
		settingsLabel.text = Language.getText ("Menu","Settings").ToUpper();
		graphicsTab.text = Language.getText("Options", "Graphics").ToUpper();
		gameplayTab.text = Language.getText("Options", "Gameplay").ToUpper();
		audioTab.text = Language.getText("Options", "Audio").ToUpper();
		keysTab.text = Language.getText("Options", "Key bindings").ToUpper();
		qLabel.text = Language.getText("Options", "Quality").ToUpper();
		texQLabel.text = Language.getText("Options", "Texture quality").ToUpper();
		rLabel.text = Language.getText("Options", "Resolution").ToUpper();
		aaLabel.text = Language.getText("Options", "Antialiasing").ToUpper();
		mbLabel.text = Language.getText("Options", "Motion blur").ToUpper();
		dbLabel.text = Language.getText("Options", "Damage blur").ToUpper();
		bLabel.text = Language.getText("Options", "Bloom").ToUpper();
		dofLabel.text = Language.getText("Options", "Depth of field").ToUpper();
		aoLabel.text = Language.getText("Options", "Ambient Occlusion").ToUpper();
		sdLabel.text = Language.getText("Options", "Shadow distance").ToUpper();
		vdLabel.text = Language.getText("Options", "View distance").ToUpper();
		bloodLabel.text = Language.getText("Options", "Bloodlust").ToUpper();
		
		senLabel.text = Language.getText("Options", "Sensitivity").ToUpper();
		imLabel.text = Language.getText("Options", "Invert mouse").ToUpper();
		ifLabel.text = Language.getText("Options", "Invert flight").ToUpper();
		chatLabel.text = Language.getText("Options", "Chat").ToUpper();
		hudLabel.text = Language.getText("Options", "HUD").ToUpper();
		mmRotateLabel.text = Language.getText("Options", "Rotate minimap").ToUpper();
		fpsLabel.text = Language.getText("Options", "Display FPS").ToUpper();
		
		hudScaleLabel.text = Language.getText("Options", "HUD scale").ToUpper();
		missionTrackLabel.text = Language.getText("Options", "Mission Tracking").ToUpper();
		holdAim.text = Language.getText("Options", "Hold Aim Key").ToUpper();
		
		svLabel.text = Language.getText("Options", "Sound volume").ToUpper();
		
		mvLabel.text = Language.getText("Options", "Music volume").ToUpper();
		
		okButton.text = Language.getText("Options", "Save").ToUpper();
		backButton.text = Language.getText("Options", "Back").ToUpper();
		applyButton.text = Language.getText("Options", "Apply").ToUpper();
		defaultButton.text = Language.getText("Options", "Default").ToUpper();
		cacheButton.text = Language.getText("Options", "Clear Cache").ToUpper();
		onString = Language.getText("Options", "On").ToUpper();
		offString = Language.getText("Options", "Off").ToUpper();
		// All gameplay On/Off pairs share the same two localized strings.
		invertOn.text = invertFlightOn.text = chatOn.text = hudOn.text = mmRotateOn.text = missionTrackOn.text = holdAimOn.text = onString;
		invertOff.text = invertFlightOff.text = chatOff.text = hudOff.text = mmRotateOff.text = missionTrackOff.text = holdAimOff.text = offString;
		
		// Custom is the fifth entry, so index 4 is the value OnGraphicsButton and Show treat as
		// Custom.
		quality.values = new string[] {Language.getText("Options", "Low").ToUpper(), 
										Language.getText("Options", "Medium").ToUpper(), 
										Language.getText("Options", "High").ToUpper(), 
										Language.getText("Options", "Ultra").ToUpper(),
										Language.getText("Options", "Custom").ToUpper()
										};	
		texQuality.values = new string[] {	Language.getText("Options", "Low").ToUpper(), 
											Language.getText("Options", "Medium").ToUpper(), 
											Language.getText("Options", "High").ToUpper(), 
											Language.getText("Options", "Very high").ToUpper()
											};
		antiAliasingOn.text = motionBlurOn.text = damageBlurOn.text =  bloomOn.text = depthOfFieldOn.text = aoOn.text = bloodlustOn.text = onString;
		antiAliasingOff.text = motionBlurOff.text = damageBlurOff.text = bloomOff.text = depthOfFieldOff.text = aoOff.text = bloodlustOff.text = offString;
		
		keyName.text = Language.getText("Options", "Key name").ToUpper();
		priKey.text = Language.getText("Options", "Key 1").ToUpper();
		secKey.text = Language.getText("Options", "Key 2").ToUpper();
		presetLabel.text = Language.getText("Options", "Preset").ToUpper();
		// Entry order makes index 0 Keyboard and index 1 Controller, which is the value saved as
		// curkeyconfig.
		presetDropdown.SetInfo(new []{ Language.getText("Options", "Keyboard").ToUpper(), Language.getText("Options", "Controller").ToUpper() });
		keyHelpLabel.text = Language.getText("Options", "Click on a key to change it").ToUpper();
	}
	
	public override bool IsOpen ()
	{
		// Open means shown; this stays true during a fade-out until showGUI is cleared.
		return showGUI;
	}
	
	/// <summary>
	/// Loads and displays every tab, detects whether graphics differ from their preset, reopens the
	/// last tab, clears key editing and starts the fade in.
	/// </summary>
	public override void Show ()
	{
		for (int i = 0; i < 4; i++)
		{
			// The loop index is both the tab number passed to GetSettings and the slot in
			// settings, so settings[2] holds audio.
			settings [i] = SettingsViewController.GetSettings(i);
			FillSettings (i, settings[i]);
		}
		
		// detect whether settings are already custom
		var originalSettings = SettingsViewController.GetQualitySettings(quality.selected);
		if (!IsDefaultGraphicsSettings(originalSettings))
		{
			// set the drop down appropriately
			quality.prevSelected = quality.selected;
			quality.selected = 4;
		}
		
		// Cleared before the tab is selected, so reopening on the keys tab takes a fresh snapshot
		// in OnTabButton and other tabs leave no snapshot for Back.
		tempKeyBindings = string.Empty;
		//Highlight the correct tab based on last settings
		if (curTab == 0)
			OnTabButton (graphicsTab);
		else if (curTab == 1)
			OnTabButton (gameplayTab);
		else if (curTab == 2)
			OnTabButton (audioTab);
		else
			OnTabButton (keysTab);
		
		// Clears any editing left from a previous visit so no cell appears selected.
		selectedRow = selectedColumn = -1;
		editingKeyIndex = -1;
		tempKeyDown = KeyCode.None;
		
		StartCoroutine (Fade (true));
		
		LogMgr.LogWarning (LogCategory.InputMapping, "curconfigname " + InputMapper.currentConfigName);
	}
	
	/// <summary>
	/// Closes the preset dropdown and stops key editing before fading out; OnUpdate copies the
	/// cleared flag to GameControllerScript even while hidden.
	/// </summary>
	public override void Hide ()
	{
		presetDropdown.open = false;
		editingKeys = false;

		StartCoroutine (Fade (false));
	}
	
	/// <summary>
	/// Builds the tree once: each control is initialized, attached to its parent and given its
	/// handler, then resolution values and the settings array are created and the screen starts
	/// hidden.
	/// </summary>
	public override void Init ()
	{	
		parent.Init ();
		graphicsTab.Init ();
		gameplayTab.Init ();
		audioTab.Init ();
		keysTab.Init ();
		graphicsParent.Init ();
		scrollArea.Init ();
		gameplayParent.Init ();
		audioParent.Init ();
		keysParent.Init ();
		tabBG.Init ();
		optionsBG.Init ();
		buttonBG.Init ();
		settingsLabel.Init();
		
		// Layout chain: parent holds the title, tab buttons and button bar, while tabBG holds
		// optionsBG, which holds the four tab groups.
		parent.AddChild (settingsLabel);
		parent.AddChild (tabBG);
		tabBG.AddChild (optionsBG);
		parent.AddChild (buttonBG);
		parent.AddChild (graphicsTab);
		parent.AddChild (gameplayTab);
		parent.AddChild (audioTab);
		parent.AddChild (keysTab);
		optionsBG.AddChild (graphicsParent);
		graphicsParent.AddChild (scrollArea);
		optionsBG.AddChild (gameplayParent);
		optionsBG.AddChild (audioParent);
		optionsBG.AddChild (keysParent);
		// The tab buttons all point at one handler that tells them apart by id.
		graphicsTab.SetAction (OnTabButton);
		gameplayTab.SetAction (OnTabButton);
		audioTab.SetAction (OnTabButton);
		keysTab.SetAction (OnTabButton);

		qLabel.Init ();
		quality.Init ();
		texQLabel.Init ();
		texQuality.Init ();
		rLabel.Init ();
		resolution1.Init ();
		aaLabel.Init ();
		antiAliasingOn.Init ();
		antiAliasingOff.Init ();
		mbLabel.Init ();
		motionBlurOn.Init ();
		motionBlurOff.Init ();
		dbLabel.Init ();		
		damageBlurOn.Init ();
		damageBlurOff.Init ();
		bLabel.Init ();
		bloomOn.Init ();
		bloomOff.Init ();
		dofLabel.Init ();
		depthOfFieldOn.Init ();
		depthOfFieldOff.Init ();
		aoLabel.Init ();
		aoOn.Init ();
		aoOff.Init ();
		sdLabel.Init ();
		shadowDistance.Init ();
		vdLabel.Init ();
		viewDistance.Init ();
		bloodLabel.Init ();
		bloodlustOn.Init ();
		bloodlustOff.Init ();
		// Graphics labels and controls go into the scroll area, in the order they are added here.
		scrollArea.AddChild (qLabel);
		scrollArea.AddChild (quality);
		scrollArea.AddChild (texQLabel);
		scrollArea.AddChild (texQuality);
		scrollArea.AddChild (rLabel);
		scrollArea.AddChild (resolution1);
		scrollArea.AddChild (aaLabel);
		scrollArea.AddChild (antiAliasingOn);
		scrollArea.AddChild (antiAliasingOff);
		scrollArea.AddChild (mbLabel);
		scrollArea.AddChild (motionBlurOn);
		scrollArea.AddChild (motionBlurOff);
		scrollArea.AddChild (dbLabel);
		scrollArea.AddChild (damageBlurOn);
		scrollArea.AddChild (damageBlurOff);
		scrollArea.AddChild (bLabel);
		scrollArea.AddChild (bloomOn);
		scrollArea.AddChild (bloomOff);
		scrollArea.AddChild (dofLabel);
		scrollArea.AddChild (depthOfFieldOn);
		scrollArea.AddChild (depthOfFieldOff);
		scrollArea.AddChild (aoLabel);
		scrollArea.AddChild (aoOn);
		scrollArea.AddChild (aoOff);		
		scrollArea.AddChild (bloodLabel);
		scrollArea.AddChild (bloodlustOn);
		scrollArea.AddChild (bloodlustOff);
		scrollArea.AddChild (sdLabel);
		scrollArea.AddChild (shadowDistance);
		scrollArea.AddChild (vdLabel);
		scrollArea.AddChild (viewDistance);
		// Each graphics control routes to OnGraphicsButton, which matches the control by id; the
		// labels get no handler.
		quality.SetAction (OnGraphicsButton);
		texQuality.SetAction (OnGraphicsButton);
		resolution1.SetAction(OnGraphicsButton);
		antiAliasingOn.SetAction (OnGraphicsButton);
		antiAliasingOff.SetAction (OnGraphicsButton);
		motionBlurOn.SetAction (OnGraphicsButton);
		motionBlurOff.SetAction (OnGraphicsButton);
		damageBlurOn.SetAction (OnGraphicsButton);
		damageBlurOff.SetAction (OnGraphicsButton);
		bloomOn.SetAction (OnGraphicsButton);
		bloomOff.SetAction (OnGraphicsButton);
		depthOfFieldOn.SetAction (OnGraphicsButton);
		depthOfFieldOff.SetAction (OnGraphicsButton);
		aoOn.SetAction (OnGraphicsButton);
		aoOff.SetAction (OnGraphicsButton);
		shadowDistance.SetAction (OnGraphicsButton);
		viewDistance.SetAction (OnGraphicsButton);
		bloodlustOn.SetAction (OnGraphicsButton);
		bloodlustOff.SetAction (OnGraphicsButton);
		
		senLabel.Init ();
		sensitivity.Init ();
		imLabel.Init ();
		invertOn.Init ();
		invertOff.Init ();
		ifLabel.Init ();
		invertFlightOn.Init ();
		invertFlightOff.Init ();
		chatLabel.Init ();
		chatOn.Init ();
		chatOff.Init ();
		hudLabel.Init ();
		hudOn.Init ();
		hudOff.Init ();
		mmRotateLabel.Init ();
		mmRotateOn.Init ();
		mmRotateOff.Init ();
		fpsLabel.Init ();
		fpsOn.Init ();
		fpsOff.Init ();
		missionTrackLabel.Init ();
		missionTrackOn.Init ();
		missionTrackOff.Init ();

		holdAim.Init ();
		holdAimOn.Init ();
		holdAimOff.Init ();

		hudScaleLabel.Init ();
		hudScaleMin.Init ();
		hudScaleMax.Init ();
		hudScaleSlider.Init ();
		gameplayParent.AddChild (senLabel);
		gameplayParent.AddChild (sensitivity);
		gameplayParent.AddChild (imLabel);
		gameplayParent.AddChild (invertOn);
		gameplayParent.AddChild (invertOff);
		gameplayParent.AddChild (ifLabel);
		gameplayParent.AddChild (invertFlightOn);
		gameplayParent.AddChild (invertFlightOff);
		gameplayParent.AddChild (chatLabel);
		gameplayParent.AddChild (chatOn);
		gameplayParent.AddChild (chatOff);
		gameplayParent.AddChild (hudLabel);
		gameplayParent.AddChild (hudOn);
		gameplayParent.AddChild (hudOff);
		gameplayParent.AddChild (mmRotateLabel);
		gameplayParent.AddChild (mmRotateOn);
		gameplayParent.AddChild (mmRotateOff);
		gameplayParent.AddChild (fpsLabel);
		gameplayParent.AddChild (fpsOn);
		gameplayParent.AddChild (fpsOff);
		gameplayParent.AddChild (missionTrackLabel);
		gameplayParent.AddChild (missionTrackOn);
		gameplayParent.AddChild (missionTrackOff);
		gameplayParent.AddChild (hudScaleLabel);
		gameplayParent.AddChild (hudScaleMin);
		gameplayParent.AddChild (hudScaleMax);
		gameplayParent.AddChild (hudScaleSlider);
		gameplayParent.AddChild (holdAim);
		gameplayParent.AddChild (holdAimOn);
		gameplayParent.AddChild (holdAimOff);
		// Each gameplay control routes to OnGameplayButton, which writes into settings[1].
		sensitivity.SetAction (OnGameplayButton);
		invertOn.SetAction (OnGameplayButton);
		invertOff.SetAction (OnGameplayButton);
		invertFlightOn.SetAction (OnGameplayButton);
		invertFlightOff.SetAction (OnGameplayButton);
		chatOn.SetAction (OnGameplayButton);
		chatOff.SetAction (OnGameplayButton);
		hudOn.SetAction (OnGameplayButton);
		hudOff.SetAction (OnGameplayButton);
		mmRotateOn.SetAction (OnGameplayButton);
		mmRotateOff.SetAction (OnGameplayButton);
		fpsOn.SetAction (OnGameplayButton);
		fpsOff.SetAction (OnGameplayButton);
		missionTrackOn.SetAction (OnGameplayButton);
		missionTrackOff.SetAction (OnGameplayButton);
		hudScaleSlider.SetAction (OnGameplayButton);
		holdAimOn.SetAction (OnGameplayButton);
		holdAimOff.SetAction (OnGameplayButton);
		
		sToggle.Init ();
		svLabel.Init ();
		sVolume.Init ();
		mToggle.Init ();
		mvLabel.Init ();
		mVolume.Init ();
		audioParent.AddChild (sToggle);
		audioParent.AddChild (svLabel);
		audioParent.AddChild (sVolume);
		audioParent.AddChild (mToggle);
		audioParent.AddChild (mvLabel);
		audioParent.AddChild (mVolume);
		// Audio toggles and sliders route to OnAudioButton, which writes into settings[2].
		sToggle.SetAction (OnAudioButton);
		sVolume.SetAction (OnAudioButton);
		mToggle.SetAction (OnAudioButton);
		mVolume.SetAction (OnAudioButton);
		
		presetLabel.Init ();
		presetDropdown.Init ();
		keyTitleBG.Init ();
		keyName.Init();
		priKey.Init ();
		secKey.Init ();
		keyList.Init ();
		keyHelpLabel.Init();
		keysParent.AddChild (keyTitleBG);
		keysParent.AddChild (keyName);
		keysParent.AddChild (priKey);
		keysParent.AddChild (secKey);
		keysParent.AddChild (keyList);
		keysParent.AddChild (keyHelpLabel);
		keysParent.AddChild (presetLabel);
		keysParent.AddChild (presetDropdown);
		// The key list is drawn in immediate mode by DrawKeyBindingList instead of by child
		// controls.
		keyList.drawCall = new WindowManager.Callable(DrawKeyBindingList);
		// Only the preset dropdown has a handler on the keys tab; binding edits are handled inside
		// DrawKeyBindingList.
		presetDropdown.SetAction (OnKeysButton);

		okButton.Init ();
		backButton.Init ();
		applyButton.Init ();
		defaultButton.Init ();
		cacheButton.Init ();
		// Bottom buttons are chained, ok holding apply holding back and default holding cache,
		// rather than all being added to parent.
		parent.AddChild (okButton);
		// Save, Back, Apply, Default and Cache all share OnControlButton.
		okButton.AddChild (applyButton);
		applyButton.AddChild (backButton);
		parent.AddChild (defaultButton);
		defaultButton.AddChild (cacheButton);
		okButton.SetAction (OnControlButton);
		backButton.SetAction (OnControlButton);
		applyButton.SetAction (OnControlButton);
		defaultButton.SetAction (OnControlButton);
		cacheButton.SetAction (OnControlButton);
		
		// Setup graphics settings
		resolution1.values = new string[Screen.resolutions.Length];
		// Each entry is width and height joined by "x", so a 1280 by 720 mode reads "1280x720" at
		// the same index as in Screen.resolutions.
		Resolution SupportedResolutions;
		for (int i = 0; i < Screen.resolutions.Length; i++)
		{
			SupportedResolutions = Screen.resolutions[i];
			resolution1.values[i] = SupportedResolutions.width.ToString() + "x" + SupportedResolutions.height.ToString();
		}
		
		// Allocated here and filled only by Show, so Show has to follow Init before any handler
		// reads a table.
		settings = new Hashtable[4];
		
		showGUI = false;
	}
	
	//event dispatcher
	void OnTabButton (Button b)
	{
		// Deactivates every group and tab, then enables the one whose id matches and records it in
		// curTab; other ids leave everything hidden.
		graphicsParent.activeSelf = false;
		gameplayParent.activeSelf = false;
		audioParent.activeSelf = false;
		keysParent.activeSelf = false;
		graphicsTab.active = false;
		gameplayTab.active = false;
		audioTab.active = false;
		keysTab.active = false;
		if (b.id == graphicsTab.id)
		{
			graphicsParent.activeSelf = true;
			graphicsTab.active = true;
			curTab = 0;
		}
		else if (b.id == gameplayTab.id)
		{
			gameplayParent.activeSelf = true;
			gameplayTab.active = true;
			curTab = 1;
		}
		else if (b.id == audioTab.id)
		{
			audioParent.activeSelf = true;
			audioTab.active = true;
			curTab = 2;
		}
		else if (b.id == keysTab.id)
		{
			keysParent.activeSelf = true;
			keysTab.active = true;
			curTab = 3;
			// Each time the keys tab is selected the current bindings become the new snapshot, so
			// Back reverts only to the state at the latest opening of this tab.
			tempKeyBindings = InputMapper.SaveBindingsToJSON ();
		}
	}
		
	/// <summary>
	/// Writes graphics changes into settings[0]; every single-value change except resolution and
	/// bloodlust also switches the quality display to Custom, saving the preset first in
	/// prevSelected.
	/// </summary>
	void OnGraphicsButton (GUIControl c)
	{
		int id = c.id;
		if (id == quality.id)
		{
			// Custom cannot stay chosen directly, so the selected preset in the table is always a
			// real one from 0 to 3.
			if(quality.selected == 4) // selected custom
			{
				if(quality.prevSelected == 3) // selected Ultra, switch to low
					quality.selected = 0;
				else // (selected low, medium or high) switch to ultra
					quality.selected = 3;
			}
			// The whole graphics table is replaced by the preset's table, then the current
			// resolution and chosen index are written into it and the controls are refreshed from
			// it.
			settings[0] = SettingsViewController.GetQualitySettings(quality.selected);
			settings[0]["Resolution"] = resolution1.selected;
			settings[0]["Quality"] = quality.selected;
			SetQualitySettings (settings[0]);
		}
		else if (id == texQuality.id)
		{
			settings [0] ["TexQuality"] = texQuality.selected;
			// The check keeps prevSelected from being overwritten with 4 when a second setting
			// changes while Custom is already shown.
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == resolution1.id)
		{
			// Changing resolution leaves the quality display as it is.
			settings [0] ["Resolution"] = resolution1.selected;
		}
		else if (id == antiAliasingOn.id)
		{
			antiAliasingOn.active = true;
			antiAliasingOff.active = false;
			settings [0] ["AA"] = 1;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == antiAliasingOff.id)
		{
			antiAliasingOn.active = false;
			antiAliasingOff.active = true;
			settings [0] ["AA"] = 0;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == motionBlurOn.id)
		{
			motionBlurOn.active = true;
			motionBlurOff.active = false;
			settings [0] ["MBlur"] = 1;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == motionBlurOff.id)
		{
			motionBlurOn.active = false;
			motionBlurOff.active = true;
			settings [0] ["MBlur"] = 0;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == damageBlurOn.id)
		{
			damageBlurOn.active = true;
			damageBlurOff.active = false;
			settings [0] ["DBlur"] = 1;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == damageBlurOff.id)
		{
			damageBlurOn.active = false;
			damageBlurOff.active = true;
			settings [0] ["DBlur"] = 0;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == bloomOn.id)
		{
			bloomOn.active = true;
			bloomOff.active = false;
			settings [0] ["Bloom"] = 1;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == bloomOff.id)
		{
			bloomOn.active = false;
			bloomOff.active = true;
			settings [0] ["Bloom"] = 0;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == depthOfFieldOn.id)
		{
			depthOfFieldOn.active = true;
			depthOfFieldOff.active = false;
			settings [0] ["DOF"] = 1;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == depthOfFieldOff.id)
		{
			depthOfFieldOn.active = false;
			depthOfFieldOff.active = true;
			settings [0] ["DOF"] = 0;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == aoOn.id)
		{
			aoOn.active = true;
			aoOff.active = false;
			settings [0] ["AO"] = 1;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == aoOff.id)
		{
			aoOn.active = false;
			aoOff.active = true;
			settings [0] ["AO"] = 0;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == shadowDistance.id)
		{
			// Slider values are stored as their percent value and read back with SetPercent in
			// SetQualitySettings.
			settings [0] ["Shadow"] = shadowDistance.percent;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == viewDistance.id)
		{
			settings [0] ["View"] = viewDistance.percent;
			if (quality.selected != 4)
			{
				quality.prevSelected = quality.selected;
				quality.selected = 4;
			}
		}
		else if (id == bloodlustOn.id)
		{
			// Bloodlust is stored like the others but does not switch quality to Custom.
			bloodlustOn.active = true;
			bloodlustOff.active = false;
			settings [0] ["Blood"] = 1;
		}
		else if (id == bloodlustOff.id)
		{
			bloodlustOn.active = false;
			bloodlustOff.active = true;
			settings [0] ["Blood"] = 0;
		}
	}
	
	/// <summary>
	/// Each On/Off pair acts like a radio pair: the pressed button turns active, its partner
	/// inactive, and 1 or 0 goes into settings[1]; sliders store their percent.
	/// </summary>
	void OnGameplayButton (GUIControl c)
	{
		int id = c.id;
		if (id == sensitivity.id)
		{
			settings [1] ["Sen"] = sensitivity.percent;
		}
		else if (id == invertOn.id)
		{
			invertOn.active = true;
			invertOff.active = false;
			settings [1] ["Invert"] = 1;
		}
		else if (id == invertOff.id)
		{
			invertOn.active = false;
			invertOff.active = true;
			settings [1] ["Invert"] = 0;
		}
		else if (id == invertFlightOn.id)
		{
			invertFlightOn.active = true;
			invertFlightOff.active = false;
			settings [1] ["InvertF"] = 1;
		}
		else if (id == invertFlightOff.id)
		{
			invertFlightOn.active = false;
			invertFlightOff.active = true;
			settings [1] ["InvertF"] = 0;
		}
		else if (id == chatOn.id)
		{
			chatOn.active = true;
			chatOff.active = false;
			settings [1] ["Chat"] = 1;
		}
		else if (id == chatOff.id)
		{
			chatOn.active = false;
			chatOff.active = true;
			settings [1] ["Chat"] = 0;
		}
		else if (id == hudOn.id)
		{
			hudOn.active = true;
			hudOff.active = false;
			settings [1] ["HUD"] = 1;
		}
		else if (id == hudOff.id)
		{
			hudOn.active = false;
			hudOff.active = true;
			settings [1] ["HUD"] = 0;
		}
		else if (id == mmRotateOn.id)
		{
			mmRotateOn.active = true;
			mmRotateOff.active = false;
			settings [1] ["MMR"] = 1;
		}
		else if (id == mmRotateOff.id)
		{
			mmRotateOn.active = false;
			mmRotateOff.active = true;
			settings [1] ["MMR"] = 0;
		}
		else if (id == fpsOn.id)
		{
			fpsOn.active = true;
			fpsOff.active = false;
			settings [1] ["FPS"] = 1;
		}
		else if (id == fpsOff.id)
		{
			fpsOn.active = false;
			fpsOff.active = true;
			settings [1] ["FPS"] = 0;
		}
		else if (id == missionTrackOn.id)
		{
			missionTrackOn.active = true;
			missionTrackOff.active = false;
			settings [1] ["mtrack"] = 1;
		}
		else if (id == missionTrackOff.id)
		{
			missionTrackOn.active = false;
			missionTrackOff.active = true;
			settings [1] ["mtrack"] = 0;
		}
		else if (id == hudScaleSlider.id)
		{
			settings [1] ["HScale"] = hudScaleSlider.percent;
		}
		else if (id == holdAimOn.id)
		{
			holdAimOn.active = true;
			holdAimOff.active = false;
			settings [1] ["haim"] = 1;
		}
		else if (id == holdAimOff.id)
		{
			holdAimOn.active = false;
			holdAimOff.active = true;
			settings [1] ["haim"] = 0;
		}
	}
	
	/// <summary>
	/// The sound and music toggles store their own active state as 1 or 0, and the volume sliders
	/// store their percent, all in settings[2].
	/// </summary>
	void OnAudioButton (GUIControl c)
	{
		int id = c.id;
		if (id == sToggle.id)
		{
			settings [2] ["Sound"] = sToggle.active ? 1 : 0;
		}
		else if (id == sVolume.id)
		{
			settings [2] ["SVol"] = sVolume.percent;
		}
		else if (id == mToggle.id)
		{
			settings [2] ["Music"] = mToggle.active ? 1 : 0;
		}
		else if (id == mVolume.id)
		{
			settings [2] ["MVol"] = mVolume.percent;
		}
	}
	
	/// <summary>
	/// Acts only when the preset index actually changed, and saves it to PlayerPrefs2 under
	/// curkeyconfig at once, without waiting for Save.
	/// </summary>
	void OnKeysButton (GUIControl c)
	{
		int id = c.id;
		if (id == presetDropdown.id)
		{
			if(presetDropdown.selected != currentKeyConfig)
			{
				currentKeyConfig = presetDropdown.selected;
				PlayerPrefs2.SetInt("curkeyconfig", currentKeyConfig);
				var h = SettingsViewController.GetSettings(3);
			}
		}
	}
	
	/// <summary>
	/// Save applies all four tables and closes, Back closes without applying, Apply applies only
	/// the current tab, and Default and Cache open confirmation windows.
	/// </summary>
	void OnControlButton (GUIControl c)
	{
		int id = c.id;
		if (id == okButton.id)
		{
			// While Custom is shown, the stored quality index is set back to the remembered
			// preset, so the saved Quality is always 0 to 3.
			if (quality.selected == 4)
				settings[0]["Quality"] = quality.prevSelected;
			SettingsViewController.ApplySettings (0, settings[0]);
			SettingsViewController.ApplySettings (1, settings[1]);
			SettingsViewController.ApplySettings (2, settings[2]);
			SettingsViewController.ApplySettings (3, settings[3]);
			NavMenuViewController.CloseSettings ();
		}
		else if (id == backButton.id)
		{
			// Only key bindings are live-edited, so they are the only thing Back restores; the
			// other tabs' edits sit in settings until Show reloads them.
			if(!string.IsNullOrEmpty(tempKeyBindings))
			{
				InputMapper.LoadBindingsFromJSON(tempKeyBindings);
			}
			NavMenuViewController.CloseSettings ();
		}

		else if (id == applyButton.id)
		{
			// Only the graphics tab uses the Custom swap, and Apply applies just the table of the
			// open tab.
			if (curTab == 0 && quality.selected == 4)
				settings[0]["Quality"] = quality.prevSelected;
			SettingsViewController.ApplySettings (curTab, settings[curTab]);
			// Emptying the snapshot means a later Back no longer undoes the bindings just applied.
			tempKeyBindings = string.Empty;
		}
		else if (id == defaultButton.id)
		{
			// The dialog text names the open tab with its localized title.
			string specificSetting = curTab == 0 ? graphicsTab.text : (curTab == 1 ? gameplayTab.text : (curTab == 2 ? audioTab.text : keysTab.text));
			string cautionWarning= "Are you sure you want to reset " + specificSetting + " settings to default?";
			string title = "Reset " + specificSetting;
			WindowManager.OKCancelWindow (title, cautionWarning, OnDefaultDialog);
		}
		else if (id == cacheButton.id)
		{
			string cacheDialog = "WARNING: This will force you to re-download every single asset in the game. Only do this when experiencing problems with asset loading, " +
				"textures, or when instructed by Support, a Mod, or a Developer.";
			// Clearing the cache runs only from OnClearCacheDialog, after the user confirms.
			WindowManager.OKCancelWindow ("Clear Your Cache", cacheDialog, OnClearCacheDialog);
		}
	}
	
	
	void OnDefaultDialog (int result)
	{
		// Acts only when the dialog returns 1; any other result leaves the tab unchanged.
		if (result == 1)
		{
			// set default settings
			settings[curTab] = controller.GetDefaultSettings (curTab);
			FillSettings (curTab, settings[curTab]);
			// For the keys tab, the snapshot is dropped so Back cannot bring the old bindings
			// back, and the first two stored configuration entries named by InputMapper are
			// deleted.
			if(curTab == 3)
			{
				tempKeyBindings = string.Empty;
				string[] names = InputMapper.GetConfigNames();
				PlayerPrefs2.DeleteKey(names[0]);
				PlayerPrefs2.DeleteKey(names[1]);
				LogMgr.LogWarning(LogCategory.InputMapping,"deleting config storage");
			}
			SettingsViewController.ApplySettings (curTab, settings[curTab]);
		}
	}

	void OnClearCacheDialog (int result)
	{
		if (result == 1)
		{
			// Caching.CleanCache returns whether the cache could be cleared, and that result is
			// only logged.
			bool ClearCache = Caching.CleanCache();
			LogMgr.LogWarning(LogCategory.InputMapping, "clear cache status: " + ClearCache);
		}
	}
	
	/// <summary>
	/// Copies a tab's table into its controls, reading each value through ToString so entries
	/// stored as numbers or strings both parse; every key except Resolution must be present, since
	/// a missing one is null and ToString then throws.
	/// </summary>
	void FillSettings(int type, Hashtable sets)
	{
		if (type == 0)
		{
			if (sets.ContainsKey("Resolution"))
				resolution1.selected = int.Parse(sets["Resolution"].ToString());
			// Sets the raw stored index here; Show may then replace it with Custom after comparing
			// against the preset.
			quality.selected = int.Parse(sets["Quality"].ToString());
			SetQualitySettings(sets);
		}
		else if (type == 1)
		{
			sensitivity.SetPercent (float.Parse (sets["Sen"].ToString()));
			// Gameplay flags are on only when the value's text is exactly "1", and each Off button
			// is set to the opposite of its On button.
			invertOn.active = sets["Invert"].ToString() == "1";
			invertOff.active = !invertOn.active;
			invertFlightOn.active = sets["InvertF"].ToString() == "1";
			invertFlightOff.active = !invertFlightOn.active;
			chatOn.active = sets["Chat"].ToString() == "1";
			chatOff.active = !chatOn.active;
			hudOn.active = sets["HUD"].ToString() == "1";
			hudOff.active = !hudOn.active;
			mmRotateOn.active = sets["MMR"].ToString() == "1";
			mmRotateOff.active = !mmRotateOn.active;
			fpsOn.active = sets["FPS"].ToString() == "1";
			fpsOff.active = !fpsOn.active;
			hudScaleSlider.SetPercent (float.Parse (sets["HScale"].ToString()));
			missionTrackOn.active = sets["mtrack"].ToString() == "1";
			missionTrackOff.active = !missionTrackOn.active;
			holdAimOn.active = sets["haim"].ToString() == "1";
			holdAimOff.active = !holdAimOn.active;
		}
		else if (type == 2)
		{
			// Audio toggles use the same text "1" test; volumes go through float.Parse and
			// SetPercent.
			mToggle.active = sets["Music"].ToString() == "1";
			sToggle.active = sets["Sound"].ToString() == "1";
			mVolume.SetPercent (float.Parse (sets["MVol"].ToString()));
			sVolume.SetPercent (float.Parse (sets["SVol"].ToString()));
		}
		else if (type == 3)
		{
		}
	}
	
	/// <summary>
	/// Mirrors a graphics table into every graphics control except quality and resolution; flags
	/// count as on only when they parse to 1, and a value that is not an integer throws in
	/// int.Parse.
	/// </summary>
	void SetQualitySettings(Hashtable sets)
	{
		texQuality.selected = int.Parse(sets["TexQuality"].ToString());
		antiAliasingOn.active = int.Parse (sets["AA"].ToString()) == 1;
		antiAliasingOff.active = !antiAliasingOn.active;
		motionBlurOn.active = int.Parse (sets["MBlur"].ToString()) == 1;
		motionBlurOff.active = !motionBlurOn.active;
		damageBlurOn.active = int.Parse (sets["DBlur"].ToString()) == 1;
		damageBlurOff.active = !damageBlurOn.active;
		bloomOn.active = int.Parse (sets["Bloom"].ToString()) == 1;
		bloomOff.active = !bloomOn.active;
		depthOfFieldOn.active = int.Parse (sets["DOF"].ToString()) == 1;
		depthOfFieldOff.active = !depthOfFieldOn.active;
		aoOn.active = int.Parse (sets["AO"].ToString()) == 1;
		aoOff.active = !aoOn.active;
		shadowDistance.SetPercent (float.Parse (sets["Shadow"].ToString()));
		viewDistance.SetPercent (float.Parse (sets["View"].ToString()));
		bloodlustOn.active = int.Parse (sets["Blood"].ToString()) == 1;
		bloodlustOff.active = !bloodlustOn.active;
	}
	
	/// <summary>
	/// Compares nine graphics entries of h with settings[0] by their text, so an int 1 and a string
	/// "1" match; Resolution, Quality and DBlur are left out of the test.
	/// </summary>
	bool IsDefaultGraphicsSettings(Hashtable h)
	{
		return (
			h["TexQuality"].ToString() == settings[0]["TexQuality"].ToString() && 
			h["AA"].ToString() == settings[0]["AA"].ToString() && 
			h["MBlur"].ToString() == settings[0]["MBlur"].ToString() && 
			h["Bloom"].ToString() == settings[0]["Bloom"].ToString() && 
			h["DOF"].ToString() == settings[0]["DOF"].ToString() && 
			h["AO"].ToString() == settings[0]["AO"].ToString() && 
			h["Shadow"].ToString() == settings[0]["Shadow"].ToString() && 
			h["View"].ToString() == settings[0]["View"].ToString() && 
			h["Blood"].ToString() == settings[0]["Blood"].ToString()
			);
	}
	
	/// <summary>
	/// Redraws the binding list on every GUI event: one row per visible binding with its name, a
	/// Key/Axis selector and the primary and secondary cells; after the rows it catches the next
	/// key or mouse press while editing and draws the axis popup.
	/// </summary>
	void DrawKeyBindingList ()
	{
		// Disables the list while the dropdown is open or a cell is being edited; the selected
		// cell turns GUI back on only for its own label.
		GUI.enabled = !presetDropdown.open && !editingKeys;
		
		Rect viewRect = new Rect (keyList.GetAlignedPos());
		Rect scrollRect = viewRect;
		scrollRect.x = scrollRect.y = 0;
		// Bindings are read as i + 1 for i from 0, so binding 0 is never listed.
		int keyCount = InputMapper.KeyCount - 1;
		// Rows are 20 units scaled by screen height ratio, so a ratio of 1.5 gives 30-pixel rows.
		Rect currentRow = new Rect(0, 0, viewRect.width, 20 * GUIControl.screenRatio.y);
		// Scroll content height counts only visible bindings, for example 40 visible rows of 20
		// gives 800.
		scrollRect.height = currentRow.height * InputMapper.VisibleKeyCount;
		// Column positions are relative to the scroll view and shifted right by one row height,
		// leaving room for the square clear or lock button drawn just left of each cell.
		int primaryXPos = (int)(priKey.GetAlignedPos().x - viewRect.x + currentRow.height);
		int secondaryXPos = (int)(secKey.GetAlignedPos().x - viewRect.x + currentRow.height);
		int nameXEnd = (int)(keyName.GetAlignedPos().xMax - viewRect.x);
		int displayButtonWidth = (int)(60 * GUIControl.screenRatio.y);
		float xPos = 0;
		float yPos = 0;
		
		Rect checkBox = priKey.GetAlignedPos ();
		Rect displayButton = new Rect (xPos, yPos, checkBox.width - currentRow.height, currentRow.height);
		// The square button is inset by 4 scaled units on each side, so a 20-unit row gives a 12
		// by 12 square at y 4.
		int offset = (int)(4 * GUIControl.screenRatio.y);
		Rect dropDown = new Rect (0, offset, currentRow.height - offset * 2,
		                          currentRow.height - offset * 2);
		KeyBinding keyBinding = null;
		int keytype = 0;
		
		GUI.skin = GUIControl.TheSkin;
		
		keyListScroll = GUI.BeginScrollView(viewRect, keyListScroll, scrollRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
		keyStyle.fontSize = (int)(11 * GUIControl.screenRatio.y);
		Vector2 mousePos = Event.current.mousePosition;
		bool mouseUp = Event.current.type == EventType.MouseUp && Event.current.button == 0;
		// Style 20 is shared by the whole skin, so its font size is saved here and restored after
		// the rows and after the popup.
		int fontSize = GUIControl.TheSkin.customStyles[20].fontSize;
		int VisibleCounter = 0;
		GUIControl.TheSkin.customStyles[20].fontSize = (int)(10 * GUIControl.screenRatio.y);
		for (int i = 0 ; i < keyCount ; i ++)
		{
			keyBinding = InputMapper.GetKeyBinding (i + 1);
			if (keyBinding.hidden || !keyBinding.MatchesAppID ())
				continue;
			// Row shading alternates on the visible count, so skipped bindings do not break the
			// stripes.
			if(VisibleCounter % 2 == 0)
				GUI.color = new Color(0.3f, 0.3f, 0.3f, alpha);
			else
				GUI.color = new Color(0.2f, 0.2f, 0.2f, alpha);
			GUI.DrawTexture(currentRow, GUIControl.TheSkin.box.normal.background);
			GUI.color = Color.white;
			GUI.color = GUI.color.ColorWithAlpha(alpha);
			// Names are drawn left-aligned with a 10-unit inset, then the offset goes back to zero
			// for the centered key cells.
			keyStyle.contentOffset = new Vector2 (10, keyStyle.contentOffset.y);
			keyStyle.alignment = TextAnchor.MiddleLeft;
			GUI.Label(currentRow, keyBinding.name, keyStyle);
			keyStyle.contentOffset = new Vector2 (0, keyStyle.contentOffset.y);
			keytype = (int)keyBinding.primaryBindingType;
			// Locked bindings get no selector; the grid's index is cast straight to
			// KeyBindingType, so the "Key" and "Axis" labels must stay in the enum's order.
			if (!keyBinding.locked)
			{
				keytype = GUI.SelectionGrid (new Rect (nameXEnd, currentRow.y + 3, displayButtonWidth, currentRow.height - 6), keytype,
			                       	new string[]{"Key", "Axis"}, 2, GUIControl.TheSkin.customStyles[20]);
			}
			if (keytype != (int)keyBinding.primaryBindingType)
			{
				keyBinding.primaryBindingType = (KeyBindingType)keytype;
				keyBinding.changed = true;
			}
			keyStyle.alignment = TextAnchor.MiddleCenter;

			// While editing, cells are shown as plain labels with no buttons, the selected one on
			// a dark box in yellow and the rest disabled.
			if (editingKeys)
			{
				if (keyBinding.primaryBindingType == KeyBindingType.Key)
				{
					checkBox.x = primaryXPos;//P1
					if (selectedRow == VisibleCounter && selectedColumn == 0)
					{
						GUI.color = new Color(0.08f, 0.08f, 0.08f, alpha);
						GUI.DrawTexture(checkBox, GUIControl.TheSkin.box.normal.background);
						GUI.color = Color.yellow;
						GUI.enabled = true;
					}
					else
						GUI.color = Color.white;
					GUI.color = GUI.color.ColorWithAlpha(alpha);
					GUI.Label(checkBox, keyBinding.primaryKey.ToString(), keyStyle);
					GUI.enabled = false;
					checkBox.x = secondaryXPos;//S1
					if (selectedRow == VisibleCounter && selectedColumn == 1)
					{
						GUI.color = new Color(0.08f, 0.08f, 0.08f, alpha);
						GUI.DrawTexture(checkBox, GUIControl.TheSkin.box.normal.background);
						GUI.color = Color.yellow;
						GUI.enabled = true;
					}
					else
						GUI.color = Color.white;
					GUI.color = GUI.color.ColorWithAlpha(alpha);
					GUI.Label(checkBox, keyBinding.secondaryKey.ToString(), keyStyle);
					GUI.enabled = false;
				}
				else
				{
					// An Axis-type binding shows only its axis name in the primary cell.
					checkBox.x = primaryXPos;
					GUI.Label(checkBox, keyBinding.primaryNiceName, keyStyle);
				}
			}
			else
			{
				if (keyBinding.primaryBindingType == KeyBindingType.Key)
				{
					// Locked Key bindings are drawn dimmed with a lock icon beside each cell and
					// have no buttons.
					if (keyBinding.locked)
					{
						GUI.color = Color.gray*Color.gray;
						GUI.color = GUI.color.ColorWithAlpha(alpha);
						dropDown.x = primaryXPos - dropDown.width;
						checkBox.x = primaryXPos;
						GUI.DrawTexture(dropDown, lockIcon);
						GUI.Label(checkBox, keyBinding.primaryKey.ToString(), keyStyle);
						dropDown.x = secondaryXPos- dropDown.width;
						checkBox.x = secondaryXPos;
						GUI.DrawTexture(dropDown, lockIcon);
						GUI.Label(checkBox, keyBinding.secondaryKey.ToString(), keyStyle);
					}
					else
					{
						dropDown.x = primaryXPos - dropDown.width;
						checkBox.x = primaryXPos;//P1
						// Hovering the square button darkens the cell it would clear.
						if(dropDown.Contains (mousePos))
						{
							GUI.color = new Color(0.13f,0.13f,0.13f,alpha);
							GUI.DrawTexture (checkBox, GUIControl.TheSkin.box.normal.background);
							GUI.color = Color.white;
							GUI.color = GUI.color.ColorWithAlpha(alpha);
						}
						// The square button left of a cell clears that slot to KeyCode.None and
						// marks the binding changed.
						if (GUI.Button(dropDown, string.Empty, GUIControl.TheSkin.customStyles[32]))
						{
							keyBinding.primaryKey = KeyCode.None;
							keyBinding.changed = true;
						}
						if(GUI.enabled)
						{
							// The cell is highlighted when hovered or selected, but only while the
							// list is enabled.
							if (checkBox.Contains (mousePos) || (selectedRow == VisibleCounter && selectedColumn == 0))
							{
								GUI.color = new Color(0.57f,0.57f,0.57f,alpha);
								GUI.DrawTexture (checkBox, GUIControl.TheSkin.box.normal.background);
								GUI.color = Color.black;
								GUI.color = GUI.color.ColorWithAlpha(alpha);
							}
						}
						GUI.Label(checkBox, keyBinding.primaryKey.ToString(), keyStyle);
						GUI.color = Color.white;
						GUI.color = GUI.color.ColorWithAlpha(alpha);
						// An invisible button over the cell starts editing: it records the visible
						// row, the loop index and column 0, and the press is then caught below.
						if (GUI.Button(checkBox, string.Empty, GUIStyle.none))
						{
							selectedRow = VisibleCounter;
							editingKeyIndex = i;
							selectedColumn = 0;
							editingKeys = true;
						}

						// The secondary cell repeats the primary layout, using column 1 and the
						// secondary slot.
						dropDown.x = secondaryXPos - dropDown.width;
						checkBox.x = secondaryXPos;//S1
						if(dropDown.Contains (mousePos))
						{
							GUI.color = new Color(0.13f,0.13f,0.13f,alpha);
							GUI.DrawTexture (checkBox, GUIControl.TheSkin.box.normal.background);
							GUI.color = Color.white;
							GUI.color = GUI.color.ColorWithAlpha(alpha);
						}
						if (GUI.Button(dropDown, string.Empty, GUIControl.TheSkin.customStyles[32]))
						{
							keyBinding.secondaryKey = KeyCode.None;
							keyBinding.changed = true;
						}
						if(GUI.enabled)
						{
							if (checkBox.Contains (mousePos) || (selectedRow == VisibleCounter && selectedColumn == 1))
							{
								GUI.color = new Color(0.57f,0.57f,0.57f,alpha);
								GUI.DrawTexture (checkBox, GUIControl.TheSkin.box.normal.background);
								GUI.color = Color.black;
								GUI.color = GUI.color.ColorWithAlpha(alpha);
							}
						}
						if (GUI.Button(checkBox, string.Empty, GUIStyle.none))
						{
							selectedRow = VisibleCounter;
							editingKeyIndex = i;
							selectedColumn = 1;
							editingKeys = true;
						}
						GUI.Label(checkBox, keyBinding.secondaryKey.ToString(), keyStyle);
					}
				}
				else
				{
					// Axis-type bindings have only a primary cell, and clicking it opens the axis
					// popup instead of waiting for a key.
					checkBox.x = primaryXPos;
					if (keyBinding.locked)
					{
						dropDown.x = primaryXPos - dropDown.width;
						GUI.color = Color.gray*Color.gray;
						GUI.color = GUI.color.ColorWithAlpha(alpha);
						GUI.DrawTexture(dropDown, lockIcon);
						GUI.Label(checkBox, keyBinding.primaryNiceName, keyStyle);
					}
					else
					{
						if(GUI.enabled)
						{
							if (checkBox.Contains (mousePos) || (selectedRow == VisibleCounter && selectedColumn == 0))
							{
								GUI.color = new Color(0.57f,0.57f,0.57f,1f);
								GUI.DrawTexture (checkBox, GUIControl.TheSkin.box.normal.background);
								GUI.color = Color.white;
								GUI.color = GUI.color.ColorWithAlpha(alpha);
								GUI.color = Color.black;
								GUI.color = GUI.color.ColorWithAlpha(alpha);
								GUI.Label(checkBox, keyBinding.primaryNiceName, keyStyle);
								// While the cell is hovered or selected, a dropdown icon fills a
								// square at its right edge.
								GUI.DrawTexture (new Rect (checkBox.xMax - checkBox.height, checkBox.y, checkBox.height, checkBox.height), dropdownIcon);
								GUI.color = Color.white;
								GUI.color = GUI.color.ColorWithAlpha(alpha);
							}
							else
							{
								GUI.Label(checkBox, keyBinding.primaryNiceName, keyStyle);
							}
						}
						else
						{
							GUI.Label(checkBox, keyBinding.primaryNiceName, keyStyle);
						}
						if (GUI.Button(checkBox, string.Empty, GUIStyle.none))
						{
							selectedRow = VisibleCounter;
							editingKeyIndex = i;
							selectedColumn = 0;
							editingKeys = true;
							useAxisPopup = true;
							popupOpenPercent = 0;
						}
					}
				}
				// Once a click has started editing, the help text switches to the ESC prompt;
				// OnUpdate sets the click prompt back when editing ends.
				if (editingKeys)
				{
					keyHelpLabel.text = Language.getText("Options", "Press [ESC] to cancel").ToUpper();
				}
			}
			// Positions move on only after a drawn row, so row placement follows VisibleCounter,
			// the same count stored in selectedRow.
			currentRow.y += currentRow.height;
			checkBox.y += currentRow.height;
			dropDown.y += currentRow.height;
			VisibleCounter++;
		}
		GUI.EndScrollView(true);

		GUIControl.TheSkin.customStyles[20].fontSize = fontSize;
		GUI.enabled = true;
		// GUI.Button reports a click on release, so the press that began the edit is not caught
		// here; a later key event or mouse press fills tempKeyDown, where mouse button 1 becomes
		// Mouse1 and a character-only key event gives KeyCode.None, which OnUpdate ignores.
		if (editingKeys && !useAxisPopup)
		{
			if (Event.current.isKey)
			{
				tempKeyDown = Event.current.keyCode;
				LogMgr.LogWarning(LogCategory.InputMapping, "pressed key: " + tempKeyDown);
			}
			else if(Event.current.type == EventType.MouseDown)
			{
				tempKeyDown = KeyCode.Mouse0 + Event.current.button;
				LogMgr.LogWarning(LogCategory.InputMapping, "pressed button: " + tempKeyDown);
			}
		}
		if (useAxisPopup)
		{
			// Uses the 20-unit row height before it is shrunk below, for example row 5 with scroll
			// 40 puts the popup at 5 × 20 − 40 = 60.
			int popupYPos = (int)(currentRow.height * selectedRow - keyListScroll.y);
			currentRow.height = 15 * GUIControl.screenRatio.y;
			checkBox.height = currentRow.height;
			GUIControl.TheSkin.customStyles[20].fontSize = (int)(10 * GUIControl.screenRatio.y);
			GUI.skin = GUIControl.TheSkin;

			//the popup list
			int itemCount = 4;
			int itemCount2 = Mathf.Min (itemCount, 6);
			Rect popupList = new Rect(viewRect.x - 5, viewRect.y + popupYPos, checkBox.width+14, currentRow.height * itemCount2 + 4);
			Rect viewScroll = new Rect(0, 0, popupList.width, currentRow.height * itemCount);
			// The popup lines up with the primary or secondary column of the selected cell.
			if (selectedColumn == 0)
			{
				popupList.x += primaryXPos;
			}
			else
			{
				popupList.x += secondaryXPos;
			}
			// When the popup would run past the bottom of the list, it is moved up by its opened
			// height less 20 scaled units, so it rises as popupOpenPercent grows.
			if (popupList.yMax > viewRect.yMax)
			{
				popupList.y -= popupList.height * popupOpenPercent - 20 * GUIControl.screenRatio.y;
			}
			checkBox.x = checkBox.y = 0;
			
			// A mouse press outside the popup cancels editing, with the same reset as ESC in
			// OnUpdate.
			if(Event.current.type == EventType.MouseDown && !popupList.Contains(Event.current.mousePosition)){
				editingKeys = false;
				useAxisPopup = false;
				popupOpenPercent = 0;
				selectedRow = selectedColumn = -1;
				editingKeyIndex = -1;
				tempKeyDown = KeyCode.None;
			}
			else
			{
				// The group's height is the popup height times popupOpenPercent, so items are
				// clipped until the popup has fully opened.
				GUI.BeginGroup(new Rect(popupList.x, popupList.y, popupList.width, popupList.height * popupOpenPercent));
				popupList.x = popupList.y = 0;
				GUI.Label(popupList, string.Empty, GUIControl.TheSkin.customStyles[20]);
				GUI.Label(popupList, string.Empty, GUIControl.TheSkin.customStyles[20]);
				// Insets the scroll area by two units on each side inside the popup's frame.
				popupList.xMin += 2;
				popupList.yMin += 2;
				popupList.xMax -= 2;
				popupList.yMax -= 2;
				int selectedAxis = -1;
				popupScroll = GUI.BeginScrollView(popupList, popupScroll, viewScroll, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
				keyBinding = InputMapper.GetKeyBinding(editingKeyIndex + 1);
				for (int i = 0 ; i < itemCount; i++)
				{
					if(i % 2 == 0)
					{
						GUI.color = new Color(1f, 1f, 1f, 0.06f * alpha);
						GUI.DrawTexture(checkBox, GUIControl.TheSkin.box.normal.background);
						GUI.color = Color.white;
						GUI.color = GUI.color.ColorWithAlpha(alpha);
					}
					// The button's index is the axis id passed to InputMapper for the nice name
					// and, when chosen, for the stored axis.
					if (GUI.Button (checkBox, InputMapper.GetAxisNiceName(i)))
						selectedAxis = i;
					checkBox.y += checkBox.height;
				}
				GUI.EndScrollView(true);
				GUI.EndGroup();
				GUIControl.TheSkin.customStyles[20].fontSize = fontSize;
				if (selectedAxis != -1)
				{
					editingKeys = false;
					useAxisPopup = false;
					keyBinding.primaryAxisID = selectedAxis;
					// Axis 0 stores an empty axis name, while the others store InputMapper's axis
					// name; all of them store the nice name and mark the binding changed.
					if (selectedAxis == 0)
					{
						keyBinding.priAxisName = string.Empty;
						keyBinding.primaryNiceName = InputMapper.GetAxisNiceName(selectedAxis);
						keyBinding.changed = true;
					}
					else
					{
						keyBinding.priAxisName = InputMapper.GetAxisName(selectedAxis);
						keyBinding.primaryNiceName = InputMapper.GetAxisNiceName(selectedAxis);
						keyBinding.changed = true;
					}
						
					// Picking an axis clears the selection and closes the popup in the same call.
					popupOpenPercent = 0;
					selectedRow = selectedColumn = -1;
					editingKeyIndex = -1;
					tempKeyDown = KeyCode.None;
				}
			}
		}
	}
	
	/// <summary>
	/// Deletes the first two stored key-configuration entries named by InputMapper, the same steps
	/// the Default dialog takes for the keys tab; it needs at least two names and does not touch
	/// any instance state.
	/// </summary>
	public static void DeleteStoredKeybindings ()
	{
		string[] names = InputMapper.GetConfigNames();
		PlayerPrefs2.DeleteKey(names[0]);
		PlayerPrefs2.DeleteKey(names[1]);
		LogMgr.LogWarning(LogCategory.InputMapping,"deleting config storage");
	}
}
