/*
 * Builds the item, store and unlock lists for the inventory screen. UpdateCatAndType resets the
 * panel, works out the category from the selected tab and the type dropdown, and shows the widgets
 * for that tab. It then hands off to controller.LoadItemList for inventory and store, or to
 * LoadProgressionItems otherwise. UpdateItemList sorts the item references, marks equipped
 * entries, picks a current item and fills itemList or storeList before calling OnItem or
 * OnStoreItem. OnItem shows the selection's title, tier, buttons and 3D preview, and treats a
 * quick repeat click as equip or unequip. These methods share itemRefs, curItem, lastItemID, the
 * per-tab last*Tab indices and lastItemClickTime.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Hashtable = System.Collections.Hashtable;
using System.Collections;
using System.Collections.Generic;
public partial class InventoryGUI : INavigable
{
	/// <summary>
	/// Rebuilds the panel for the current tab and dropdown. It clears the list and hides every
	/// equip, add-on and box button and every equipped panel first. Each case then turns back on
	/// only what its tab needs. Both refresh timers are pushed to infinity, so periodic refresh
	/// stays off unless a case schedules it.
	/// </summary>
	private void UpdateCatAndType()
	{
		InventoryGUI inventoryGUI = this;
		// tabIndex indexes whichever header array the state and the simpleCharacters flag select
		// below.
		int tabIndex = categories.selectedTab;
		CategoryTabs categoryTabs = default(CategoryTabs);
		// Starting category. Most cases overwrite it, but store Bundles and Promotions keep this
		// value when the list is loaded.
		ItemCategory currentCategory = inventoryGUI.GetCurrentCategory();
		inventoryGUI.ClearItemList();
		inventoryGUI.UpdateListTitle();
		equipButton.text = Language.getText("Character", "Equip").ToUpper();
		unequipButton.text = Language.getText("Character", "Unequip").ToUpper();
		arenaBG.tex = null;
		arenaBG.useTexAsBG = false;
		arenaBG.activeSelf = false;
		nextQuickbarUpdateTime = float.PositiveInfinity;
		nextExpirationUpdateTime = float.PositiveInfinity;
		equipButton.activeSelf = false;
		unequipButton.activeSelf = false;
		activateAddonButton.activeSelf = false;
		deactivateAddonButton.activeSelf = false;
		openBoxButton.activeSelf = false;
		equippedWeapons.activeSelf = false;
		equippedGear.activeSelf = false;
		equippedConsumables.activeSelf = false;
		equipmentBackground.activeSelf = false;
		itemTitleBar.text = string.Empty;
		itemTitleExtra.text = string.Empty;
		itemTitleExtra2.text = string.Empty;
		itemNameParent.activeSelf = false;
		itemDetailParent.activeSelf = false;
		itemInfoCustom.activeSelf = false;
		attachmentParent.activeSelf = false;
		// Captured before any SetDropdownSelected call in the switch. The category lookups and the
		// last*Tab assignments below use this value, not the restored one.
		int selected = currentDropdown.selected;
		if (state == InventoryState.Inventory)
		{
			// lastCat keeps the resolved header. categoryTabs drives the switch.
			lastCat = (categoryTabs = (FeatureManager.simpleCharacters ? simpleInventoryHeaders[tabIndex] : inventoryHeaders[tabIndex]));
			unlockList.activeSelf = false;
			itemList.activeSelf = true;
			sellEquipGroup.activeSelf = true;
			storeList.activeSelf = false;
			// The loadout dropdown appears only for the weapon, gear and character tabs.
			loadoutDropdown.activeSelf = categoryTabs == CategoryTabs.Weapons || categoryTabs == CategoryTabs.Gear || categoryTabs == CategoryTabs.Characters;
			// Clears the current selection so that UpdateItemList chooses one again.
			SetCurItem(-1);
			switch (categoryTabs)
			{
			case CategoryTabs.Weapons:
				equipmentBackground.activeSelf = true;
				equippedWeapons.activeSelf = true;
				inventoryGUI.UpdateEquipment(EquipmentType.Weapons);
				inventoryGUI.SetDropdownSelected(lastWeaponTab);
				SetDressingRoomVisible(true);
				currentCategory = weaponTabs[selected];
				// Maps the weapon sub-category to an equipment slot: Melee is 2, Secondary is 1,
				// anything else is 0.
				switch (currentCategory)
				{
				case ItemCategory.Melee:
					selectedEquipmentSlot = 2;
					break;
				case ItemCategory.Secondary:
					selectedEquipmentSlot = 1;
					break;
				default:
					selectedEquipmentSlot = 0;
					break;
				}
				lastWeaponTab = selected;
				ResetDressingRoom();
				// Schedules an expiration refresh 30 seconds after the current Time.time.
				nextExpirationUpdateTime = Time.time + 30f;
				break;
			case CategoryTabs.Vehicles:
				inventoryGUI.SetDropdownSelected(lastVehicleTab);
				inventoryGUI.UpdateQuickbar(EquipmentType.Vehicles);
				SetDressingRoomVisible(false);
				// With the flag on, the extended tab array is indexed, so selected must be in
				// range for whichever array is chosen.
				currentCategory = ((!FeatureManager.antiAirAndArtilleryVehicles) ? vehicleTabs[selected] : extendedVehicleTabs[selected]);
				lastVehicleTab = selected;
				// Vehicles relabel the buttons as Assign and Unassign. The top of the method
				// restores the Equip and Unequip text for every other tab.
				equipButton.text = Language.getText("Character", "Assign").ToUpper();
				unequipButton.text = Language.getText("Character", "Unassign").ToUpper();
				break;
			case CategoryTabs.Gear:
				equipmentBackground.activeSelf = true;
				equippedGear.activeSelf = true;
				inventoryGUI.SetDropdownSelected(lastGearTab);
				inventoryGUI.UpdateEquipment(EquipmentType.Headgear);
				SetDressingRoomVisible(true);
				currentCategory = inventoryGUI.GetCurrentCategory();
				lastGearTab = selected;
				ResetDressingRoom();
				// For gear, the equipment slot is the dropdown index after the remembered gear tab
				// has been restored.
				selectedEquipmentSlot = currentDropdown.selected;
				break;
			case CategoryTabs.Items:
				inventoryGUI.SetDropdownSelected(lastItemTab);
				// These checks read the restored dropdown value. The later checks on
				// itemTypes[selected] read the value captured before the restore.
				if (itemTypes[currentDropdown.selected] == ItemType.Consumable)
				{
					equipmentBackground.activeSelf = true;
					inventoryGUI.UpdateQuickbar(EquipmentType.Consumables);
					equippedConsumables.activeSelf = true;
				}
				else if (itemTypes[currentDropdown.selected] == ItemType.AddOn)
				{
					inventoryGUI.UpdateEquipment(EquipmentType.Boosts);
				}
				SetDressingRoomVisible(false);
				currentCategory = ItemCategory.Items;
				// Only the consumable branch above turns on equippedConsumables, so this picks out
				// that case. Setting the quickbar time to now asks for an immediate refresh.
				if (equippedConsumables.activeSelf)
				{
					equipButton.text = Language.getText("Character", "Assign").ToUpper();
					unequipButton.text = Language.getText("Character", "Unassign").ToUpper();
					nextQuickbarUpdateTime = Time.time;
				}
				if (itemTypes[currentDropdown.selected] == ItemType.AddOn)
				{
					nextExpirationUpdateTime = Time.time + 30f;
				}
				if (itemTypes[selected] == ItemType.Consumable)
				{
					// With no equipment slot chosen (-1), the action buttons stay hidden.
					if (selectedEquipmentSlot == -1)
					{
						inventoryGUI.ClearActionButtons();
					}
				}
				else if (itemTypes[selected] == ItemType.MysteryBox)
				{
					openBoxButton.activeSelf = true;
				}
				lastItemTab = selected;
				break;
			case CategoryTabs.Characters:
				equipmentBackground.activeSelf = true;
				equippedWeapons.activeSelf = true;
				inventoryGUI.UpdateEquipment(EquipmentType.Characters);
				inventoryGUI.SetDropdownSelected(lastCharTab);
				SetDressingRoomVisible(true);
				currentCategory = characterTabs[selected];
				// BlueCharacter maps to character 0 and every other character tab maps to 1. The
				// store branch uses the dropdown index directly.
				selectedCharacter = ((currentCategory == ItemCategory.BlueCharacter) ? 0 : 1);
				lastCharTab = selected;
				ResetDressingRoom();
				break;
			}
		}
		else if (state == InventoryState.Store)
		{
			// In the store, storeList replaces itemList and the loadout controls are hidden.
			lastCat = (categoryTabs = (FeatureManager.simpleCharacters ? simpleStoreHeaders[tabIndex] : storeHeaders[tabIndex]));
			unlockList.activeSelf = false;
			itemList.activeSelf = false;
			sellEquipGroup.activeSelf = false;
			storeList.activeSelf = true;
			loadoutSelect.activeSelf = false;
			loadoutDropdown.activeSelf = false;
			switch (categoryTabs)
			{
			case CategoryTabs.Weapons:
				inventoryGUI.SetDropdownSelected(lastWeaponTab);
				inventoryGUI.UpdateEquipment(EquipmentType.Weapons);
				SetDressingRoomVisible(true);
				currentCategory = weaponTabs[selected];
				lastWeaponTab = selected;
				ResetDressingRoom();
				break;
			case CategoryTabs.Vehicles:
				inventoryGUI.SetDropdownSelected(lastVehicleTab);
				SetDressingRoomVisible(false);
				currentCategory = ((!FeatureManager.antiAirAndArtilleryVehicles) ? vehicleTabs[selected] : extendedVehicleTabs[selected]);
				lastVehicleTab = selected;
				equipButton.text = Language.getText("Character", "Assign").ToUpper();
				unequipButton.text = Language.getText("Character", "Unassign").ToUpper();
				break;
			case CategoryTabs.Gear:
				// Maps the category to an equipment type: LowerBody and UpperBody map to their own
				// types, and anything else maps to Headgear.
				if (currentCategory == ItemCategory.LowerBody)
				{
					inventoryGUI.UpdateEquipment(EquipmentType.LowerBody);
				}
				else if (currentCategory == ItemCategory.UpperBody)
				{
					inventoryGUI.UpdateEquipment(EquipmentType.UpperBody);
				}
				else
				{
					inventoryGUI.UpdateEquipment(EquipmentType.Headgear);
				}
				inventoryGUI.SetDropdownSelected(lastGearTab);
				SetDressingRoomVisible(true);
				// The category is read again here, after the remembered gear tab has been
				// restored.
				currentCategory = inventoryGUI.GetCurrentCategory();
				lastGearTab = selected;
				ResetDressingRoom();
				if (currentCategory == ItemCategory.LowerBody)
				{
					inventoryGUI.UpdateEquipment(EquipmentType.LowerBody);
				}
				else if (currentCategory == ItemCategory.UpperBody)
				{
					inventoryGUI.UpdateEquipment(EquipmentType.UpperBody);
				}
				else
				{
					inventoryGUI.UpdateEquipment(EquipmentType.Headgear);
				}
				break;
			case CategoryTabs.Items:
				inventoryGUI.SetDropdownSelected(lastItemTab);
				SetDressingRoomVisible(false);
				currentCategory = ItemCategory.Items;
				lastItemTab = selected;
				break;
			// Bundles and Promotions reset the dropdown to its first entry and leave
			// currentCategory as it was first read.
			case CategoryTabs.Bundles:
				inventoryGUI.SetDropdownSelected(0);
				SetDressingRoomVisible(true);
				break;
			case CategoryTabs.Promotions:
				inventoryGUI.SetDropdownSelected(0);
				break;
			case CategoryTabs.Characters:
				inventoryGUI.SetDropdownSelected(lastCharTab);
				inventoryGUI.UpdateEquipment(EquipmentType.Characters);
				SetDressingRoomVisible(true);
				currentCategory = characterTabs[selected];
				selectedCharacter = selected;
				lastCharTab = selected;
				ResetDressingRoom();
				break;
			}
		}
		else if (state == InventoryState.Progression)
		{
			itemList.activeSelf = false;
			sellEquipGroup.activeSelf = false;
			storeList.activeSelf = false;
			lastCat = (categoryTabs = progressionHeaders[tabIndex]);
			// Empties the unlock list until LoadProgressionItems fills it.
			unlockList.listCount = 0;
			unlockList.bgScaleMode = ScaleMode.ScaleToFit;
			unlockList.activeSelf = true;
			loadoutSelect.activeSelf = false;
			loadoutDropdown.activeSelf = false;
			switch (categoryTabs)
			{
			case CategoryTabs.Weapons:
				inventoryGUI.SetDropdownSelected(lastWeaponTab);
				inventoryGUI.UpdateEquipment(EquipmentType.Weapons);
				SetDressingRoomVisible(true);
				// curProgressionType is the numeric ProgressionType that LoadProgressionItems
				// reads. Arenas use 8, which is the value that LoadProgressionItems tests for its
				// arena branch.
				curProgressionType = (int)weaponUnlockHeaders[selected];
				ResetDressingRoom();
				break;
			case CategoryTabs.Vehicles:
				inventoryGUI.SetDropdownSelected(lastVehicleTab);
				SetDressingRoomVisible(false);
				curProgressionType = (int)vehicleUnlockHeaders[selected];
				break;
			case CategoryTabs.Gear:
				inventoryGUI.SetDropdownSelected(lastGearTab);
				SetDressingRoomVisible(true);
				curProgressionType = (int)gearUnlockHeaders[selected];
				ResetDressingRoom();
				break;
			case CategoryTabs.Arenas:
				inventoryGUI.SetDropdownSelected(0);
				// Arena thumbnails are stretched, while the other unlock lists keep ScaleToFit.
				unlockList.bgScaleMode = ScaleMode.StretchToFill;
				SetDressingRoomVisible(false);
				curProgressionType = 8;
				break;
			}
			// Starts on the first entry. LoadProgressionItems may move the selection to the entry
			// currently being unlocked.
			unlockList.selected = 0;
		}
		// Inventory and store lists come from the controller. Every other state builds the unlock
		// list here from curProgressionType.
		if (state == InventoryState.Inventory || state == InventoryState.Store)
		{
			controller.LoadItemList(currentCategory, state);
		}
		else
		{
			inventoryGUI.LoadProgressionItems(curProgressionType);
		}
	}

	/// <summary>
	/// Fills the sub-type dropdown for the current header, which GetCurrentHeader reads using
	/// useHighlighted. Bundles, Promotions and Arenas still get their names, but the dropdown stays
	/// hidden. The method ends by refreshing the item highlights.
	/// </summary>
	private void UpdateTypeDropdowns(bool useHighlighted)
	{
		InventoryGUI inventoryGUI = this;
		CategoryTabs currentHeader = inventoryGUI.GetCurrentHeader(useHighlighted);
		switch (currentHeader)
		{
		case CategoryTabs.Weapons:
			currentDropdown.SetInfo(weaponTypeNames);
			currentDropdown.activeSelf = true;
			break;
		case CategoryTabs.Gear:
			if (state == InventoryState.Inventory || state == InventoryState.Store)
			{
				currentDropdown.SetInfo(gearTypeNames);
			}
			else
			{
				// Progression gear takes its names from the controller's "gear" categories instead
				// of the fixed gearTypeNames.
				currentDropdown.SetInfo(controller.GetCategoryNames("gear"));
			}
			currentDropdown.activeSelf = true;
			break;
		case CategoryTabs.Vehicles:
			// Progression always uses the unlock names. Otherwise the flag picks the extended or
			// basic names, matching the tab array that UpdateCatAndType indexes with this
			// dropdown's selection.
			if (FeatureManager.antiAirAndArtilleryVehicles)
			{
				if (state == InventoryState.Progression)
				{
					currentDropdown.SetInfo(unlockVehicleTypeNames);
				}
				else
				{
					currentDropdown.SetInfo(extendedVehicleTypeNames);
				}
			}
			else if (state == InventoryState.Progression)
			{
				currentDropdown.SetInfo(unlockVehicleTypeNames);
			}
			else
			{
				currentDropdown.SetInfo(vehicleTypeNames);
			}
			currentDropdown.activeSelf = true;
			break;
		case CategoryTabs.Items:
			currentDropdown.SetInfo(itemTypeNames);
			currentDropdown.activeSelf = true;
			break;
		case CategoryTabs.Bundles:
			currentDropdown.activeSelf = false;
			currentDropdown.SetInfo(bundleTypeNames);
			break;
		case CategoryTabs.Promotions:
			currentDropdown.activeSelf = false;
			currentDropdown.SetInfo(promotionTypeNames);
			break;
		case CategoryTabs.Arenas:
			currentDropdown.activeSelf = false;
			currentDropdown.SetInfo(arenaTypeNames);
			break;
		case CategoryTabs.Characters:
			currentDropdown.SetInfo(characterTypeNames);
			currentDropdown.activeSelf = true;
			break;
		}
		inventoryGUI.UpdateItemHighlights();
	}

	/// <summary>
	/// Clamps a remembered index that is too large to 0. For example, a stored 4 with 3 entries
	/// becomes 0. Negative values pass through unchanged.
	/// </summary>
	private void SetDropdownSelected(int sel)
	{
		if (sel >= currentDropdown.listCount)
		{
			sel = 0;
		}
		currentDropdown.selected = sel;
	}

	/// <summary>
	/// Aligns the dropdown horizontally with r. hoverHeight is the vertical gap from r's top to the
	/// aligned position: for example, r.y 100 and aligned y 140 give 40.
	/// </summary>
	private void UpdateTypePosition(Rect r)
	{
		currentDropdown.position.x = r.x;
		currentDropdown.position.width = r.width;
		currentDropdown.UpdateAlignedPos();
		currentDropdown.hoverHeight = currentDropdown.GetAlignedPos().y - r.y;
	}

	/// <summary>
	/// Runs when the dropdown changes. A highlighted tab becomes lastCatTab and the selected tab,
	/// so picking an entry while a tab is hovered commits that tab. The choice is stored in the
	/// header's last*Tab before UpdateCatAndType runs, and that method restores it through
	/// SetDropdownSelected.
	/// </summary>
	private void OnTypeDropdown(GUIControl c)
	{
		InventoryGUI inventoryGUI = this;
		if (categories.highlightedTab != -1)
		{
			lastCatTab = categories.highlightedTab;
		}
		categories.selectedTab = lastCatTab;
		CategoryTabs currentHeader = inventoryGUI.GetCurrentHeader();
		// Bundles, Promotions and Arenas keep no remembered dropdown index.
		switch (currentHeader)
	{
	case CategoryTabs.Weapons:
		lastWeaponTab = currentDropdown.selected;
		break;
	case CategoryTabs.Vehicles:
		lastVehicleTab = currentDropdown.selected;
		break;
	case CategoryTabs.Gear:
		lastGearTab = currentDropdown.selected;
		break;
	case CategoryTabs.Items:
		lastItemTab = currentDropdown.selected;
		break;
	case CategoryTabs.Characters:
		lastCharTab = currentDropdown.selected;
		break;
	}
		inventoryGUI.UpdateCatAndType();
	}

	/// <summary>
	/// Resets the inventory list, the action buttons, the 3D preview and the cached current item
	/// data. storeList is left alone.
	/// </summary>
	private void ClearItemList()
	{
		InventoryGUI inventoryGUI = this;
		itemList.items = null;
		itemList.highlight = null;
		itemList.selected = -1;
		itemDescription.text = string.Empty;
		equipButton.activeSelf = false;
		unequipButton.activeSelf = false;
		sellButton.activeSelf = false;
		activateAddonButton.activeSelf = false;
		deactivateAddonButton.activeSelf = false;
		openBoxButton.activeSelf = false;
		controller.item3DPreview.clear();
		inventoryGUI.ClearActionButtons();
		curInventoryItem = null;
		curInventoryItemData = null;
		curInventoryItemCount = 0;
		curVehicleData = null;
		showArmorButton.activeSelf = false;
	}

	/// <summary>
	/// The store counterpart: it clears names and selection but leaves the colors, textures and
	/// costs arrays until UpdateItemList replaces them.
	/// </summary>
	private void ClearStoreList()
	{
		InventoryGUI inventoryGUI = this;
		storeList.itemNames = null;
		storeList.selected = -1;
		itemDescription.text = string.Empty;
		inventoryGUI.ClearActionButtons();
	}

	private void ClearPackageAndBundleIcons()
	{
		contentParent.activeSelf = false;
	}

	private void ClearActionButtons()
	{
		buyButton.activeSelf = false;
		sellButton.activeSelf = false;
		upgradeButton.activeSelf = false;
		equipButton.activeSelf = false;
		unequipButton.activeSelf = false;
	}

	private void UpdateItemList()
	{
		InventoryGUI inventoryGUI = this;
		CategoryTabs currentHeader = inventoryGUI.GetCurrentHeader();
		ItemCategory currentCategory = inventoryGUI.GetCurrentCategory(currentHeader);
		ItemType currentFilter = inventoryGUI.GetCurrentFilter(currentHeader, currentCategory);
		// Fetches references for the header, category and filter. The lists are then cleared, so
		// each call starts from an empty state.
		itemRefs = inventoryGUI.GetItemListByCatAndFilter(currentHeader, currentCategory, currentFilter);
		inventoryGUI.ClearItemList();
		inventoryGUI.ClearStoreList();
		inventoryGUI.ClearPackageAndBundleIcons();
		int index = default(int);
		// An empty result clears the stats, the store names, the current item and lastItemID, so
		// nothing stays selected.
		if (itemRefs.Length == 0)
		{
			itemStats = new Hashtable();
			storeList.itemNames = new string[0];
			SetCurItem(-1);
			SetLastItemID(-1);
			openBoxButton.activeSelf = false;
			itemTitleBar.text = string.Empty;
			itemTitleExtra.text = string.Empty;
			itemTitleExtra2.text = string.Empty;
		}
		else
		{
			// Sorts a copy. Rarity mode first orders by rarity, then sorts each rarity band by
			// name in place.
			List<ItemReference> list = new List<ItemReference>(itemRefs);
			if (itemSort == ItemSortType.Alphabetical)
			{
				list.Sort(new ItemRefNameComparer());
			}
			else if (itemSort == ItemSortType.Rarity)
			{
				list.Sort(new ItemRefRarityComparer());
				index = 0;
				int groupSize = default(int);
				// index marks where the current band starts and moves forward by groupSize after
				// each band.
				for (int i = 1; i < 6; i++)
				{
					// For bands 1..4 the size starts at 0 and is set by the scan. If no item of
					// rarity i exists, the size stays 0 and that band is skipped. Example:
					// rarities [1,1,2,5] give band sizes 0,2,0,0,1 for i=1..5.
					groupSize = ((i != 5) ? 0 : (list.Count - index));
					for (int j = index; j < list.Count; j++)
					{
						if (list[j].rarity == i)
						{
							groupSize = j - index;
							break;
						}
					}
					// Sorting bands by name in reverse under reverseSort means the full Reverse
					// below turns them back to A–Z inside each band while the rarity order flips.
					if (reverseSort)
					{
						list.Sort(index, groupSize, new ItemRefNameReverseComparer());
					}
					else
					{
						list.Sort(index, groupSize, new ItemRefNameComparer());
					}
					index += groupSize;
				}
			}
			// reverseSort reverses the finished order in both sort modes.
			if (reverseSort)
			{
				list.Reverse();
			}
			itemRefs = list.ToArray();
			// The selection is chosen again below: first a lastItemID match, then an equipped
			// item, then entry 0.
			SetCurItem(-1);
			string[] names = new string[itemRefs.Length];
			int[] equippedStates = new int[itemRefs.Length];
			index = 0;
			int slot = default(int);
			// Promotions only take the first entry matching lastItemID and mark nothing as
			// equipped.
			if (currentHeader == CategoryTabs.Promotions)
			{
				for (; index < itemRefs.Length; index++)
				{
					names[index] = itemRefs[index].itemName.ToUpper();
				}
				if (lastItemID != -1)
				{
					for (index = 0; index < itemRefs.Length; index++)
					{
						if (itemRefs[index].itemID != lastItemID)
						{
							continue;
						}
						SetCurItem(index);
						break;
					}
				}
			}
			else
			{
				for (index = 0; index < itemRefs.Length; index++)
				{
					names[index] = itemRefs[index].itemName.ToUpper();
					// There is no break here, so the last matching non-Package entry becomes
					// current.
					if (itemRefs[index].itemID == lastItemID && itemRefs[index].type != ItemType.Package)
					{
						SetCurItem(index);
					}
					slot = 0;
					// Consumables are compared only with the selected quickbar slot, and other
					// types with every eqItems slot. curEquippedItem is set only while it is still
					// -1, so an earlier value is kept.
					if (currentFilter == ItemType.Consumable)
					{
						if (state == InventoryState.Inventory || state == InventoryState.Store)
						{
							slot = quickbarSelected;
							if (slot > -1 && qbItems != null && qbItems[slot] != null && itemRefs[index] != null && qbItems[slot].itemID == itemRefs[index].itemID)
							{
								if (curEquippedItem == -1)
								{
									SetCurEquippedItem(index);
								}
								equippedStates[index] = 1;
							}
						}
					}
					else
					{
						for (slot = 0; slot < eqItems.Length; slot++)
						{
							if (eqItems[slot] != null && itemRefs[index] != null && eqItems[slot].itemID == itemRefs[index].itemID)
							{
								if (curEquippedItem == -1)
								{
									SetCurEquippedItem(index);
								}
								equippedStates[index] = 1;
							}
						}
					}
				}
			}
			// Fallback order. For example, with no lastItemID match and an equipped item at index
			// 3, curItem becomes 3.
			if (curItem == -1 && curEquippedItem != -1)
			{
				SetCurItem(curEquippedItem);
			}
			else if (curItem == -1 && curEquippedItem == -1)
			{
				SetCurItem(0);
			}
			InventoryItem inventoryItem = null;
			// extraText is sized for both modes, but only the inventory branch fills it.
			itemList.extraText = new string[names.Length];
			if (state == InventoryState.Inventory)
			{
				itemList.items = names;
				itemList.selected = curItem;
				itemList.colors = new int[names.Length];
				itemList.highlight = new bool[names.Length];
				itemList.equippedStates = equippedStates;
				index = 0;
				for (; index < names.Length; index++)
				{
					// Each row's color is the item's rarity and its extra text is the controller's
					// expiration string. Items in newItems are highlighted.
					InventoryItem listedItem = InventoryController.theInstance.masterItemList[itemRefs[index].itemID].getInventoryItem();
					itemList.colors[index] = listedItem.rarity;
					itemList.extraText[index] = controller.GetItemExpiration(listedItem.id);
					if (newItems.ContainsKey(listedItem.id))
					{
						itemList.highlight[index] = true;
					}
				}
				if (currentFilter == ItemType.MysteryBox)
				{
					// This branch runs only in Inventory, so the box button shows for the
					// mystery-box filter.
					openBoxButton.activeSelf = state == InventoryState.Inventory;
				}
				else
				{
					openBoxButton.activeSelf = false;
				}
				itemList.ScrollToCurrent();
				// Zeroing before the call makes Time.time − 0 exceed the double-click delay after
				// the first moments, so this automatic selection doesn't equip. Zeroing afterwards
				// stops it from pairing with the user's next click.
				lastItemClickTime = 0;
				inventoryGUI.OnItem(itemList);
				lastItemClickTime = 0;
			}
			else
			{
				storeList.itemNames = names;
				storeList.selected = curItem;
				storeList.colors = new int[names.Length];
				storeList.textures = new Texture2D[names.Length];
				storeList.coinCosts = new string[names.Length];
				storeList.honorCosts = new string[names.Length];
				ItemReference itemReference = null;
				string[] prices = null;
				int coins = default(int);
				int honors = default(int);
				for (index = 0; index < names.Length; index++)
				{
					itemReference = itemRefs[index];
					// Packages are priced by promo ID or by object name and category. They get
					// color 0 and a "(*)" suffix, and their preview is loaded.
					if (itemReference.type == ItemType.Package)
					{
						if (currentHeader == CategoryTabs.Promotions && itemReference.promoID != -1)
						{
							prices = controller.GetPromoPrices(itemReference.promoID);
						}
						else
						{
							prices = controller.GetPreviewPrices(itemReference.objectName, currentCategory);
						}
						storeList.colors[index] = 0;
						storeList.itemNames[index] += "(*)";
						controller.LoadPackagePreview(itemReference.objectName, currentCategory);
					}
					else
					{
						inventoryItem = InventoryController.theInstance.masterItemList[itemRefs[index].itemID].getInventoryItem();
						storeList.colors[index] = inventoryItem.rarity;
						if (currentHeader == CategoryTabs.Promotions && itemReference.promoID != -1)
						{
							prices = controller.GetPromoPrices(itemReference.promoID);
						}
						else
						{
							prices = controller.GetPreviewPrices(itemReference.itemID);
						}
					}
					// Entries 1 and 2 are shown as the cost strings. Entries 3 and 4 are parsed
					// into the reference's coins and honors, and a failed parse leaves the old
					// value.
					storeList.coinCosts[index] = prices[1];
					storeList.honorCosts[index] = prices[2];
					if (int.TryParse(prices[3], out coins))
					{
						itemReference.coins = coins;
					}
					if (int.TryParse(prices[4], out honors))
					{
						itemReference.honors = honors;
					}
					storeList.textures[index] = itemReference.thumbnail;
				}
				storeList.ScrollToCurrent();
				inventoryGUI.OnStoreItem(storeList);
			}
		}
	}

	/// <summary>
	/// Handles a selection in itemList. An empty list or no selection clears every detail widget
	/// and cached item field, then hides the details.
	/// </summary>
	private void OnItem(ScrollableList c)
	{
		InventoryGUI inventoryGUI = this;
		curPackageItem = -1;
		if (c.selected == -1 || c.items == null || c.items.Length == 0)
		{
			sellButton.activeSelf = false;
			SetCurItem(-1);
			SetLastItemID(-1);
			unlockAtIndicator.activeSelf = false;
			itemDescription.text = string.Empty;
			itemDetailParent.activeSelf = false;
			equipButton.activeSelf = false;
			unequipButton.activeSelf = false;
			openBoxButton.activeSelf = false;
			activateAddonButton.activeSelf = false;
			deactivateAddonButton.activeSelf = false;
			upgradeButton.activeSelf = false;
			itemTitleBar.text = string.Empty;
			itemTitleExtra.text = string.Empty;
			itemTitleExtra2.text = string.Empty;
			itemNameParent.activeSelf = false;
			itemInfoCustom.activeSelf = false;
			attachmentParent.activeSelf = false;
			showArmorButton.activeSelf = false;
			vehicleArmorLegend.activeSelf = false;
			curInventoryItem = null;
			curInventoryItemData = null;
			curInventoryItemCount = 0;
			curVehicleData = null;
			inventoryGUI.HideItemDetails();
			return;
		}
		sellButton.activeSelf = false;
		// Kept so a click on the item that is already current can be detected as a double click
		// further down.
		int previousItem = curItem;
		SetCurItem(c.selected);
		SetLastItemID(itemRefs[c.selected].itemID);
		unlockAtIndicator.activeSelf = false;
		if (itemRefs == null || itemRefs.Length == 0)
		{
			itemDetailParent.activeSelf = false;
			itemInfoCustom.activeSelf = false;
			equipButton.activeSelf = false;
			unequipButton.activeSelf = false;
			openBoxButton.activeSelf = false;
			curInventoryItem = null;
			curInventoryItemData = null;
			curInventoryItemCount = 0;
			curVehicleData = null;
			inventoryGUI.HideItemDetails();
			return;
		}
		ItemReference itemReference = null;
		if (c.selected > -1 && c.selected < itemRefs.Length)
		{
			itemReference = itemRefs[c.selected];
		}
		int itemID = itemReference.itemID;
		// The statNumbers flag chooses between numeric stats and the detail layout.
		if (FeatureManager.statNumbers)
		{
			inventoryGUI.FormatStats(itemReference);
		}
		else
		{
			inventoryGUI.FormatItemDetails(itemReference);
		}
		itemDescription.text = itemReference.itemName.ToUpper();
		itemTitleBar.text = itemReference.itemName.ToUpper();
		itemTitleBar.activeSelf = true;
		// A count of 3 gives the suffix "x3". A single item gets no suffix.
		if (itemReference.count > 1)
		{
			itemTitleExtra.text = "x" + itemReference.count;
		}
		else
		{
			itemTitleExtra.text = string.Empty;
		}
		itemTitleExtra.activeSelf = true;
		if (FeatureManager.tier)
		{
			upgradeButton.activeSelf = controller.isUpgradeAvailable(itemID);
			upgradeButton.highlight = true;
			// The tier label appears only for tier above 0 on weapons, shirts and legs. It is the
			// localized Tier word in upper case followed by the number.
			if (itemReference.tier > 0 && (itemReference.IsWeapon() || itemReference.type == ItemType.Shirt || itemReference.type == ItemType.Legs))
			{
				itemTitleExtra2.text = Language.getText("Character", "Tier").ToUpper() + " " + itemReference.tier;
				itemTitleExtra2.activeSelf = true;
			}
			else
			{
				itemTitleExtra2.text = string.Empty;
				itemTitleExtra2.activeSelf = false;
			}
		}
		else
		{
			itemTitleExtra2.text = string.Empty;
			itemTitleExtra2.activeSelf = false;
		}
		activateAddonButton.activeSelf = false;
		deactivateAddonButton.activeSelf = false;
		CategoryTabs categoryTabs = default(CategoryTabs);
		// The header is always taken from the inventory header arrays at the selected tab.
		categoryTabs = (FeatureManager.simpleCharacters ? simpleInventoryHeaders[categories.selectedTab] : inventoryHeaders[categories.selectedTab]);
		// On the Vehicles tab this block is skipped, so the equip buttons keep their earlier
		// state.
		if (categoryTabs != CategoryTabs.Vehicles)
		{
			if (itemReference.type == ItemType.Consumable)
			{
				// Unequip shows only when the consumable sits in the selected quickbar slot.
				// Otherwise equip is offered.
				int slotNumber = controller.GetEquippedSlotNumber(itemReference.itemID, itemReference.type);
				if (slotNumber == quickbarSelected)
				{
					equipButton.activeSelf = false;
					unequipButton.activeSelf = true;
				}
				else
				{
					equipButton.activeSelf = true;
					unequipButton.activeSelf = false;
				}
			}
			else if (itemReference.type == ItemType.AddOn)
			{
				// Exactly one of activate or deactivate shows, depending on whether the add-on is
				// equipped.
				activateAddonButton.activeSelf = !controller.isEquipped(itemReference.itemID);
				deactivateAddonButton.activeSelf = !activateAddonButton.activeSelf;
				equipButton.activeSelf = false;
				unequipButton.activeSelf = false;
			}
			else if (itemReference.type == ItemType.MysteryBox)
			{
				controller.LoadMysteryBoxItems(itemReference.itemID);
				itemTitleExtra.activeSelf = false;
				itemTitleExtra2.activeSelf = false;
			}
			else
			{
				equipButton.activeSelf = !controller.isEquipped(itemID);
				// Unequip is offered only for these gear types on the Gear tab. Other items show
				// equip only while they are not equipped.
				if (categoryTabs == CategoryTabs.Gear && (itemReference.type == ItemType.EyeWear || itemReference.type == ItemType.Mask || itemReference.type == ItemType.HeadGear || itemReference.type == ItemType.BackPack || itemReference.type == ItemType.Shirt))
				{
					unequipButton.activeSelf = !equipButton.activeSelf;
				}
				else
				{
					unequipButton.activeSelf = false;
				}
			}
		}
		// Selling needs both CanSellItem and a completed boot camp.
		sellButton.activeSelf = inventoryGUI.CanSellItem(itemReference) && ClientScript.hasCompletedBootCamp();
		// Dressing-room tabs load the item onto the character only when its asset is loaded and
		// the room should show. The loading label stays up while download progress is below 1.
		if (categoryTabs == CategoryTabs.Weapons || categoryTabs == CategoryTabs.Gear || categoryTabs == CategoryTabs.Characters)
		{
			controller.item3DPreview.clear();
			if (isCharacterAssetLoaded && ShouldDRBeVisible())
			{
				inventoryGUI.LoadDressingRoomItem(itemID);
				loadingLabel.activeSelf = controller.Get3DPreviewDownloadProgress(itemID) < 1f;
				controller.LoadItem3DPreview(itemID);
			}
		}
		else if (!ShouldDRBeVisible())
		{
			inventoryGUI.ClearDressingRoom();
			loadingLabel.activeSelf = true;
			controller.item3DPreview.clear();
			controller.LoadItem3DPreview(itemID);
		}
		// A second click on the same item within doubleClickEquipDelay seconds toggles it. With a
		// 0.5 delay, clicks at 10.0 and 10.3 toggle. Unequip or deactivate wins if shown, and
		// zeroing the time stops a third click from toggling again.
		if (curItem == previousItem && !(Time.time - lastItemClickTime > doubleClickEquipDelay))
		{
			lastItemClickTime = 0;
			if (unequipButton.activeSelf || deactivateAddonButton.activeSelf)
			{
				inventoryGUI.OnEquipButton(unequipButton);
			}
			else
			{
				inventoryGUI.OnEquipButton(equipButton);
			}
		}
		else
		{
			lastItemClickTime = Time.time;
		}
		// Viewing an item clears its new flag and its row highlight.
		if (newItems.ContainsKey(itemID))
		{
			newItems.Remove(itemID);
			itemList.highlight[c.selected] = false;
		}
		inventoryGUI.UpdateItemHighlights();
		inventoryGUI.PositionItemModules();
	}

	/// <summary>
	/// Fills unlockList for a progression type, with type 8 taking the arena branch. The player's
	/// level comes from ClientScript.reportedxp.
	/// </summary>
	private void LoadProgressionItems(int type)
	{
		int index = default(int);
		int level = ProgressionController.getLevel(ClientScript.reportedxp);
		if (type == 8)
		{
			itemRefs = null;
			ArenaProgression[] arenaProgression = ProgressionController.getArenaProgression();
			curProgress = ProgressionController.getProgress(ProgressionType.Arena);
			if (arenaProgression == null || arenaProgression.Length == 0)
			{
				unlockList.listCount = 0;
				return;
			}
			int visibleCount = arenaProgression.Length;
			// Arenas with level 255 are not counted. The fill loop then takes the first
			// visibleCount entries in array order.
			for (index = arenaProgression.Length - 1; index >= 0; index--)
			{
				if (arenaProgression[index].level == 255)
				{
					visibleCount--;
				}
			}
			if (visibleCount == 0)
			{
				unlockList.listCount = 0;
				return;
			}
			unlockList.listCount = visibleCount;
			unlockList.itemTextures = new Texture2D[visibleCount];
			unlockList.itemNames = new string[visibleCount];
			unlockList.itemStates = new int[visibleCount];
			unlockList.itemColors = new int[visibleCount];
			ArenaProgression arena = null;
			for (index = 0; index < visibleCount; index++)
			{
				arena = arenaProgression[index];
				NavMenuViewController.downloadArenaThumb(arena.id);
				unlockList.itemTextures[index] = (Texture2D)arena.thumbnail;
				unlockList.itemNames[index] = arena.name.ToUpper();
				// Entries before curProgress get state 0. The curProgress entry gets 1 and is
				// selected if the level is reached, and all others get 2. For example, curProgress
				// 2 with level 5 and arena level 4 gives 0, 0, 1, 2 and so on.
				if (curProgress > index)
				{
					unlockList.itemStates[index] = 0;
				}
				else if (curProgress == index && level >= arena.level)
				{
					unlockList.itemStates[index] = 1;
					unlockList.selected = index;
				}
				else
				{
					unlockList.itemStates[index] = 2;
				}
				unlockList.itemColors[index] = 0;
			}
			unlockList.ScrollToCurrent();
			OnProgressionItem(unlockList);
			return;
		}
		InventoryItem inventoryItem = null;
		ItemProgression[] progression = ProgressionController.getProgression((ProgressionType)type);
		curProgress = ProgressionController.getProgress((ProgressionType)type);
		// An empty progression also hides the dressing room and clears the 3D preview.
		if (progression == null || progression.Length == 0)
		{
			unlockList.listCount = 0;
			SetDressingRoomVisible(false);
			controller.item3DPreview.clear();
			return;
		}
		unlockList.listCount = progression.Length;
		unlockList.itemTextures = new Texture2D[progression.Length];
		unlockList.itemNames = new string[progression.Length];
		unlockList.itemStates = new int[progression.Length];
		unlockList.itemColors = new int[progression.Length];
		itemRefs = new ItemReference[progression.Length];
		for (index = 0; index < progression.Length; index++)
		{
			inventoryItem = progression[index].item;
			itemRefs[index] = new ItemReference();
			itemRefs[index].itemID = inventoryItem.id;
			// For types below 11 other than 9, the tier is the position plus 1, so index 2 gives
			// tier 3. Other types use tier 1.
			if (type < 11 && type != 9)
			{
				itemRefs[index].tier = index + 1;
			}
			else
			{
				itemRefs[index].tier = 1;
			}
			if (curProgress > index)
			{
				unlockList.itemStates[index] = 0;
			}
			else if (curProgress == index && level >= progression[index].level)
			{
				unlockList.itemStates[index] = 1;
				unlockList.selected = index;
			}
			else
			{
				unlockList.itemStates[index] = 2;
			}
			// Requests item info and the thumbnail download, then copies the image, title and
			// rarity into the row.
			controller.LoadItemInfo(inventoryItem.id);
			InventoryController.downloadThumb(InventoryController.itemList[inventoryItem.id]);
			unlockList.itemTextures[index] = inventoryItem.image;
			unlockList.itemNames[index] = inventoryItem.title.ToUpper();
			unlockList.itemColors[index] = inventoryItem.rarity;
		}
		unlockList.ScrollToCurrent();
		OnProgressionItem(unlockList);
	}
}
