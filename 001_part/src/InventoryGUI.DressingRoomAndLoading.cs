/*
 * Builds the character preview, shown here as the dressing room, from equipped items, and fills
 * the store detail and content panels. It also handles the controller's asynchronous callbacks for
 * mystery boxes, packages, item lists, item info and equipped items. Selection handlers such as
 * OnStoreItem show what they can at once and ask the controller for missing data. The matching
 * On...Loaded callback then checks that the selection still matches and writes into the shared
 * itemRefs, packageItems and contentListing state. Dressing room calls do nothing until
 * characterPreview exists and isCharacterAssetLoaded is true.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

public partial class InventoryGUI : INavigable
{

	/// <summary>
	/// Rebuilds every preview slot from the controller's equipped items, then reloads and shows the
	/// preview. It returns silently when the preview or the character asset is not ready, so
	/// callers can invoke it at any time.
	/// </summary>
	public override void ResetDressingRoom()
	{
		InventoryGUI inventoryGUI = this;
		if (!characterPreview)
		{
			return;
		}
		if (!this.isCharacterAssetLoaded)
		{
			return;
		}
		inventoryGUI.ClearDressingRoom();
		ItemReference[] equippedItems = this.controller.GetEquippedItems(EquipmentType.Weapons);
		// Weapon slot 0 is used only if it holds an item with an id above -1. Otherwise the
		// preview falls back to item id 11.
		if (equippedItems != null && equippedItems.Length > 0 && equippedItems[0] != null && equippedItems[0].itemID > -1)
		{
			this.characterPreview.weapon = equippedItems[0].itemID;
		}
		else
		{
			this.characterPreview.weapon = 11;
		}
		int slotIndex;
		// In simple-character mode only one team field is filled: selectedCharacter 0 reads slot 0
		// into blueCharacter and 1 reads slot 1 into redCharacter. Both fields are zeroed first,
		// so the other team shows 0.
		if (FeatureManager.simpleCharacters)
		{
			equippedItems = this.controller.GetEquippedItems(EquipmentType.Characters);
			this.characterPreview.redCharacter = 0;
			this.characterPreview.blueCharacter = 0;
			if (equippedItems != null && equippedItems.Length > 0)
			{
				if (this.selectedCharacter == 0 && equippedItems[0] != null)
				{
					this.characterPreview.blueCharacter = equippedItems[0].itemID;
				}
				else if (this.selectedCharacter == 1 && equippedItems[1] != null)
				{
					this.characterPreview.redCharacter = equippedItems[1].itemID;
				}
			}
		}
		else
		{
			equippedItems = this.controller.GetEquippedItems(EquipmentType.Headgear);
			// Slots are zeroed before the scan so an item that is no longer equipped does not stay
			// on the preview from an earlier call.
			this.characterPreview.skin = 0;
			this.characterPreview.headGear = 0;
			this.characterPreview.eyeWear = 0;
			this.characterPreview.mask = 0;
			if (equippedItems != null && equippedItems.Length > 0)
			{
				slotIndex = 0;
				for (; slotIndex < equippedItems.Length; slotIndex++)
				{
					if (equippedItems[slotIndex] != null)
					{
						if (equippedItems[slotIndex].type == ItemType.HeadGear)
						{
							this.characterPreview.headGear = equippedItems[slotIndex].itemID;
						}
						else if (equippedItems[slotIndex].type == ItemType.Skin)
						{
							this.characterPreview.skin = equippedItems[slotIndex].itemID;
						}
						else if (equippedItems[slotIndex].type == ItemType.EyeWear)
						{
							this.characterPreview.eyeWear = equippedItems[slotIndex].itemID;
						}
						else
						{
							// Any headgear-category type other than HeadGear, Skin or EyeWear is
							// treated as a mask. When two items map to the same field, the later
							// array slot wins.
							this.characterPreview.mask = equippedItems[slotIndex].itemID;
						}
					}
				}
			}
			equippedItems = this.controller.GetEquippedItems(EquipmentType.UpperBody);
			this.characterPreview.vest = 0;
			this.characterPreview.shirt = 0;
			this.characterPreview.backpack = 0;
			this.characterPreview.webgear = 0;
			this.characterPreview.gloves = 0;
			if (equippedItems != null && equippedItems.Length > 0)
			{
				slotIndex = 0;
				for (; slotIndex < equippedItems.Length; slotIndex++)
				{
					if (equippedItems[slotIndex] != null)
					{
						if (equippedItems[slotIndex].type == ItemType.Vest)
						{
							this.characterPreview.vest = equippedItems[slotIndex].itemID;
						}
						else if (equippedItems[slotIndex].type == ItemType.Shirt)
						{
							this.characterPreview.shirt = equippedItems[slotIndex].itemID;
						}
						else if (equippedItems[slotIndex].type == ItemType.BackPack)
						{
							this.characterPreview.backpack = equippedItems[slotIndex].itemID;
						}
						else if (equippedItems[slotIndex].type == ItemType.WebGear)
						{
							this.characterPreview.webgear = equippedItems[slotIndex].itemID;
						}
						else
						{
							// Any upper-body type other than Vest, Shirt, BackPack or WebGear
							// falls through to gloves.
							this.characterPreview.gloves = equippedItems[slotIndex].itemID;
						}
					}
				}
			}
			equippedItems = this.controller.GetEquippedItems(EquipmentType.LowerBody);
			this.characterPreview.pants = 0;
			this.characterPreview.belt = 0;
			this.characterPreview.boots = 0;
			if (equippedItems != null && equippedItems.Length > 0)
			{
				slotIndex = 0;
				for (; slotIndex < equippedItems.Length; slotIndex++)
				{
					if (equippedItems[slotIndex] != null)
					{
						if (equippedItems[slotIndex].type == ItemType.Legs)
						{
							this.characterPreview.pants = equippedItems[slotIndex].itemID;
						}
						else if (equippedItems[slotIndex].type == ItemType.Belts)
						{
							this.characterPreview.belt = equippedItems[slotIndex].itemID;
						}
						else
						{
							// Any lower-body type other than Legs or Belts falls through to boots.
							this.characterPreview.boots = equippedItems[slotIndex].itemID;
						}
					}
				}
			}
		}
		// load runs only after every slot field is set, so the character is built once with the
		// full outfit. The object is then activated and its hierarchy moved onto the GUI layer.
		this.characterPreview.load(true, this.selectedCharacter, true);
        characterPreview.gameObject.SetActive(true);
		RCUtils.setGUILayerRecursively(this.characterPreview.transform);
	}

	/// <summary>
	/// An id of -1 means no item and is ignored. Otherwise the id indexes masterItemList, and a
	/// null InventoryItem from that entry is skipped.
	/// </summary>
	private void LoadDressingRoomItem(int itemID)
	{
		InventoryGUI inventoryGUI = this;
		if (itemID == -1)
		{
			return;
		}
		InventoryItem inventoryItem = InventoryController.theInstance.masterItemList[itemID].getInventoryItem();
		if (inventoryItem != null)
		{
			inventoryGUI.LoadDressingRoomItem(inventoryItem);
		}
	}

	/// <summary>
	/// Puts one item on the preview and hides the separate 3D item preview so only one model shows.
	/// Character-type items first switch the preview team: Blue is 0 and Red is 1.
	/// </summary>
	private void LoadDressingRoomItem(InventoryItem item)
	{
		if (!characterPreview)
		{
			return;
		}
		if (!this.isCharacterAssetLoaded)
		{
			return;
		}
		// With no character built yet, the whole base outfit is rebuilt first so the single item
		// has a body to go on.
		if (!characterPreview.theCharacter)
		{
			ResetDressingRoom();
		}
		this.controller.item3DPreview.clear();
		if (item.itemType == ItemType.BlueCharacter)
		{
			this.characterPreview.SetTeam(0);
		}
		else if (item.itemType == ItemType.RedCharacter)
		{
			this.characterPreview.SetTeam(1);
		}
		this.characterPreview.LoadItem(item);
		// The preview becomes visible only once the controller reports a load progress of 1 or
		// more. Below that the item is loaded but visibility is left unchanged.
		float characterLoadProgress = this.controller.GetCharacterLoadProgress();
		if (!(characterLoadProgress >= 1f))
		{
			return;
		}
		SetDressingRoomVisible(true);
	}

	private void ClearDressingRoom()
	{
	}

	/// <summary>
	/// Copies the selected dropdown label into the title for the current state. In any other state
	/// no title changes.
	/// </summary>
	private void UpdateListTitle()
	{
		string label = currentDropdown.labels[currentDropdown.selected];
		if (state == InventoryState.Inventory)
		{
			listTitle.text = label;
		}
		else if (state == InventoryState.Store)
		{
			storeTitle.text = label;
		}
		else if (state == InventoryState.Progression)
		{
			unlockTitle.text = label;
		}
	}

	/// <summary>
	/// Fills the store detail panel for the item selected in storeList. Selection -1 blanks and
	/// hides every panel and records -1 as the current and last item.
	/// </summary>
	private void OnStoreItem(GUIControl c)
	{
		InventoryGUI inventoryGUI = this;
		curPackageItem = -1;
		if (storeList.selected == -1)
		{
			SetCurItem(-1);
			SetLastItemID(-1);
			unlockAtIndicator.activeSelf = false;
			itemTitleBar.text = string.Empty;
			itemTitleExtra.text = string.Empty;
			itemTitleExtra2.text = string.Empty;
			itemDescription.text = string.Empty;
			buyButton.activeSelf = false;
			contentParent.activeSelf = false;
			controller.item3DPreview.clear();
			itemNameParent.activeSelf = false;
			itemDetailParent.activeSelf = false;
			attachmentParent.activeSelf = false;
			showArmorButton.activeSelf = false;
			vehicleArmorLegend.activeSelf = false;
			inventoryGUI.HideItemDetails();
		}
		else
		{
			// Panels are hidden before the state and itemRefs checks. An early return therefore
			// leaves the detail area empty rather than showing the previous item.
			contentParent.activeSelf = false;
			controller.item3DPreview.clear();
			itemNameParent.activeSelf = false;
			itemDetailParent.activeSelf = false;
			attachmentParent.activeSelf = false;
			showArmorButton.activeSelf = false;
			vehicleArmorLegend.activeSelf = false;
			inventoryGUI.HideItemDetails();
			if (state != InventoryState.Store)
			{
				return;
			}
			if (itemRefs == null || itemRefs.Length == 0)
			{
				return;
			}
			CategoryTabs categoryTabs = default(CategoryTabs);
			// The header table depends on simpleCharacters, because the two modes use different
			// tab orders for the same tab index.
			if (FeatureManager.simpleCharacters)
			{
				categoryTabs = simpleStoreHeaders[categories.selectedTab];
			}
			else
			{
				categoryTabs = storeHeaders[categories.selectedTab];
			}
			ItemCategory itemCategory = inventoryGUI.GetCurrentCategory(categoryTabs);
			ItemReference itemReference = itemRefs[storeList.selected];
			InventoryItem inventoryItem = null;
			itemTitleBar.text = itemReference.itemName;
			itemTitleBar.activeSelf = true;
			itemTitleExtra.text = string.Empty;
			if (FeatureManager.tier)
			{
				// A tier line appears only for weapons, vehicles, headgear and vests with a tier
				// above 0. For example, tier 3 shows the localized "Tier" text uppercased,
				// followed by " 3".
				if (itemReference.tier > 0 && (itemReference.IsWeapon() || itemReference.IsVehicle() || itemReference.type == ItemType.HeadGear || itemReference.type == ItemType.Vest))
				{
					itemTitleExtra2.text = Language.getText("Character", "Tier").ToUpper() + " " + itemReference.tier;
				}
				else
				{
					itemTitleExtra2.text = string.Empty;
				}
			}
			else
			{
				itemTitleExtra2.text = string.Empty;
			}
			// Mystery boxes get a minimal itemStats table. Their contents are requested from the
			// controller and arrive later in OnMysteryBoxItemsLoaded, which fills the content
			// listing.
			if (itemReference.type == ItemType.MysteryBox)
			{
				itemStats = new System.Collections.Hashtable();
				itemStats.Add("Name", itemReference.itemName);
				itemStats.Add("ObjectName", itemReference.objectName);
				itemDescription.text = itemReference.itemName.ToUpper();
				buyButton.activeSelf = inventoryGUI.CanBuyItem(itemReference);
				controller.LoadMysteryBoxItems(itemReference.itemID);
				SetDressingRoomVisible(false);
				controller.LoadItem3DPreview(itemReference.itemID);
			}
			else if (itemReference.type == ItemType.Package)
			{
				itemStats = new System.Collections.Hashtable();
				itemStats.Add("Name", itemReference.itemName);
				itemStats.Add("ObjectName", itemReference.objectName);
				itemDescription.text = itemReference.itemName.ToUpper();
				// Packages can be bought only when the package is a bundle. The contents list is
				// requested here and shown by OnPackageItemListLoaded.
				inventoryItem = controller.GetPackage(itemReference.objectName, itemCategory);
				if (inventoryItem.bundle)
				{
					buyButton.activeSelf = inventoryGUI.CanBuyItem(itemReference);
				}
				else
				{
					buyButton.activeSelf = false;
				}
				controller.LoadPackageItemList(itemReference.objectName, itemCategory);
			}
			else
			{
				inventoryItem = InventoryController.theInstance.masterItemList[itemReference.itemID].getInventoryItem();
				// Ordinary items go onto the dressing room when the character is loaded and the
				// current tab calls for it. Otherwise weapons, vehicles and items get the 3D
				// preview, and any other type gets neither.
				if (isCharacterAssetLoaded && ShouldDRBeVisible())
				{
					inventoryGUI.LoadDressingRoomItem(inventoryItem);
				}
				else if (itemReference.IsWeapon() || itemReference.IsVehicle() || itemReference.IsItem())
				{
					SetDressingRoomVisible(false);
					controller.LoadItem3DPreview(itemReference.itemID);
				}
				if (FeatureManager.statNumbers)
				{
					inventoryGUI.FormatStats(itemReference);
				}
				else
				{
					inventoryGUI.FormatItemDetails(itemReference);
				}
				itemDescription.text = itemReference.itemName.ToUpper();
				// Stack counts above 1 are appended. For example, a count of 3 turns "NAME" into
				// "NAME (3)".
				if (itemReference.count > 1)
				{
					itemDescription.text = itemDescription.text + " (" + itemReference.count + ")";
				}
				buyButton.activeSelf = inventoryGUI.CanBuyItem(itemReference);
				inventoryGUI.PositionItemModules();
			}
			// Recorded after all branches, so mystery boxes and packages also update the last item
			// id.
			SetLastItemID(itemRefs[storeList.selected].itemID);
		}
	}

	/// <summary>
	/// An item counts as buyable when it has a coin price or an honor price above zero. A null
	/// reference, or a price of zero in both, returns false.
	/// </summary>
	private bool CanBuyItem(ItemReference ir)
	{
		bool result;
		if (ir == null)
		{
			result = false;
		}
		else
		{
			result = ir.coins > 0;
			if (!result)
			{
				result = ir.honors > 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Mystery boxes, skins, packages and currency can never be sold. Every other type also needs
	/// its sellable flag set.
	/// </summary>
	private bool CanSellItem(ItemReference ir)
	{
		if (ir != null)
		{
			return ir.type != ItemType.MysteryBox && ir.type != ItemType.Skin && ir.type != ItemType.Package && ir.type != ItemType.Currency && ir.sellable;
		}
		return false;
	}

	/// <summary>
	/// Refreshes the count text shown beside each list entry and on matching quickbar slots, and
	/// schedules the next run 2 seconds later. itemList.extraText is indexed in step with itemRefs,
	/// so it must be at least as long.
	/// </summary>
	private void UpdateQuickbarCounts()
	{
		nextQuickbarUpdateTime = Time.time + 2f;
		ItemReference itemReference = null;
		string countText = null;
		for (int i = 0; i < itemRefs.Length; i++)
		{
			itemReference = itemRefs[i];
			if (itemReference == null)
			{
				continue;
			}
			countText = controller.GetItemCount(itemReference.itemID);
			itemList.extraText[i] = countText;
			if (qbItems == null || qbItems.Length == 0)
			{
				continue;
			}
			for (int j = 0; j < qbItems.Length; j++)
			{
				// A quickbar slot matches a list entry by itemID, and its eqInfo entry at the same
				// index takes the count string.
				if (qbItems[j] != null && itemRefs[i] != null && qbItems[j].itemID == itemRefs[i].itemID)
				{
					eqInfo[j].count = countText;
				}
				// This check sits inside the quickbar loop, so curInventoryItemCount is refreshed
				// only when qbItems has entries.
				if (itemRefs[i] != null && curInventoryItem != null && curInventoryItem.id == itemRefs[i].itemID)
				{
					curInventoryItemCount = itemRefs[i].count;
				}
			}
		}
	}

	/// <summary>
	/// Rewrites the same extraText column as UpdateQuickbarCounts, this time with expiration text,
	/// and reschedules itself 30 seconds later.
	/// </summary>
	private void UpdateItemExpirations()
	{
		nextExpirationUpdateTime = Time.time + 30f;
		string text = null;
		ItemReference itemReference = null;
		for (int i = 0; i < itemRefs.Length; i++)
		{
			itemReference = itemRefs[i];
			if (itemReference != null)
			{
				text = controller.GetItemExpiration(itemReference.itemID);
				itemList.extraText[i] = text;
			}
		}
	}

	private void AutoContentTitleSize()
	{
		// Titles over 20 characters shrink in inverse proportion: 30 characters gives 300/30 = 10.
		// At exactly 20 the formula would also give 15, so the size changes without a jump.
		if (contentTitle.text.Length > 20)
		{
			contentTitle.baseFontSize = Mathf.RoundToInt(300f / contentTitle.text.Length);
		}
		else
		{
			contentTitle.baseFontSize = 15;
		}
	}

	private void AutoItemTitleSize()
	{
		// Same scaling with a 15-character limit: 25 characters gives 225/25 = 9. The custom info
		// and stats labels copy the result.
		if (itemTitle.text.Length > 15)
		{
			itemTitle.baseFontSize = Mathf.RoundToInt(225f / itemTitle.text.Length);
		}
		else
		{
			itemTitle.baseFontSize = 15;
		}
		itemInfoCustom.baseFontSize = itemTitle.baseFontSize;
		itemStatsCustom.baseFontSize = itemTitle.baseFontSize;
	}

	private void AutoDetailCompSize()
	{
		// Over 30 characters the size is 300 divided by length: 50 characters gives 6. Shorter
		// text uses 10.
		if (itemDetailComp.text.Length > 30)
		{
			itemDetailComp.baseFontSize = Mathf.RoundToInt(300f / itemDetailComp.text.Length);
		}
		else
		{
			itemDetailComp.baseFontSize = 10;
		}
	}

	/// <summary>
	/// Showing needs a built character: with none, the call returns and the preview stays as it
	/// was. Animation 0 is set before activation. Hiding always deactivates the object.
	/// </summary>
	public override void SetDressingRoomVisible(bool b)
	{
		if (!characterPreview)
		{
			return;
		}
		if (b)
		{
			if (!characterPreview.theCharacter)
			{
				return;
			}
			characterPreview.setAnimation(0);
            characterPreview.gameObject.SetActive(true);
		}
		else
		{
            characterPreview.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Decides from the current header whether the dressing room applies. Weapons use it only in
	/// the Inventory state, and Promotions use it only when the selected store entry is gear and
	/// not a weapon.
	/// </summary>
	public override bool ShouldDRBeVisible()
	{
		InventoryGUI inventoryGUI = this;
		CategoryTabs currentHeader = inventoryGUI.GetCurrentHeader();
		bool result;
		switch (currentHeader)
		{
		case CategoryTabs.Weapons:
			result = state == InventoryState.Inventory;
			break;
		case CategoryTabs.Gear:
		case CategoryTabs.Bundles:
		case CategoryTabs.Characters:
			result = true;
			break;
		case CategoryTabs.Vehicles:
		case CategoryTabs.Items:
		case CategoryTabs.Arenas:
			result = false;
			break;
		case CategoryTabs.Promotions:
			// Promotions read storeList.selected whatever the state, and an empty itemRefs or no
			// selection gives false.
			if (itemRefs == null || itemRefs.Length == 0 || storeList.selected == -1)
			{
				result = false;
			}
			else
			{
				ItemReference itemReference = itemRefs[storeList.selected];
				result = !itemReference.IsWeapon() && itemReference.IsGear();
			}
			break;
		default:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Builds the content listing for a mystery box from the controller's answer. Daily-reward
	/// boxes are handed straight to homeGUI. A response that no longer matches a selected mystery
	/// box in Inventory or Store is logged and dropped.
	/// </summary>
	public override void OnMysteryBoxItemsLoaded(int itemID, int[] coins, int[] honors, int[] xp, ItemReference[] items, bool isDailyReward)
	{
		InventoryGUI inventoryGUI = this;
		if (isDailyReward)
		{
			homeGUI.OnDailyBoxLoaded(itemID, coins, honors, xp, items);
			return;
		}
		if (state == InventoryState.Inventory)
		{
			if (itemRefs == null || itemRefs.Length == 0 || itemList.selected == -1 || itemRefs[itemList.selected].type != ItemType.MysteryBox)
			{
				LogMgr.LogError(LogCategory.General, "Got MB items but not looking at MBox itemid: " + itemID);
				return;
			}
		}
		else if (state == InventoryState.Store && (itemRefs == null || itemRefs.Length == 0 || storeList.selected == -1 || itemRefs[storeList.selected].type != ItemType.MysteryBox))
		{
			LogMgr.LogError(LogCategory.General, "Got MB items but not looking at MBox (store) itemid: " + itemID);
			return;
		}
		// The listing holds the box's items followed by at most one summary entry each for coins,
		// honors and XP. items must not be null because its length is read.
		System.Collections.Generic.List<ItemReference> boxContents = new System.Collections.Generic.List<ItemReference>(items.Length * 2);
		ItemReference itemReference = null;
		InventoryItem inventoryItem = null;
		int index = default(int);
		boxContents.AddRange(items);
		int num2;
		int maxAmount;
		if (coins != null && coins.Length > 0)
		{
			// The first value seeds both min and max. Because of the else, a value is compared
			// with the minimum only when it is not a new maximum. For example, coins {50, 200,
			// 100} gives max 200 and min 50, so the entry is named "Coins (50-200)" and priced at
			// 200.
			num2 = (maxAmount = coins[0]);
			itemReference = ItemReference.NewFromCoins(coins[0]);
			itemReference.thumbnail = homeGUI.coins;
			for (index = 1; index < coins.Length; index++)
			{
				if (coins[index] > maxAmount)
				{
					maxAmount = coins[index];
				}
				else if (coins[index] < num2)
				{
					num2 = coins[index];
				}
			}
			itemReference.coins = maxAmount;
			itemReference.itemName = Language.getText("General", "Coins") + " (" + num2 + "-" + maxAmount + ")";
			boxContents.Add(itemReference);
		}
		if (honors != null && honors.Length > 0)
		{
			num2 = (maxAmount = honors[0]);
			itemReference = ItemReference.NewFromHonors(honors[0]);
			itemReference.thumbnail = homeGUI.honors;
			for (index = 1; index < honors.Length; index++)
			{
				if (honors[index] > maxAmount)
				{
					maxAmount = honors[index];
				}
				else if (honors[index] < num2)
				{
					num2 = honors[index];
				}
			}
			itemReference.honors = maxAmount;
			itemReference.itemName = Language.getText("General", "Honor") + " (" + num2 + "-" + maxAmount + ")";
			boxContents.Add(itemReference);
		}
		if (xp != null && xp.Length > 0)
		{
			num2 = (maxAmount = xp[0]);
			itemReference = ItemReference.NewFromXP(xp[0]);
			itemReference.thumbnail = homeGUI.xp;
			for (index = 1; index < xp.Length; index++)
			{
				if (xp[index] > maxAmount)
				{
					maxAmount = xp[index];
				}
				else if (xp[index] < num2)
				{
					num2 = xp[index];
				}
			}
			// XP stores its maximum in count, where coins and honors use their price fields.
			itemReference.count = maxAmount;
			itemReference.itemName = Language.getText("General", "XP") + " (" + num2 + "-" + maxAmount + ")";
			boxContents.Add(itemReference);
		}
		packageItems = boxContents.ToArray();
		num2 = packageItems.Length;
		contentListing.textures = new Texture2D[num2];
		contentListing.rarities = new int[num2];
		contentListing.counts = new string[num2];
		contentListing.names = new string[num2];
		// The four parallel arrays are sized to the entry count before CalcRows, and each index is
		// then filled in the loop below.
		contentListing.CalcRows();
		index = 0;
		for (; index < num2; index++)
		{
			itemReference = packageItems[index];
			// Only entries with an itemID above -1 are looked up in masterItemList for rarity.
			// Other entries get rarity 0.
			if (itemReference.itemID > -1)
			{
				inventoryItem = InventoryController.theInstance.masterItemList[itemReference.itemID].getInventoryItem();
				contentListing.rarities[index] = inventoryItem.rarity;
			}
			else
			{
				inventoryItem = null;
				contentListing.rarities[index] = 0;
			}
			contentListing.textures[index] = itemReference.thumbnail;
			contentListing.counts[index] = string.Empty;
			contentListing.names[index] = itemReference.itemName;
		}
		contentListing.selected = -1;
		if (state == InventoryState.Inventory)
		{
			// The title comes from the selected list entry. The Inventory state also shows the
			// owned count, for example "x2"; the Store state hides the count.
			contentTitle.text = itemRefs[itemList.selected].itemName.ToUpper();
			contentCount.text = "x" + itemRefs[itemList.selected].count;
			contentCount.activeSelf = true;
		}
		else if (state == InventoryState.Store)
		{
			contentTitle.text = itemRefs[storeList.selected].itemName.ToUpper();
			contentCount.activeSelf = false;
		}
		inventoryGUI.AutoContentTitleSize();
		inventoryItem = InventoryController.theInstance.masterItemList[itemID].getInventoryItem();
		// The box's own description is uppercased. When it is missing or empty, the listing falls
		// back to packageDescriptions[2].
		contentSubtitle.text = ((inventoryItem == null || string.IsNullOrEmpty(inventoryItem.description)) ? packageDescriptions[2] : inventoryItem.description.ToUpper());
		contentParent.activeSelf = true;
	}

	/// <summary>
	/// An open item window takes the winnings first. Daily rewards go to homeGUI otherwise, and any
	/// other opening is not displayed here.
	/// </summary>
	public override void OnMysteryBoxOpened(int itemID, int coins, int honors, int xp, ItemReference[] items, bool isDailyReward)
	{
		if (WindowManager.IsItemWindowOpen())
		{
			WindowManager.FillWinnings(itemID, coins, honors, xp, items);
		}
		else if (isDailyReward)
		{
			homeGUI.FillWinnings(coins, honors, xp, items);
		}
	}

	public override void OnEquippedItemsLoaded()
	{
		InventoryGUI inventoryGUI = this;
		CategoryTabs currentHeader = inventoryGUI.GetCurrentHeader();
		ItemCategory itemCategory = default(ItemCategory);
		CategoryTabs categoryTabs = currentHeader;
		// Refreshes the equipment or quickbar display for the current header. It then resets the
		// dressing room and replays the active selection handler so the detail panel reflects the
		// new equipment.
		if (categoryTabs == CategoryTabs.Weapons)
		{
			inventoryGUI.UpdateEquipment(EquipmentType.Weapons);
			itemCategory = weaponTabs[lastWeaponTab];
			classSelect.selectedTab = -1;
			// The class tab is taken from the equipped primary weapon's type by casting it to an
			// int, so it is set only for types from Assault to Sniper. Any other type leaves it at
			// -1.
			if (eqItems[0] != null && eqItems[0].weaponType >= ItemWeaponType.Assault && eqItems[0].weaponType <= ItemWeaponType.Sniper)
			{
				classSelect.selectedTab = (int)eqItems[0].weaponType;
			}
		}
		else if (categoryTabs == CategoryTabs.Vehicles)
		{
			inventoryGUI.UpdateQuickbar(EquipmentType.Vehicles);
			itemCategory = ((!FeatureManager.antiAirAndArtilleryVehicles) ? vehicleTabs[lastVehicleTab] : extendedVehicleTabs[lastVehicleTab]);
			// With no quickbar slot selected, the action buttons are cleared so they do not act on
			// a stale slot.
			if (quickBar.selected == -1)
			{
				inventoryGUI.ClearActionButtons();
			}
		}
		else if (categoryTabs == CategoryTabs.Gear)
		{
			itemCategory = inventoryGUI.GetCurrentCategory();
			if (itemCategory == ItemCategory.LowerBody)
			{
				inventoryGUI.UpdateEquipment(EquipmentType.LowerBody);
			}
			else if (itemCategory == ItemCategory.UpperBody)
			{
				inventoryGUI.UpdateEquipment(EquipmentType.UpperBody);
			}
			else
			{
				inventoryGUI.UpdateEquipment(EquipmentType.Headgear);
			}
		}
		else if (categoryTabs == CategoryTabs.Items)
		{
			if (itemTypes[currentDropdown.selected] == ItemType.AddOn)
			{
				inventoryGUI.UpdateQuickbar(EquipmentType.Boosts);
				if (quickBar.selected == -1)
				{
					inventoryGUI.ClearActionButtons();
				}
			}
			else if (itemTypes[currentDropdown.selected] == ItemType.MysteryBox)
			{
				inventoryGUI.UpdateEquipment(EquipmentType.Mystery);
			}
		}
		else if (categoryTabs == CategoryTabs.Characters)
		{
			inventoryGUI.UpdateEquipment(EquipmentType.Characters);
			itemCategory = characterTabs[lastCharTab];
		}
		if (showGUI)
		{
			ResetDressingRoom();
		}

		// Headers other than Weapons, Gear and Characters hide the dressing room after the reset
		// above.
		if (currentHeader != CategoryTabs.Weapons && currentHeader != CategoryTabs.Gear)
		{
			if(currentHeader != CategoryTabs.Characters)
			{
				SetDressingRoomVisible(false);
			}
		}
		loadingLabel.activeSelf = false;
		// Replaying the handler for the current state re-renders the selected item with the new
		// equipment data.
		if (state == InventoryState.Progression)
		{
			OnProgressionItem(unlockList);
		}
		else if (state == InventoryState.Store)
		{
			inventoryGUI.OnStoreItem(storeList);
		}
		else
		{
			lastItemClickTime = 0f;
			inventoryGUI.OnItem(itemList);
		}
	}

	/// <summary>
	/// A vehicle GUI that is open takes the callback instead. Otherwise the call is ignored unless
	/// this GUI is open and in the Inventory or Store state.
	/// </summary>
	public override void OnItemListLoaded(ItemCategory category, InventoryState iState)
	{
		InventoryGUI inventoryGUI = this;
		if (vehicleGUI.IsOpen())
		{
			vehicleGUI.OnItemListLoaded(category);
			return;
		}
		if (!IsOpen())
		{
			return;
		}
		// Package and equipped-slot state is reset before the category check, so even a list that
		// is then ignored clears it.
		curPackageItem = -1;
		SetCurEquippedItem(-1);
		packageItems = null;
		CategoryTabs categoryTabs = default(CategoryTabs);
		if (state == InventoryState.Inventory)
		{
			if (FeatureManager.simpleCharacters)
			{
				categoryTabs = simpleInventoryHeaders[categories.selectedTab];
			}
			else
			{
				categoryTabs = inventoryHeaders[categories.selectedTab];
			}
		}
		else if (state == InventoryState.Store)
		{
			if (FeatureManager.simpleCharacters)
			{
				categoryTabs = simpleStoreHeaders[categories.selectedTab];
			}
			else
			{
				categoryTabs = storeHeaders[categories.selectedTab];
			}
		}
		else
		{
			return;
		}
		ItemCategory itemCategory = default(ItemCategory);
		CategoryTabs header = categoryTabs;
		if (header == CategoryTabs.Weapons)
		{
			itemCategory = weaponTabs[currentDropdown.selected];
		}
		else if (header == CategoryTabs.Vehicles)
		{
			itemCategory = ((!FeatureManager.antiAirAndArtilleryVehicles) ? vehicleTabs[currentDropdown.selected] : extendedVehicleTabs[currentDropdown.selected]);
		}
		else if (header == CategoryTabs.Gear)
		{
			itemCategory = inventoryGUI.GetCurrentCategory();
		}
		else if (header == CategoryTabs.Items)
		{
			itemCategory = ItemCategory.Items;
		}
		else if (header == CategoryTabs.Bundles)
		{
			itemCategory = ItemCategory.Bundles;
		}
		else if (header == CategoryTabs.Promotions)
		{
			itemCategory = ItemCategory.Promotions;
		}
		else if (header == CategoryTabs.Characters)
		{
			itemCategory = characterTabs[currentDropdown.selected];
		}
		// The list is rebuilt only when the loaded category matches the tab now shown. Promotions
		// always rebuild, which discards late answers for tabs the user has left.
		if (itemCategory != category && itemCategory != ItemCategory.Promotions)
		{
			return;
		}
		inventoryGUI.UpdateItemList();
	}

	/// <summary>
	/// Merges freshly loaded details for one item into whatever is showing it. An open item window
	/// takes it first, and mystery box info goes to homeGUI only on the Home menu.
	/// </summary>
	public override void OnItemInfoLoaded(ItemReference item)
	{
		InventoryGUI inventoryGUI = this;
		int higherTier = default(int);
		if (WindowManager.IsItemWindowOpen())
		{
			WindowManager.OnItemInfoLoaded(item);
			return;
		}
		if (item.type == ItemType.MysteryBox)
		{
			if (NavMenuViewController.getMenuState() == MenuState.Home)
			{
				homeGUI.OnBoxInfoLoaded(item);
			}
			return;
		}
		int index;
		// In Progression, except on Arenas, the first entry with the same itemID is replaced,
		// keeping the higher tier. For example, listed tier 2 and incoming tier 1 store tier 2.
		// The detail panel is redrawn only if that entry is selected.
		if (state == InventoryState.Progression && progressionHeaders[categories.selectedTab] != CategoryTabs.Arenas)
		{
			for (index = 0; index < itemRefs.Length; index++)
			{
				if (itemRefs[index].itemID == item.itemID)
				{
					higherTier = Mathf.Max(itemRefs[index].tier, item.tier);
					itemRefs[index] = item;
					itemRefs[index].tier = higherTier;
					unlockList.itemTextures[index] = item.thumbnail;
					if (index == unlockList.selected)
					{
						OnProgressionItem(unlockList);
					}
					break;
				}
			}
		}
		else if ((state == InventoryState.Inventory && itemList.selected != -1) || (state == InventoryState.Store && storeList.selected != -1))
		{
			ItemReference itemReference = null;
			if (state == InventoryState.Inventory)
			{
				itemReference = itemRefs[itemList.selected];
			}
			else
			{
				itemReference = itemRefs[storeList.selected];
			}
			// The selected entry is matched by objectName, not itemID, and then replaced with the
			// higher tier kept, and its stats and title are redrawn.
			if (itemReference.objectName == item.objectName)
			{
				if (state == InventoryState.Inventory)
				{
					higherTier = Mathf.Max(itemRefs[itemList.selected].tier, item.tier);
					itemReference = (itemRefs[itemList.selected] = item);
					itemReference.tier = higherTier;
				}
				else
				{
					higherTier = Mathf.Max(itemRefs[storeList.selected].tier, item.tier);
					itemReference = (itemRefs[storeList.selected] = item);
					itemReference.tier = higherTier;
				}
				if (FeatureManager.statNumbers)
				{
					inventoryGUI.FormatStats(itemReference);
				}
				else
				{
					inventoryGUI.FormatItemDetails(itemReference);
				}
				itemDescription.text = itemReference.itemName.ToUpper();
				if (itemReference.count > 1)
				{
					itemDescription.text = itemDescription.text + " (" + itemReference.count + ")";
				}
				inventoryGUI.PositionItemModules();
			}
			else if (packageItems != null && packageItems.Length > 0)
			{
				LogMgr.LogError(LogCategory.General, "OIIL package " + item.objectName);
				for (index = 0; index < packageItems.Length; index++)
				{
					if (packageItems[index] != null && packageItems[index].objectName == item.objectName)
					{
						higherTier = Mathf.Max(packageItems[index].tier, item.tier);
						itemReference = (packageItems[index] = item);
						itemReference.tier = higherTier;
						if (FeatureManager.statNumbers)
						{
							inventoryGUI.FormatStats(itemReference);
						}
						else
						{
							inventoryGUI.FormatItemDetails(itemReference);
						}
						inventoryGUI.PositionItemModules();
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows a package's contents once the controller has its item list. The dressing room is reset
	/// and shown, or hidden, according to the current tab before the listing is built.
	/// </summary>
	public override void OnPackageItemListLoaded(string objectName, ItemCategory cat)
	{
		InventoryGUI inventoryGUI = this;
		int index = default(int);
		int itemCount = default(int);
		InventoryItem package = controller.GetPackage(objectName, cat);
		ItemReference itemReference = null;
		InventoryItem inventoryItem = null;
		bool showDressingRoom = ShouldDRBeVisible();
		if (showDressingRoom)
		{
			ResetDressingRoom();
			SetDressingRoomVisible(true);
		}
		else
		{
			SetDressingRoomVisible(false);
		}
		contentListing.selected = -1;
		curPackageItem = -1;
		packageItems = controller.GetPackageItemList(objectName, cat);
		if (packageItems != null)
		{
			itemCount = packageItems.Length;
			// Bundles and mystery boxes list every item. Bundles also load each item onto the
			// preview in list order, so a later item in the same slot replaces an earlier one.
			if (package.bundle || package.itemType == ItemType.MysteryBox)
			{
				contentListing.textures = new Texture2D[itemCount];
				contentListing.rarities = new int[itemCount];
				contentListing.counts = new string[itemCount];
				contentListing.names = new string[itemCount];
				contentListing.CalcRows();
				index = 0;
				for (; index < itemCount; index++)
				{
					itemReference = packageItems[index];
					inventoryItem = InventoryController.theInstance.masterItemList[itemReference.itemID].getInventoryItem();
					contentListing.textures[index] = itemReference.thumbnail;
					contentListing.rarities[index] = inventoryItem.rarity;
					contentListing.counts[index] = string.Empty;
					contentListing.names[index] = itemReference.itemName;
					if (package.bundle)
					{
						inventoryGUI.LoadDressingRoomItem(itemReference.itemID);
					}
				}
				contentListing.selected = -1;
				contentTitle.text = package.title.ToUpper();
				inventoryGUI.AutoContentTitleSize();
				contentSubtitle.text = packageDescriptions[1];
				contentCount.activeSelf = false;
			}
			else
			{
				// Other packages preview only their first item: on the dressing room when the tab
				// allows it, else as a 3D preview when it is an item.
				if (showDressingRoom)
				{
					inventoryGUI.LoadDressingRoomItem(packageItems[0].itemID);
				}
				else if (packageItems[0].IsItem())
				{
					SetDressingRoomVisible(false);
					controller.LoadItem3DPreview(packageItems[0].itemID);
				}
				contentListing.textures = new Texture2D[itemCount];
				contentListing.rarities = new int[itemCount];
				contentListing.counts = new string[itemCount];
				contentListing.names = new string[itemCount];
				contentListing.CalcRows();
				index = 0;
				for (; index < itemCount; index++)
				{
					itemReference = packageItems[index];
					inventoryItem = InventoryController.theInstance.masterItemList[itemReference.itemID].getInventoryItem();
					contentListing.textures[index] = itemReference.thumbnail;
					contentListing.rarities[index] = inventoryItem.rarity;
					contentListing.counts[index] = string.Empty;
					contentListing.names[index] = itemReference.itemName;
				}
				contentTitle.text = package.title.ToUpper();
				inventoryGUI.AutoContentTitleSize();
				contentSubtitle.text = packageDescriptions[0];
				contentCount.activeSelf = false;
			}
			contentParent.activeSelf = true;
		}
		else
		{
			// A null list only logs, so the content panel keeps its previous state. The loading
			// label is hidden in both cases.
			LogMgr.Log(LogCategory.General, cat.ToString() + " got no items!");
		}
		loadingLabel.activeSelf = false;
	}
}
