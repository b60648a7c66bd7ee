/*
 * Drives the inventory, store and progression screen: it keeps the UI controls, the category and
 * type tables, and the per-frame state for the character preview and the category dropdowns.
 * OnStart builds the text styles, localizes every label table in place and publishes the vehicle
 * armor tables to static fields. OnUpdate runs only while showGUI is set and handles timed
 * refreshes, drag-rotation of the preview, button layout, hover-delayed dropdown popouts and
 * showing the dressing room once the character asset has loaded. OnDraw also needs init, lays out
 * the list column and then draws the root area.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class InventoryGUI : INavigable
{
	
	/// <summary>
	/// Supplies item3DPreview, which lets a drag start when an item model is previewed and whose
	/// view becomes the culling camera for the preview character.
	/// </summary>
	public InventoryViewController controller;
	
	public VehicleSpawnGUI vehicleGUI;
	
	public HomePageGUI homeGUI;
	
	public LandingPageGUI promoPage;
	
	/// <summary>
	/// Set to high detail in OnStart and turned about its vertical axis while the preview is
	/// dragged.
	/// </summary>
	public LocalCharacter characterPreview;
	
	public bool vehicleGUIOpen;
	
	public InventoryState state;
	
	[System.NonSerialized]
	public static bool setPlayerClass;
	
	public ControlGroup area;
	
	/// <summary>
	/// Its highlightedTab is read every frame to decide when the type dropdown pops out; -1 means
	/// no tab is hovered.
	/// </summary>
	public TabbedArea categories;
	
	/// <summary>
	/// Shared popout for whichever category tab is hovered; it is refilled and moved under that tab
	/// before each opening.
	/// </summary>
	public Dropdown currentDropdown;
	
	public Label listBG;
	
	public ScrollableList itemList;
	
	public Label listTitle;
	
	public ControlGroup itemArea;
	
	public TitleBar itemDescription;
	
	public TitleBar itemTitleBar;
	
	public ControlGroup sellEquipGroup;

	public Button equipButton;
	
	public Button unequipButton;

	public Button openBoxButton;

	public Button sellButton;

	public Button upgradeButton;
	
	public Quickbar quickBar;
	
	public Button activateAddonButton;
	
	public Button deactivateAddonButton;
	
	public StoreView storeList;
	
	public Label storeTitle;
	
	public Button buyButton;
	
	public Label arenaBG;
	
	public Label arenaOverlay;
	
	public Button unlockButton;
	
	public UnlockList unlockList;
	
	public Label unlockTitle;
	
	public Button unlockIcon;
	
	public Label unlockAtIndicator;
	
	/// <summary>
	/// Hit area for the preview: a left press inside it can start rotating the character.
	/// </summary>
	public Label dragTest;
	
	public Button resetPreviewButton;
	
	public Label loadoutBG;
	
	public Setting loadoutSelect;
	
	public Dropdown loadoutDropdown;
	
	public TabbedArea classSelect;
	
	public Label loadingLabel;
	
	public ControlGroup contentParent;
	
	public Label contentTitle;
	
	public Label contentSubtitle;
	
	public Label contentCount;
	
	public Label contentBG;
	
	public ItemListing contentListing;
	
	public ControlGroup itemNameParent;
	
	public Label itemTitle;
	
	public Label itemTitleExtra;
	
	public Label itemTitleExtra2;
	
	public Label itemDesc;
	
	public Label itemMapType;
	
	public Label itemMapInfo;
	
	public ControlGroup itemDetailParent;
	
	public Label itemDetailTitle;
	
	public Label itemDetailComp;
	
	public CustomControl itemInfoCustom;
	
	public CustomControl itemStatsCustom;
	
	public CustomControl vehicleInfoCustom;
	
	public CustomControl itemDetailMapModes;
	
	public ControlGroup attachmentParent;
	
	public Label attachmentTitle;
	
	public CustomControl attachmentCustom;

	public CustomControl vehicleArmorLegend;
	
	public Label equipmentBackground;
	
	public Label equipmentShadow;
	
	public CustomControl equippedWeapons;
	
	public CustomControl equippedGear;

	public CustomControl equippedConsumables;
	
	public Button showArmorButton;

	public CustomControl listSortButton;
	
	public int qbCount = 7;
	
	public Texture2D[] weaponTypeTextures;
	
	public Texture2D[] vehicleTypeTextures;

	public Texture2D[] gearCategoryTextures;
	
	public Texture2D[] itemTypeTextures;
	
	public Texture2D[] attachmentTextures;
	
	public Texture2D infoTexture;

	public int[] assaultMinimums;
	public int[] assaultMaximums;

	public int[] supportMinimums;
	public int[] supportMaximums;

	public int[] sniperMinimums;
	public int[] sniperMaximums;

	public int[] demoMinimums;
	public int[] demoMaximums;

	public int[] shotgunMinimums;
	public int[] shotgunMaximums;

	public int[] pistolMinimums;
	public int[] pistolMaximums;

	public int[] meleeMinimums;
	public int[] meleeMaximums;

	public int minArmor;
	public int maxArmor;
	
	public Texture2D[] mapTypeIcons;

	public Texture2D[] gameModeIcons;
	
	public Texture2D[] simpleCharacterTextures;

	/// <summary>
	/// Inspector values; OnStart turns the number strings into ints for the static copy, so each
	/// entry must parse as an integer.
	/// </summary>
	public Color[] vehicleArmorColors;
	public string[] vehicleArmorNumbers;

	/// <summary>
	/// Static view of the armor colors, shared across instances; OnStart assigns the instance array
	/// itself, so both names refer to one array.
	/// </summary>
	[System.NonSerialized]
	public static Color[] VehicleArmorColors;
	[System.NonSerialized]
	public static int[] VehicleArmorNumbers;

	public Font regularFont;

	public Texture2D sortButtonTex;

	public Texture2D sortReverseTex;

	string boxCatNames;

	/// <summary>
	/// Category tab sets per screen; the simple variants swap the Gear tab for Characters and, in
	/// the store, drop Bundles.
	/// </summary>
	CategoryTabs[] inventoryHeaders = new CategoryTabs[] { CategoryTabs.Weapons, CategoryTabs.Vehicles, CategoryTabs.Gear, CategoryTabs.Items };
	CategoryTabs[] simpleInventoryHeaders = new CategoryTabs[] { CategoryTabs.Weapons, CategoryTabs.Vehicles, CategoryTabs.Characters, CategoryTabs.Items };
	
	CategoryTabs[] storeHeaders = new CategoryTabs[] { CategoryTabs.Promotions, CategoryTabs.Items, CategoryTabs.Weapons, CategoryTabs.Vehicles, CategoryTabs.Bundles, CategoryTabs.Gear };
	CategoryTabs[] simpleStoreHeaders = new CategoryTabs[]{ CategoryTabs.Promotions, CategoryTabs.Items, CategoryTabs.Weapons, CategoryTabs.Vehicles, CategoryTabs.Characters };

	CategoryTabs[] progressionHeaders = new CategoryTabs[] { CategoryTabs.Arenas, CategoryTabs.Weapons, CategoryTabs.Vehicles, CategoryTabs.Gear };
	
	/// <summary>
	/// Six weapon categories in the same order as weaponTypeNames and weaponUnlockHeaders.
	/// </summary>
	ItemCategory[] weaponTabs = new ItemCategory[] { ItemCategory.Assault, ItemCategory.Support, ItemCategory.Sniper, ItemCategory.Demolitions, ItemCategory.Secondary, ItemCategory.Melee };
	
	[System.NonSerialized]
	public ItemCategory[] vehicleTabs = new ItemCategory[] { ItemCategory.Tank, ItemCategory.APC, ItemCategory.AttackHelicopter, ItemCategory.TransportHelicopter, ItemCategory.Transport };

	/// <summary>
	/// Adds AntiAir and Artillery to the base vehicle tabs; extendedVehicleTypeNames lists them in
	/// the same order.
	/// </summary>
	[System.NonSerialized]
	public ItemCategory[] extendedVehicleTabs = new ItemCategory[] { ItemCategory.Tank, ItemCategory.APC, ItemCategory.AttackHelicopter, ItemCategory.TransportHelicopter, ItemCategory.Transport, ItemCategory.AntiAir, ItemCategory.Artillery };
	
	ItemCategory[] gearTabs = new ItemCategory[] { ItemCategory.Head, ItemCategory.UpperBody, ItemCategory.LowerBody };
	
	ItemCategory[] characterTabs = new ItemCategory[] { ItemCategory.BlueCharacter, ItemCategory.RedCharacter };
	
	/// <summary>
	/// Twelve gear item types, one per entry of gearTypeNames in the same order.
	/// </summary>
	ItemType[] gearTypes = new ItemType[] { ItemType.HeadGear, ItemType.Mask, ItemType.EyeWear, ItemType.Skin, ItemType.Vest, ItemType.Shirt, ItemType.Hands, ItemType.BackPack, ItemType.WebGear, ItemType.Legs, ItemType.Foot, ItemType.Belts };
	
	ItemType[] itemTypes = new ItemType[] { ItemType.Consumable, ItemType.AddOn, ItemType.MysteryBox };
	
	ItemType[] vehicleTypes = new ItemType[] { ItemType.Tank, ItemType.APC, ItemType.AttackHelicopter, ItemType.TransportHelicopter, ItemType.Transport };
	
	ItemType[] extendedVehicleTypes = new ItemType[] { ItemType.Tank, ItemType.APC, ItemType.AttackHelicopter, ItemType.TransportHelicopter, ItemType.Transport, ItemType.AntiAir, ItemType.Artillery };
	
	ItemType[] characterTypes = new ItemType[] { ItemType.BlueCharacter, ItemType.RedCharacter };
	
	ProgressionType[] weaponUnlockHeaders = new ProgressionType[] { ProgressionType.Assault, ProgressionType.Support, ProgressionType.Sniper, ProgressionType.Demolitions, ProgressionType.Secondary, ProgressionType.Melee };
	
	ProgressionType[] gearUnlockHeaders = new ProgressionType[] { ProgressionType.Helmet1, ProgressionType.Helmet2, ProgressionType.Armor1, ProgressionType.Armor2 };
	
	ProgressionType[] vehicleUnlockHeaders = new ProgressionType[] { ProgressionType.Tank, ProgressionType.APC, ProgressionType.Helicopter, ProgressionType.Transport, ProgressionType.AntiAir, ProgressionType.Artillery  };
	
	ProgressionType[] arenaUnlockHeaders = new ProgressionType[] { ProgressionType.Arena };
	
	/// <summary>
	/// Keys for Language.getText; SetupLocalization replaces each entry with its upper-cased
	/// translation.
	/// </summary>
	string[] weaponTypeNames = new string[] { "Assault", "Support", "Sniper", "Demolitions", "Secondary", "Melee" };

	string[] gearTypeNames = new string[] { "Head", "Mask", "Eyes", "Skin", "Vest", "Shirt", "Gloves", "Backpack", "Web gear", "Pant", "Boots", "Belt" };
	
	[System.NonSerialized]
	public string[] vehicleTypeNames = new string[] { "Tank", "APC", "Attack heli", "Transport heli", "Transport" };

	[System.NonSerialized]
	public string[] extendedVehicleTypeNames = new string[] { "Tank", "APC", "Attack heli", "Transport heli", "Transport", "Anti-Air", "Artillery" };

	/// <summary>
	/// Unlock screens use a single helicopter entry, matching vehicleUnlockHeaders' six entries.
	/// </summary>
	[System.NonSerialized]
	public string[] unlockVehicleTypeNames = new string[] { "Tank", "APC", "Helicopter", "Transport", "Anti-Air", "Artillery" };
	
	string[] itemTypeNames = new string[] { "Consumables", "Boosts", "Chests" };

	string[] bundleTypeNames = new string[] { "Bundles" };

	string[] promotionTypeNames = new string[] { "Promotions" };

	string[] arenaTypeNames = new string[] { "Arenas" };

	string[] characterTypeNames = new string[] { "Blue Character", "Red Character" };
	
	string[] weaponSlotNames = new string[] { "Primary", "Secondary", "Melee", "Blue Character", "Red Character" };
	
	[System.NonSerialized]
	public CategoryTabs lastCat;
	
	int lastWeaponTab;
	
	int lastVehicleTab;
	
	[System.NonSerialized]
	public int lastGearTab;
	
	[System.NonSerialized]
	public int lastGearCat;
	
	[System.NonSerialized]
	public int lastCharTab;
	
	int lastItemTab;
	
	int lastItemID;
	
	[System.NonSerialized]
	public int maxLines = -1;
	
	bool init;
	
	ItemReference[] itemRefs;
	
	System.Collections.Hashtable itemStats;
	
	ItemReference[] qbItems;
	
	ItemReference[] eqItems;
	
	ItemReference[] packageItems;
	
	int curItem;
	
	int curProgressionType;
	
	int curProgress;
	
	int curEquippedItem;
	
	int curPackageItem;
	
	InventoryItem curInventoryItem;
	
	ItemData curInventoryItemData;
	
	int curInventoryItemCount;
	
	int curItemDamage;
	
	int curItemMinDamage;
	
	int curItemArmor;
	
	string compString;
	
	[System.NonSerialized]
	public OperableData curVehicleData;
	
	[System.NonSerialized]
	public int curVehicleSeat;
	
	[System.NonSerialized]
	public int curVehicleWeapon;

	bool vehicleDropdownOpen;

	float vehicleDropdownOpenPercent;

	float doubleClickEquipDelay = .35f;

	/// <summary>
	/// OnDraw closes the vehicle dropdown when a mouse-down lands outside this rectangle.
	/// </summary>
	Rect vehicleDropdownScreenPos;

	Vector2 infoScroll;
	
	/// <summary>
	/// True from a left press inside dragTest until the button is released; while set, OnUpdate
	/// rotates the preview.
	/// </summary>
	bool dragDown;
	
	float lastItemClickTime;
	
	/// <summary>
	/// Previous frame's highlighted tab, used to detect when hovering moves to another tab or off
	/// the tabs.
	/// </summary>
	int lastHighlightedCategory;
	
	bool didDropdownHaveMouse;
	
	int lastCatTab = -1;

	/// <summary>
	/// Time.time after which the hovered tab's dropdown may open; Mathf.Infinity means no tab is
	/// hovered, so nothing pops out.
	/// </summary>
	float nextPopoutTime;

	/// <summary>
	/// Previous frame's open flag, so activeSelf is toggled only on open and close edges.
	/// </summary>
	bool wasDropdownOpen;

	/// <summary>
	/// When Time.time passes this, OnUpdate refreshes the quickbar counts.
	/// </summary>
	private float nextQuickbarUpdateTime;

	/// <summary>
	/// When Time.time passes this, OnUpdate refreshes item expirations.
	/// </summary>
	private float nextExpirationUpdateTime;

	/// <summary>
	/// Whether character load progress had reached 1 as of the last frame; its rising edge sets up
	/// the dressing room once.
	/// </summary>
	private bool isCharacterAssetLoaded;
	
	string[] attachmentNames = new string[] { "Silencer", "Reflex sight", "Optic sight", "Foregrip", "Extended magazine", "Custom skin", "Scope", "Laser", "Flashlight", "Iron sight", "Bipod", "Variable scope", "Guided missile", "Lock-on", "Lead bullet", "Steel core", "Steel tip", "Hollow point", "Buckshot", "Slug" };
	
	string[] packageDescriptions;
	
	string[] statNames = new string[] { "Damage", "Accuracy", "Magnification", "Stability", "Range", "Fire Rate", "Reload Speed", "Capacity", "Armor" };

	int[] itemStatNames;

	float[] itemStatValues;

	float[] itemStatDeltas;

	string[] itemStatText;

	EquipmentInfo[] eqInfo;
	
	int selectedEquipmentSlot;
	
	int selectedCharacter;
	
	int quickbarSelected;
	
	Texture2D[] quickbarTextures;
	
	int[] attachmentList;
	
	int[] supportedModes;
	
	string statString;
	
	string valueString;
	
	string bonusString;
	
	int statLineCount;
	
	GUIStyle statStyle1;
	
	GUIStyle statStyle2;
	
	int drawOption;
	
	bool sortDropdownOpen;

	bool reverseSort;

	ItemSortType itemSort;

	float sortDropdownPercent;

	/// <summary>
	/// Created empty in OnStart.
	/// </summary>
	Dictionary<int, InventoryItem> newItems;

	public override void OnStart ()
	{
		// The GUI starts hidden; OnUpdate and OnDraw do nothing until showGUI is set.
		characterPreview.highDetail = true;
		showGUI = false;
		// Needs loadoutSelect, loadoutDropdown and the buttons to be assigned, since it writes
		// their text.
		SetupLocalization();
		newItems = new Dictionary<int, InventoryItem>();
		if (FeatureManager.damageOverDistance)
		{
			contentParent.screenAnchor.width = .35f;
			itemNameParent.screenAnchor.width = .35f;
			itemInfoCustom.screenAnchor.width = .35f;
			itemDetailParent.screenAnchor.width = .35f;
		}
		else
		{
			contentParent.screenAnchor.width = .35f;
			itemNameParent.screenAnchor.width = .35f;
			itemInfoCustom.screenAnchor.width = .35f;
			itemDetailParent.screenAnchor.width = .35f;
		}
		// Two copies of the skin label style: statStyle1 left-aligned and statStyle2
		// right-aligned, both white, word-wrapped and not clipped.
		statStyle1 = new GUIStyle(GUIControl.TheSkin.label);
		statStyle2 = new GUIStyle(GUIControl.TheSkin.label);
		statStyle1.font = regularFont;
		statStyle2.font = regularFont;
		statStyle1.alignment = TextAnchor.MiddleLeft;
		statStyle2.alignment = TextAnchor.MiddleRight;
		statStyle1.clipping = TextClipping.Overflow;
		statStyle2.clipping = TextClipping.Overflow;
		statStyle1.wordWrap = true;
		statStyle2.wordWrap = true;
		statStyle1.normal.textColor = Color.white;
		statStyle2.normal.textColor = Color.white;
		// int.Parse throws FormatException on any entry that is not a plain integer, which stops
		// OnStart there.
		VehicleArmorColors = vehicleArmorColors;
		VehicleArmorNumbers = new int[vehicleArmorNumbers.Length];
		
		for (int i = 0; i < vehicleArmorNumbers.Length; i++)
			VehicleArmorNumbers[i] = int.Parse(vehicleArmorNumbers[i]);
	}
	
	public override void OnUpdate ()
	{
		if (!showGUI)
			return;

		// Timed refreshes run only while the screen is shown.
		if (Time.time > nextExpirationUpdateTime)
			UpdateItemExpirations();

		if (Time.time > nextQuickbarUpdateTime)
			UpdateQuickbarCounts();

		// A release ends the drag; if the release event is missed, the button no longer being held
		// ends it too. While held, each frame turns the character by -AimH * 6.5 degrees, so AimH
		// 0.5 gives -3.25 degrees.
		if (Input.GetMouseButtonUp(0))
			dragDown = false;
		else if (dragDown)
		{
			if (!Input.GetMouseButton(0))
				dragDown = false;
			else if (characterPreview && characterPreview.theCharacter)
				characterPreview.theCharacter.transform.Rotate(new Vector3(0, -InputMapper.GetAxis("AimH") * 6.5f, 0)); // this allows control of a gamepad right stick as well
		}
		else if (Input.GetMouseButtonDown(0) && dragTest.containsMouse && (characterPreview && characterPreview.theCharacter || controller.item3DPreview.HasPreview())
			&& !(sellButton.activeSelf && sellButton.containsMouse)
			&& !(equipButton.activeSelf && equipButton.containsMouse)
			&& !(unequipButton.activeSelf && unequipButton.containsMouse)
			&& !(deactivateAddonButton.activeSelf && activateAddonButton.containsMouse)
			&& !(unlockButton.activeSelf && unlockButton.containsMouse)
			&& !(upgradeButton.activeSelf && upgradeButton.containsMouse)
			&& !(openBoxButton.activeSelf && openBoxButton.containsMouse)
			&& !WindowManager.IsAnyWindowOpen())
		{
			dragDown = true;
		}
		// keep weapons visible
		if (characterPreview && characterPreview.theCharacter && characterPreview.theCharacter.weapon && characterPreview.theCharacter.weapon.gameObject.layer != 19)
			RCUtils.setGUILayerRecursively(characterPreview.theCharacter.weapon.transform);
		
		// The whole control tree follows this screen's fade alpha.
		area.Alpha(alpha);
		
		// reposition the upgrade and equip buttons...
		if (sellButton.activeSelf)
			upgradeButton.position.x = sellButton.GetAlignedPos().width + 30;
		else
			upgradeButton.position.x = 15;
		
		// When the sell or upgrade button is shown, equip and unequip move down to y 30 with
		// anchor .05; otherwise they go back to y 15 with anchor 0.
		if (sellButton.activeSelf || upgradeButton.activeSelf)
		{
			equipButton.position.y = unequipButton.position.y = 30;
			equipButton.screenAnchor.y = unequipButton.screenAnchor.y = .05f;
		}
		else
		{
			equipButton.position.y = unequipButton.position.y = 15;
			equipButton.screenAnchor.y = unequipButton.screenAnchor.y = 0;
		}

		// Once the hover delay has passed over an enabled tab, the dropdown closes at once and is
		// rebuilt and moved under the tab if the hovered tab changed or it was closed. It reopens
		// only with more than one entry, so a single-type category shows no popout. Over a
		// disabled tab or no tab, it closes unless the mouse is on it.
		if (Time.time > nextPopoutTime)
		{
			if (categories.highlightedTab >= 0 && categories.tabs[categories.highlightedTab].enabled)
			{
				if ((currentDropdown.open && categories.highlightedTab != lastHighlightedCategory) || !currentDropdown.open)
				{
					currentDropdown.SetOpen(false, true);
					UpdateTypeDropdowns(true);
					UpdateTypePosition(categories.GetTabPosition(categories.highlightedTab));
					if (currentDropdown.listCount > 1)
						currentDropdown.SetOpen(true);
				}
			}
			else if (!currentDropdown.containsMouse)
				currentDropdown.SetOpen(false);
		}
		else if (categories.highlightedTab != lastHighlightedCategory && categories.highlightedTab == -1)
			currentDropdown.SetOpen(false);
		
		// On a hover change onto a tab, a closed dropdown waits hoverTime seconds; one that is
		// closing gets -1, which Time.time always exceeds, so the next frame switches at once.
		// Leaving the tabs sets Infinity.
		if (categories.highlightedTab != lastHighlightedCategory)
		{
			lastHighlightedCategory = categories.highlightedTab;
			if (categories.highlightedTab > -1)
			{
				if (!currentDropdown.open)
					SetNextPopoutTime(Time.time + currentDropdown.hoverTime);
				else if (currentDropdown.closing)
					SetNextPopoutTime(-1);
				lastCatTab = categories.highlightedTab;
			}
			else
				SetNextPopoutTime(Mathf.Infinity);
		}
		
		// activeSelf follows open only on the frames where it changes, so it can be toggled
		// elsewhere between edges.
		if (currentDropdown.open && !wasDropdownOpen)
			currentDropdown.activeSelf = true;
		else if (wasDropdownOpen && !currentDropdown.open)
			currentDropdown.activeSelf = false;
		
		wasDropdownOpen = currentDropdown.open;
		// Keeps the dropdown aligned with the hovered tab every frame.
		if (categories.highlightedTab != -1)
			UpdateTypePosition(categories.GetTabPosition(categories.highlightedTab));

		// The dressing room is set up only on the frame load progress first reaches 1, and only if
		// it should be visible then.
		var charWasLoaded = isCharacterAssetLoaded;
		isCharacterAssetLoaded = promoPage.controller.GetCharacterLoadProgress() >= 1;
		var visibleDR = ShouldDRBeVisible();
		// Display 3d stuff when we are done loading 3d modals
		if (isCharacterAssetLoaded && !charWasLoaded)
			if(visibleDR)
			{
				ResetDressingRoom();
				// The character ignores culling and culls against the preview camera; it is forced
				// visible only in the Character state.
				if (characterPreview.theCharacter.cullingComponent != null)
				{
					characterPreview.theCharacter.IgnoreCulling(true);
					characterPreview.theCharacter.cullingComponent.SetCamera(controller.item3DPreview.view);
					if(state == InventoryState.Character)
						characterPreview.theCharacter.SetCullingVisible(true, true);
				}
				SetDressingRoomVisible(true);
			}

		// The loading indicator shows while the asset is still loading and the dressing room
		// should be visible.
		promoPage.SetCharacterLoadingVisible(!isCharacterAssetLoaded && visibleDR);

		// Escape closes the vehicle dropdown.
		if (vehicleDropdownOpen && Input.GetKeyDown(KeyCode.Escape))
			vehicleDropdownOpen = false;
	}
	
	public override void OnDraw ()
	{
		// Drawing also needs init, unlike OnUpdate, which checks only showGUI.
		if (!init || !showGUI)
			return;
		
		// The backdrop height tracks the list's actual height scaled by the list's anchor height.
		listBG.screenAnchor.height = itemList.GetActualHeight() * itemList.screenAnchor.height;
		
		// Padding is 20 pixels scaled to the screen; a y ratio of 1.5 gives 30.
		int padding = (int)(20 * GUIControl.screenRatio.y);
		// With the equipment panel shown, the title, list and loadout selector start one padding
		// past its right edge; otherwise one padding from the left.
		if (equipmentBackground.activeSelf)
		{
			listTitle.position.x = equipmentBackground.GetAlignedPos().xMax + padding;
			itemList.position.x = equipmentBackground.GetAlignedPos().xMax + padding;
			loadoutSelect.position.x = equipmentBackground.GetAlignedPos().xMax + padding;
		}
		else
		{
			listTitle.position.x = padding;
			itemList.position.x = padding;
			loadoutSelect.position.x = padding;
		}

		// A mouse-down outside the vehicle dropdown closes it, and the area is not drawn for that
		// event.
		if (vehicleDropdownOpen && Event.current.type == EventType.MouseDown && !vehicleDropdownScreenPos.Contains(Event.current.mousePosition))
			vehicleDropdownOpen = false;
		else
			area.Draw();
	}
	
	/// <summary>
	/// Overwrites the label arrays in place with upper-cased translations from the "Character",
	/// "GUI" or "Store" tables.
	/// </summary>
	private void SetupLocalization()
	{
		// Set up localization strings for each language
		for (int i = 0; i < weaponTypeNames.Length; i++)
			weaponTypeNames[i] = Language.getText("Character", weaponTypeNames[i]).ToUpper();
		
		for (int i = 0; i < gearTypeNames.Length; i++)
			gearTypeNames[i] = Language.getText("GUI", gearTypeNames[i]).ToUpper();
		
		// Only the vehicle name set matching the feature flag is translated.
		if (!FeatureManager.antiAirAndArtilleryVehicles)
		{
			for (int i = 0; i < vehicleTypeNames.Length; i++)
				vehicleTypeNames[i] = Language.getText("Character", vehicleTypeNames[i]).ToUpper();
		}
		else
		{
			for (int i = 0; i < extendedVehicleTypeNames.Length; i++)
				extendedVehicleTypeNames[i] = Language.getText("Character", extendedVehicleTypeNames[i]).ToUpper();
		}
		
		for (int i = 0; i < unlockVehicleTypeNames.Length; i++)
			unlockVehicleTypeNames[i] = Language.getText("Character", unlockVehicleTypeNames[i]).ToUpper();
		
		for (int i = 0; i < itemTypeNames.Length; i++)
			itemTypeNames[i] = Language.getText("Character", itemTypeNames[i]).ToUpper();
		
		for (int i = 0; i < bundleTypeNames.Length; i++)
			bundleTypeNames[i] = Language.getText("GUI", bundleTypeNames[i]).ToUpper();
		
		for (int i = 0; i < promotionTypeNames.Length; i++)
			promotionTypeNames[i] = Language.getText("GUI", promotionTypeNames[i]).ToUpper();
		
		for (int i = 0; i < arenaTypeNames.Length; i++)
			arenaTypeNames[i] = Language.getText("GUI", arenaTypeNames[i]).ToUpper();
		
		for (int i = 0; i < weaponSlotNames.Length; i++)
			weaponSlotNames[i] = Language.getText("Character", weaponSlotNames[i]).ToUpper();

		for (int i = 0; i < characterTypeNames.Length; i++)
			characterTypeNames[i] = Language.getText("Character", characterTypeNames[i]).ToUpper();
		
		
		// Three captions, one per package kind: pick one, contains all, may contain.
		packageDescriptions = new string[3];
		packageDescriptions[0] = Language.getText("Character", "Please pick one item").ToUpper();
		
		packageDescriptions[1] = Language.getText("Character", "Contains all these items").ToUpper();
		
		packageDescriptions[2] = Language.getText("Character", "May contain these items").ToUpper();
		
		for (int i = 0; i < statNames.Length; i++)
			statNames[i] = Language.getText("Store", statNames[i]).ToUpper();
		
		for (int i = 0; i < attachmentNames.Length; i++)
			attachmentNames[i] = Language.getText("Character", attachmentNames[i]).ToUpper();
		
		// loadoutSelect.values must hold at least eight entries; each becomes the translated word
		// plus its number with no space, such as a "LOADOUT" translation giving LOADOUT1 to
		// LOADOUT8. The dropdown then gets the same array.
		for (int i = 0; i < 8; i++)
			loadoutSelect.values[i] = Language.getText("Character", "Loadout").ToUpper() + (i + 1);
		loadoutDropdown.SetInfo(loadoutSelect.values);
		
		upgradeButton.text = Language.getText("Store", "Upgrade").ToUpper();
		attachmentTitle.text = Language.getText("Character", "Attachments").ToUpper();
		equipButton.text = Language.getText("Character", "Equip").ToUpper();
		openBoxButton.text = Language.getText("Store", "Open").ToUpper();
		sellButton.text = Language.getText("Character", "Sell").ToUpper();
		activateAddonButton.text = Language.getText("Character", "Activate").ToUpper();
		deactivateAddonButton.text = Language.getText("Character", "Deactivate").ToUpper();
		showArmorButton.text = Language.getText("Character", "Armor").ToUpper();
	}
	
	/// <summary>
	/// Open means shown; init is not considered.
	/// </summary>
	public override bool IsOpen ()
	{
		return showGUI;
	}
}
