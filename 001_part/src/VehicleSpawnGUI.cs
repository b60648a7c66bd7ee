/*
 * Drives the vehicle selection screen shown at a spawn trigger: tabs choose a vehicle category,
 * the list holds that category's items, and the detail area shows stats, a 3D preview and any
 * cooldown. Show enables the tabs the active SpawnTrigger allows, then OnType asks the inventory
 * controller to load the category's list. OnItemListLoaded fills vehicleRefs and the list, and
 * OnList loads stats and the preview for the selected entry. OnUpdate handles key navigation,
 * recounts the team's vehicles every half second to flag tabs at their level limit, and enables or
 * disables the spawn button. OnSpawnButton rechecks the trigger, the allowed types and the team
 * limit before recording a cooldown and requesting the spawn.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Collections;

[Serializable]
public class VehicleSpawnGUI : INavigable
{
	/// <summary>
	/// Single instance reached by static members such as DoReset; Awake keeps the first one
	/// registered and only logs for any later one.
	/// </summary>
	public static VehicleSpawnGUI theInstance;

	public VehicleSpawnViewController controller;
	public InventoryGUI inventory;
	public SpawnTrigger triggerPrefab;

	public Label screenArea;

	public Label typeBG;
	public TabbedArea types;

	public TitleBar listTitle;
	public ScrollableList list;

	public Window detailArea;

	public Label titleBox;
	public Button spawnButton;
	public Button closeButton;

	public Label itemImage;
	public Button previewButton;
	public Label infoLabel;
  public Texture2D[] extendedVehicleImages;

	/// <summary>
	/// Items of the current category, parallel to list.items and indexed by list.selected; null
	/// from OnType until OnItemListLoaded supplies them.
	/// </summary>
	private ItemReference[] vehicleRefs;

	public CustomControl statsCustom;
	public Label noItems;
	public Label cooldown;
	private bool isInit;

	/// <summary>
	/// Stat table of the selected item from GetItemStats; OnSpawnButton reads its "ID" entry, so it
	/// must come from a successful OnList.
	/// </summary>
	private Hashtable stats;
	private string statString;
	private string valueString;
	private String infoString;

	/// <summary>
	/// Time.time after which OnUpdate recounts team vehicles; Show sets it to -1 to force a recount
	/// on the next update.
	/// </summary>
	private float nextCountCheckTime;
	private Vector2 infoScroll;
	/// <summary>
	/// Cached vehicle counts per category.
	/// </summary>
	public int[] vehicleCounts = new int[6];

	private SpawnTrigger trigger;

	/// <summary>
	/// Last whole-second cooldown written to the label, -1 meaning nothing written yet, so the text
	/// is rebuilt only when the value changes.
	/// </summary>
	private int lastCooldown = -1;
	/// <summary>
	/// Cooldown length of the selected vehicle in seconds, -1 when nothing is selected; passed to
	/// SetOperableCooldown on spawn.
	/// </summary>
	private int curCooldown;

	public override void Awake()
	{
		if (theInstance && theInstance != this)
			LogMgr.Log(LogCategory.GUI, "too many VehicleSpawnGUIs! go away!");
		else
			theInstance = this;
	}

	public override void OnStart()
	{
		// The red alt color marks a tab whose vehicle type is at the team limit;
		// UpdateVehicleCounts turns it on.
		for (int i = 0; i < types.tabs.Count; i++)
		{
			types.tabs[i].altColor = Color.red;
			types.tabs[i].useAltColor = false;
		}
	}

	public override void OnUpdate()
	{
		float infinity = float.PositiveInfinity;
		if (Input.GetKeyDown(KeyCode.L) && GameControllerScript.allowKeyInput)
		{
			// Only roles of 4 or above may drop a spawn trigger with the L key; it is placed where
			// the ray through the screen center hits and accepts every operable type.
			if (LobbyController.role < 4)
			{
				return;
			}
			Ray cameraRay = Camera.main.ViewportPointToRay(new Vector3(.5f, .5f, 0));
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast(cameraRay, out hit))
			{
				SpawnTrigger newTrigger = Instantiate(triggerPrefab, hit.point, Quaternion.identity);
				newTrigger.operableTypes = OperableTypeAttribute.Everything;
			}
		}

		if (InputMapper.GetKeyDown("Perform Action") && GameControllerScript.allowKeyInput)
		{
			// The action key toggles the menu only while the player stands in a spawn trigger, and
			// does not open it over another navigation menu.
			if (!SpawnTrigger.ActiveTrigger)
			{
				return;
			}
			if (showGUI)
				OnCloseButton(null);
			else if (!NavMenuViewController.IsVisible())
				NavMenuViewController.OnVehicleGUI();
		}

		// Everything below runs only while the menu is open.
		if (!IsOpen())
			return;

		if (InputMapper.GetKeyDown("Strafe Left"))
		{
			// Step left with wraparound, skipping disabled tabs; adding Count before the modulo
			// keeps the index from going negative. Stops after one full cycle if no tab is enabled.
			int tries = 0;
			do
			{
				// With seven tabs and tab 0 selected, (0 + 7 - 1) % 7 gives 6.
				types.selectedTab = (types.selectedTab + types.tabs.Count - 1) % types.tabs.Count;
			} while (!types.tabs[types.selectedTab].enabled && ++tries < types.tabs.Count);
			OnType(null);
		}
		if (InputMapper.GetKeyDown("Strafe Right"))
		{
			int tries = 0;
			do
			{
				// Same stepping to the right; with seven tabs, 6 wraps to (6 + 1) % 7 = 0.
				types.selectedTab = (types.selectedTab + 1) % types.tabs.Count;
			} while (!types.tabs[types.selectedTab].enabled && ++tries < types.tabs.Count);
			OnType(null);
		}

		if (InputMapper.GetKeyDown("Run Forward"))
		{
			// Up and down move the selection clamped to the list's ends and reload the details for
			// the new entry.
			list.selected = Mathf.Max(list.selected - 1, 0);
			OnList(null);
		}

		if (InputMapper.GetKeyDown("Run Backward"))
		{
			list.selected = Mathf.Min(list.selected + 1, (list.items == null ? 0 : list.items.Length) - 1);
			OnList(null);
		}

		// Once the player is operating something, a vehicle spawn menu still showing is closed.
		if (GameControllerScript.thePlayerController.operable)
		{
			if (NavMenuViewController.getMenuState() == MenuState.VehicleSpawn)
			{
				OnCloseButton(null);
				showGUI = false;
			}
		}

		//once soon after a change, check how many vans of each type on the team
		if (Time.time > nextCountCheckTime)
			UpdateVehicleCounts();
		//set the activity state of the spawn button
		if (types.selectedTab > -1)
		{
			// Shown only while the category has items; it may still be disabled below.
			spawnButton.activeSelf = vehicleRefs != null && vehicleRefs.Length > 0;

			bool onCooldown = false;
			float cooldownEndTime = -1;
			if (FeatureManager.operableCooldown)
			{
				if (spawnButton.activeSelf)
				{
					// Cooldowns are keyed by the selected item's ID and compared against network
					// time, not local time.
					int operableID = vehicleRefs[list.selected].itemID;
					cooldownEndTime = controller.GetOperableCooldown(operableID);
					onCooldown = cooldownEndTime > NetworkFunctions.network.GetNetworkTime();
				}

				if (onCooldown)
				{
					cooldown.activeSelf = true;

					// Cooldowns under an hour show a countdown; longer ones show a fixed locked
					// message, written once while lastCooldown is -1.
					if (curCooldown < 60 * 60)
					{
						int timeRemaining = Mathf.FloorToInt(cooldownEndTime - NetworkFunctions.network.GetNetworkTime());
						if (timeRemaining != lastCooldown)
						{
							// For 125 seconds left this gives "2m 5s"; exactly 60 stays in seconds
							// as "60s".
							if (timeRemaining > 60)
								cooldown.text = "On Cooldown: " + (timeRemaining / 60) + "m " + (timeRemaining % 60) + "s";
							else
								cooldown.text = "On Cooldown: " + timeRemaining + "s";
							lastCooldown = timeRemaining;
						}
					}
					else if (lastCooldown == -1)
					{
						cooldown.text = "Locked this match";
						lastCooldown = (int)infinity;
					}
				}
				else
				{
					cooldown.activeSelf = false;
					lastCooldown = -1;
				}
			}

			// Disabled while on cooldown or while the tab is flagged at its team limit, in which
			// case the "Too many" info label shows instead.
			spawnButton.disabled = onCooldown || types.tabs[types.selectedTab].useAltColor;

			infoLabel.activeSelf = types.tabs[types.selectedTab].useAltColor;
		}
		else
		{
			// No tab selected: hide and disable the button.
			spawnButton.activeSelf = false;
			spawnButton.disabled = true;
		}

		// alpha is stepped by the Fade coroutine started in Show and Hide, so these controls fade
		// with the screen.
		screenArea.Alpha(alpha);
		spawnButton.Alpha(alpha);
		closeButton.Alpha(alpha);
		cooldown.Alpha(alpha);

		// Width follows the text plus 20 units of padding, since the text changes per tab.
		infoLabel.position.width = infoLabel.GetSizeOfContent().x + 20;

		if (IsOpen())
		{
			inventory.vehicleInfoCustom.Alpha(alpha);
			inventory.vehicleArmorLegend.Alpha(alpha);
			inventory.showArmorButton.Alpha(alpha);
			inventory.vehicleInfoCustom.UpdateAlignedPos();
			inventory.vehicleArmorLegend.UpdateAlignedPos();
			inventory.showArmorButton.UpdateAlignedPos();
		}
	}

	public override void OnDraw()
	{
		// Draws nothing until Init has run and the skin exists.
		if (!GUIControl.TheSkin ||
			!showGUI ||
			!isInit)
			return;

		screenArea.Draw();

		spawnButton.Draw();
		closeButton.Draw();

		infoLabel.Draw();
		cooldown.Draw();

		inventory.vehicleInfoCustom.Draw();
	}

	public override bool IsOpen()
	{
		return showGUI;
	}

	public override void Init()
	{
		screenArea.Init();
		typeBG.Init();
		types.Init();
		listTitle.Init();
		list.Init();
		detailArea.Init();
		titleBox.Init();
		spawnButton.Init();
		closeButton.Init();
		itemImage.Init();
		infoLabel.Init();
		statsCustom.Init();
		noItems.Init();
		cooldown.Init();

		// Only these controls are children of screenArea; the buttons, info label and cooldown are
		// drawn separately in OnDraw.
		screenArea.AddChild(itemImage);
		screenArea.AddChild(typeBG);
		screenArea.AddChild(types);

		screenArea.AddChild(listTitle);
		screenArea.AddChild(list);

		screenArea.AddChild(detailArea);
		screenArea.AddChild(noItems);

		types.SetAction(OnType);
		list.SetAction(OnList);
		spawnButton.SetAction(OnSpawnButton);
		closeButton.SetAction((GUIControl.GUIAction)OnCloseButton);

		statsCustom.drawCall = new WindowManager.Callable(inventory.DrawVehicleInfo);


        // The two extra tabs become indices 5 and 6, matching the extended item tabs and list
        // titles in OnType; extendedVehicleImages needs at least two textures.
        if (FeatureManager.antiAirAndArtilleryVehicles)
		{
			Tab tmpTab = new Tab();
			tmpTab.image = extendedVehicleImages[0];
			tmpTab.altColor = Color.red;
			types.tabs.Add(tmpTab);

			tmpTab = new Tab();
			tmpTab.image = extendedVehicleImages[1];
			tmpTab.altColor = Color.red;
			types.tabs.Add(tmpTab);
		}
		
		types.SetValues(null);
		types.UpdateContents();
		// Start on the first tab so OnType has a valid index.
		types.selectedTab = 0;

		spawnButton.text = Language.getText("Menu", "Spawn").ToUpper();
		closeButton.text = Language.getText("Menu", "Close").ToUpper();
		infoString = Language.getText("HUD", "^0/^0 vehicles of this type");
		noItems.text = Language.getText("HUD", "No items to display").ToUpper();

		// Entering and leaving any SpawnTrigger now routes to this instance, which shows or hides
		// the interact prompt.
		SpawnTrigger.TriggerEnterEvent = new WindowManager.Callable(OnPlayerEnteredSpawn);
		SpawnTrigger.TriggerExitEvent = new WindowManager.Callable(OnPlayerLeftSpawn);

		noItems.activeSelf = false;
		cooldown.activeSelf = false;

		isInit = true;
		showGUI = false;
	}

	public override void Show()
	{
		// With no trigger active the screen cannot open, so the game menu is hidden and the fade
		// runs out instead.
		if (!SpawnTrigger.ActiveTrigger)
		{
			GameControllerScript.setGameMenuVisible(false);
			StartCoroutine(Fade(false));
		}
		else
		{
			StartCoroutine(Fade(true));

			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

			itemImage.activeSelf = false;

			// One enabled flag per tab, read from the trigger's type flags; the first five are set
			// unconditionally, so at least five tabs must exist, and the last two only with the
			// extended feature.
			bool[] values = new bool[types.tabs.Count];
			OperableTypeAttribute allowedTypes = SpawnTrigger.ActiveTrigger.operableTypes;
			values[0] = (allowedTypes & OperableTypeAttribute.Tank) != 0;
			values[1] = (allowedTypes & OperableTypeAttribute.APC) != 0;
			values[2] = (allowedTypes & OperableTypeAttribute.AttackHelicopter) != 0;
			values[3] = (allowedTypes & OperableTypeAttribute.TransportHelicopter) != 0;
			values[4] = (allowedTypes & OperableTypeAttribute.Transport) != 0;
			if (FeatureManager.antiAirAndArtilleryVehicles)
			{
				values[5] = (allowedTypes & OperableTypeAttribute.AntiAir) != 0;
				values[6] = (allowedTypes & OperableTypeAttribute.Artillery) != 0;
			}
			this.types.SetEnabledStates(values);
			// If the current tab isn't allowed, the first allowed one is chosen; if none is
			// allowed the selection stays as it was.
			if (!values[this.types.selectedTab])
				for (int i = 0; i < this.types.tabs.Count; ++i)
				{
					if (values[i])
					{
						this.types.selectedTab = i;
						break;
					}
				}

			// Forces UpdateVehicleCounts on the next update so the limit flags are fresh.
			nextCountCheckTime = -1;
			OnType(this.types);
			inventory.controller.setPreviewRendering(true);
			inventory.showArmorButton.activeSelf = true;
		}
	}

	public override void Hide()
	{
		StartCoroutine(Fade(false));
	}

	/// <summary>
	/// Resets list, details and preview, then asks the inventory controller to load the selected
	/// category; the list stays empty until OnItemListLoaded delivers the items.
	/// </summary>
	private void OnType(TabbedArea c)
	{
		inventory.controller.item3DPreview.clear();
		inventory.vehicleInfoCustom.activeSelf = false;
		vehicleRefs = null;
		noItems.activeSelf = false;

		int i = 0;
		string col2Name = string.Empty;
		if (types.tabs.Count > 0)
		{
			i = types.selectedTab;
			col2Name = types.tabs[i].text;
		}

		itemImage.activeSelf = false;
		list.items = null;
		list.selected = 0;
		statString = string.Empty;

		detailArea.title.text = string.Empty;
		detailArea.contentArea.text = string.Empty;
		titleBox.text = string.Empty;
		valueString = string.Empty;
		detailArea.activeSelf = false;
        // The tab index picks the category from the extended or the standard table, so both must
        // be ordered like the tabs.
        if (FeatureManager.antiAirAndArtilleryVehicles)
            inventory.controller.LoadItemList(inventory.extendedVehicleTabs[types.selectedTab], InventoryState.Vehicle);
        else
		    inventory.controller.LoadItemList(inventory.vehicleTabs[types.selectedTab], InventoryState.Vehicle);

		switch (types.selectedTab)
		{
			case 0: listTitle.text = Language.getText("Game Mode", "Tanks"); break;
			case 1: listTitle.text = Language.getText("Game Mode", "APCs"); break;
			case 2: listTitle.text = Language.getText("Game Mode", "Attack helicopters"); break;
			case 3: listTitle.text = Language.getText("Game Mode", "Transport helicopters"); break;
			case 4: listTitle.text = Language.getText("Game Mode", "Transports"); break;
			case 5: listTitle.text = Language.getText("Game Mode", "AntiAirs"); break;
			case 6: listTitle.text = Language.getText("Game Mode", "Artilleries"); break;
		}
		// The "^0" placeholder is replaced with the category title before upper-casing.
		infoLabel.text = Language.getText("HUD", "Too many ^0").Replace("^0", listTitle.text).ToUpper();
		infoLabel.position.width = infoLabel.GetSizeOfContent().x + 20;
	}

	/// <summary>
	/// Shows the selected entry: missing items or an item ID of -1 reset the details and cooldown,
	/// otherwise stats, vehicle data, default seat and weapon, and the 3D preview are loaded.
	/// </summary>
	public override void OnList(GUIControl c)
	{
		itemImage.activeSelf = false;

		if (vehicleRefs == null || vehicleRefs.Length == 0)
		{
			detailArea.title.text = "NONE";
			detailArea.contentArea.text = "NOTHING HERE";
			titleBox.text = "NONE";
			inventory.curVehicleData = null;
			stats = null;
			lastCooldown = -1;
			curCooldown = -1;
			return;
		}

		int curItemID = vehicleRefs[list.selected].itemID;
		if (curItemID == -1)
		{
			LogMgr.Log(LogCategory.GUI, "-1");
			detailArea.title.text = "NONE";
			detailArea.contentArea.text = "NOTHING HERE";
			titleBox.text = "NONE";
			inventory.curVehicleData = null;
			stats = null;
			lastCooldown = -1;
			curCooldown = -1;
			return;
		}

		stats = inventory.controller.GetItemStats(curItemID, vehicleRefs[list.selected].tier);

		statString = string.Empty;
		valueString = string.Empty;
		detailArea.title.text = (string)stats["Name"];
		detailArea.contentArea.text = string.Empty;
		titleBox.text = (string)stats["Name"];
		{
			string[] array = null;
			var list = stats["NumberedStats"] as List<string>;
			for (int i = 0; i < list.Count; i++)
			{
				// Each stat is "label;value" split on the semicolon, so "Speed;40" adds Speed and
				// 40 to the two columns; an entry without one uses its index as the label.
				array = list[i].Split(";"[0]);
				if (array.Length > 1)
				{
					statString += array[0] + "\n";
					valueString += array[1] + "\n";
				}
				else
				{
					statString += i + "\n";
					valueString += list[i] + "\n";
				}
			}
		}

		inventory.vehicleInfoCustom.activeSelf = true;
		// The armor legend shows only if the armor button is visible and toggled on.
		inventory.vehicleArmorLegend.activeSelf = inventory.showArmorButton.activeSelf && inventory.showArmorButton.active;
		inventory.curVehicleData = SpawnableDataManager.GetItem(vehicleRefs[list.selected].objectName) as OperableData;
		inventory.curVehicleData.displayName = vehicleRefs[list.selected].itemName;
		inventory.curVehicleSeat = 0;
		// Seat 0 is selected; its first weapon is preselected only when the seat has weapons,
		// otherwise -1 means none.
		if (inventory.curVehicleData.seatInfo != null && inventory.curVehicleData.seatInfo[0].weapons.Length > 0)
			inventory.curVehicleWeapon = 0;
		else
			inventory.curVehicleWeapon = -1;

		inventory.controller.LoadItem3DPreview(curItemID);

		// Resetting lastCooldown makes OnUpdate rewrite the cooldown text for the new item.
		lastCooldown = -1;
		curCooldown = inventory.curVehicleData.cooldown;
	}

	/// <summary>
	/// Checks run in order: active trigger, spawnable data found, trigger allows the vehicle, team
	/// below its limit; each failure after the first closes the menu with a log entry.
	/// </summary>
	private void OnSpawnButton(GUIControl c)
	{
		if (!SpawnTrigger.ActiveTrigger)
		{
			LogMgr.Log(LogCategory.GUI, "Not near a vehicle spawn!");
			return;
		}

		int itemID = (int)stats["ID"];
		var item = InventoryController.theInstance.masterItemList[itemID];
		var invItem = InventoryController.itemList[itemID];
		var itemData = SpawnableDataManager.GetItem(item.objectName);

		if (itemData == null)
		{
			LogMgr.Log(LogCategory.GUI, "can't get SpawnableData with itemID " + itemID + " and objectName " + item.objectName);
			NavMenuViewController.OnCloseVehicleGUI();
			return;
		}

		if (!SpawnTrigger.ActiveTrigger.Allows(itemData as OperableData))
		{
			HUDController.instance.printMessage(Language.getText("HUD", "Can't spawn that type of vehicle here."), Color.red, 2, false);
			LogMgr.Log(LogCategory.GUI, "Can't spawn this type of vehicle here!");
			NavMenuViewController.OnCloseVehicleGUI();
			return;
		}

		if (!CanSpawnMoreVehiclesOfType(invItem.itemType))
		{
			HUDController.instance.printMessage(Language.getText("HUD", "Your team has too many of that vehicle type."), Color.red, 5, false);
			LogMgr.Log(LogCategory.GUI, "Too many vehicles of type: " + invItem.itemType);
			NavMenuViewController.OnCloseVehicleGUI();
			return;
		}

		// The cooldown is recorded locally before the spawn request, starting at the current
		// network time.
		if (FeatureManager.operableCooldown)
			VehicleSpawnViewController.SetOperableCooldown(itemID, curCooldown);
		NavMenuViewController.OnCloseVehicleGUI();
		StartCoroutine(inventory.controller.SpawnVehicle(itemID, SpawnTrigger.ActiveTrigger.transform.position, SpawnTrigger.ActiveTrigger.transform.rotation));
	}

	private void OnCloseButton(GUIControl c)
	{
		NavMenuViewController.OnCloseVehicleGUI();
	}

	/// <summary>
	/// Fills the list from the loaded category; null or empty shows the "no items" label, otherwise
	/// names and rarity colors fill parallel arrays and the first entry is shown through OnList.
	/// </summary>
	public override void OnItemListLoaded(ItemCategory category)
	{
		vehicleRefs = inventory.controller.GetItemList(category, InventoryState.Vehicle);
		if (vehicleRefs == null)
		{
			noItems.activeSelf = true;
			return;
		}
		list.selected = 0;
		if (vehicleRefs.Length == 0)
		{
			noItems.activeSelf = true;
			list.items = null;
		}
		else
		{
			list.items = new string[vehicleRefs.Length];
			list.colors = new int[vehicleRefs.Length];
			list.extraText = new string[vehicleRefs.Length];
			// extraText and equippedStates are sized but left at their defaults.
			list.equippedStates = new int[vehicleRefs.Length];
			for (int i = 0; i < vehicleRefs.Length; i++)
			{
				list.items[i] = vehicleRefs[i].itemName;
				list.colors[i] = InventoryController.theInstance.masterItemList[vehicleRefs[i].itemID].rarity;
			}
			OnList(list);
		}
	}

	/// <summary>
	/// A preview finishing after the selection moved on is ignored; only the currently selected
	/// item is put into the preview.
	/// </summary>
	public override void On3DPreviewLoaded(int itemID)
	{
		if (vehicleRefs == null || vehicleRefs.Length == 0)
			return;

		int curItemID = vehicleRefs[list.selected].itemID;
		if (itemID == curItemID)
		{
			inventory.controller.LoadItemObjectIntoPreview(itemID);
			previewButton.activeSelf = false;
		}
	}

	public override void OnPlayerEnteredSpawn()
	{
		// Prompt text is the bracketed primary key of "Perform Action" followed by the localized
		// label.
		string keyString = "[" + InputMapper.GetKeyBinding("Perform Action").primaryKey + "] ";
		HUDController.ShowInteract(this, keyString + Language.getText("HUD", "Vehicle Selection").ToUpper());
	}

	public override void OnPlayerLeftSpawn()
	{
		HUDController.HideInteract(this);
		// Leaving the trigger also closes the menu.
		OnCloseButton(null);
	}

	/// <summary>
	/// Static reset: clears the active trigger, hides prompt and menu, and zeroes alpha so no fade
	/// remains.
	/// </summary>
	public static void DoReset()
	{
		SpawnTrigger.ActiveTrigger = null;
		theInstance.OnPlayerLeftSpawn();
		theInstance.showGUI = false;
		theInstance.alpha = 0;
	}

	/// <summary>
	/// Counts this team's objects with an item ID and owner set whose item type matches, then
	/// compares with the level limit; unlisted types get a limit of 0 and always return false.
	/// Example: maxTanks 3 with 3 existing tanks returns false.
	/// </summary>
	public static bool CanSpawnMoreVehiclesOfType(ItemType type)
	{
		DynamicObject dynoj;
		SpawnableObject spawnable;
		InventoryItem item;
		int existingCount = 0;

		//count how many of these things already exist for the team
		for (int x = 0; x < ClientScript.dynamicObjects.Length; x++)
		{
			dynoj = ClientScript.dynamicObjects[x];
			if (dynoj == null)
				continue;
			spawnable = dynoj.spawnable;
			if (!spawnable)
				continue;

			if (spawnable.itemID != -1
					&& spawnable.ownerID != -1
					&& spawnable.teamID == ClientScript.teamID)
			{
				item = InventoryController.itemList[spawnable.itemID];

				if (item.itemType == type)
					existingCount++;
			}
		}

		int maxCount = 0;

		if (type == ItemType.Tank) maxCount = LevelSettingsScript.theInstance.maxTanks;
		else if (type == ItemType.APC) maxCount = LevelSettingsScript.theInstance.maxAPCs;
		else if (type == ItemType.Transport) maxCount = LevelSettingsScript.theInstance.maxTransports;
		else if (type == ItemType.AttackHelicopter) maxCount = LevelSettingsScript.theInstance.maxAttackHelicopters;
		else if (type == ItemType.TransportHelicopter) maxCount = LevelSettingsScript.theInstance.maxTransportHelicopters;
		else if (type == ItemType.Jet) maxCount = LevelSettingsScript.theInstance.maxAircrafts;
		else if (type == ItemType.AntiAir)  maxCount = LevelSettingsScript.theInstance.maxAntiAirs;
		else if (type == ItemType.Artillery) maxCount = LevelSettingsScript.theInstance.maxArtilleries;

		return existingCount < maxCount;
	}

	/// <summary>
	/// Counts team vehicles of types Tank through Artillery into vehicleCounts at offset itemType -
	/// Tank, without the owner check CanSpawnMoreVehiclesOfType uses, then flags each enabled tab
	/// whose count reached its limit.
	/// </summary>
	private void UpdateVehicleCounts()
	{
		bool isEnabled = true;

		DynamicObject dynoj;
		SpawnableObject spawnable;
		InventoryItem item;

		vehicleCounts = new int[8];

		//count how many vehicles of these types already exist for the team
		for (int x = 0; x < ClientScript.dynamicObjects.Length; x++)
		{
			dynoj = ClientScript.dynamicObjects[x];
			if (dynoj == null)
				continue;
			spawnable = dynoj.spawnable;
			if (!spawnable)
				continue;

			if (spawnable.itemID != -1
					&& spawnable.teamID == ClientScript.teamID)
			{
				item = InventoryController.itemList[spawnable.itemID];
				if (item != null)
				{
					if (item.itemType >= ItemType.Tank && item.itemType <= ItemType.Artillery)
						vehicleCounts[item.itemType - ItemType.Tank]++;
				}
			}
		}

		// Each tab is compared with the count at its own item type's offset, which for tabs 2 to 4
		// differs from the tab index.
		types.tabs[0].useAltColor = types.tabs[0].enabled == isEnabled && vehicleCounts[0] >= LevelSettingsScript.theInstance.maxTanks;
		types.tabs[1].useAltColor = types.tabs[1].enabled == isEnabled && vehicleCounts[1] >= LevelSettingsScript.theInstance.maxAPCs;
		types.tabs[2].useAltColor = types.tabs[2].enabled == isEnabled && vehicleCounts[3] >= LevelSettingsScript.theInstance.maxAttackHelicopters;
		types.tabs[3].useAltColor = types.tabs[3].enabled == isEnabled && vehicleCounts[4] >= LevelSettingsScript.theInstance.maxTransportHelicopters;
		types.tabs[4].useAltColor = types.tabs[4].enabled == isEnabled && vehicleCounts[2] >= LevelSettingsScript.theInstance.maxTransports;
		if (FeatureManager.antiAirAndArtilleryVehicles)
		{
            types.tabs[5].useAltColor = types.tabs[5].enabled == isEnabled && vehicleCounts[6] >= LevelSettingsScript.theInstance.maxAntiAirs;
            types.tabs[6].useAltColor = types.tabs[6].enabled == isEnabled && vehicleCounts[7] >= LevelSettingsScript.theInstance.maxArtilleries;
		}

		// The next recount runs half a second later while the menu is open.
		nextCountCheckTime = Time.time + 0.5f;
	}
}
