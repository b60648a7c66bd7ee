/*
 * Buttons and dialog callbacks for the inventory, store and progression screens, plus the quickbar
 * and equipment panels. Button handlers read the selected row from itemList, storeList or
 * unlockList, open a WindowManager dialog and pass it a callback. Each callback then forwards the
 * player's choice to the controller (buy, rent, sell, unlock, upgrade, open box). UpdateQuickbar
 * and UpdateEquipment rebuild eqInfo and itemList.equippedStates from the controller's equipped
 * items, so the list rows can show which items are equipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using LogUtil;

public partial class InventoryGUI : INavigable
{
	/// <summary>
	/// Rebuilds every quickbar slot from scratch, with qbCount entries. A filled slot gets its
	/// thumbnail, rarity, upper-cased title and owned count. An empty slot gets the add-item
	/// texture and a slot label.
	/// </summary>
	private void UpdateQuickbar( EquipmentType type ){
		quickbarTextures = new Texture2D[qbCount];
		qbItems = controller.GetEquippedItems(type);
		eqInfo = new EquipmentInfo[qbCount];
		InventoryItem item = null;
		int i;

		// The "^0" token is replaced below with the 1-based slot number, so slot index 2 is
		// labelled with 3.
		string slot = Language.getText("Character","Slot ^0");

		for(i = 0; i < qbCount; i++) {
			if(i < qbItems.Length && qbItems[i] != null) {
				quickbarTextures[i] = qbItems[i].thumbnail;
				// The thumbnail is downloaded when it is missing or is still the generic item
				// image.
				if(!quickbarTextures[i] || quickbarTextures[i] == InventoryController.theInstance.genericItem.image)
					InventoryController.downloadThumb(InventoryController.itemList[qbItems[i].itemID]);
				item = InventoryController.theInstance.masterItemList[qbItems[i].itemID].getInventoryItem();
				eqInfo[i].rarity = item.rarity;
				eqInfo[i].tooltip = item.title.ToUpper();
				eqInfo[i].count = controller.GetItemCount(qbItems[i].itemID);
			}
			else {
				quickbarTextures[i] = promoPage.addItemTex;
				eqInfo[i].count = slot.Replace("^0", string.Empty + (i+1));
			}
		}
		// Only the item in the selected quickbar slot is marked as equipped. quickbarSelected must
		// be a valid index into qbItems.
		if(quickbarSelected > -1) {
			itemList.equippedStates = new int[itemRefs.Length];
			for(i = 0; i < itemRefs.Length; i++) {
				if(qbItems[quickbarSelected] != null && qbItems[quickbarSelected].itemID == itemRefs[i].itemID)
					itemList.equippedStates[i] = 1;
			}
		}
    }
    
    /// <summary>
    /// Builds eqItems in the order the equipment panel displays them, then marks which itemRefs
    /// rows are equipped and fills eqInfo for the non-null slots.
    /// </summary>
    private void UpdateEquipment( EquipmentType type ) {
		List<ItemReference> array = new List<ItemReference>();
		ItemReference temp = null;
		switch(type) {
		case EquipmentType.kHead:
		case EquipmentType.kNeck:
		case EquipmentType.kLegs:
			array.AddRange(controller.GetEquippedItems(EquipmentType.kHead));
			// The head list must reach index 3 here, or the swaps throw. With head entries h0..h3,
			// the two swaps give h1,h3,h2,h0.
			temp = array[0];
			array[0] = array[1];
			array[1] = temp;

			temp = array[1];
			array[1] = array[3];
			array[3] = temp;

			array.AddRange(controller.GetEquippedItems(EquipmentType.kNeck));

			// The neck entries start at index 4, so the list must reach index 8. For n0..n4 the
			// four swaps give n3,n2,n4,n1,n0.
			temp = array[4];
			array[4] = array[7];
			array[7] = temp;

			temp = array[5];
			array[5] = array[6];
			array[6] = temp;

			temp = array[6];
			array[6] = array[8];
			array[8] = temp;

			temp = array[7];
			array[7] = array[8];
			array[8] = temp;

			array.AddRange(controller.GetEquippedItems(EquipmentType.kLegs));

			// The legs entries start at index 9 and must reach index 11. The swap turns l0,l1,l2
			// into l0,l2,l1.
			temp = array[10];
			array[10] = array[11];
			array[11] = temp;
			
			eqItems = array.ToArray();
		break;
		default:
			// Weapons and the characters (the add-ons) share one panel, and the characters only join
			// it when simple characters are enabled.
			if(type == EquipmentType.Weapons || type == EquipmentType.kAddon) {
				array.AddRange(controller.GetEquippedItems(EquipmentType.Weapons));
				if(FeatureManager.simpleCharacters)
					array.AddRange(controller.GetEquippedItems(EquipmentType.Characters));
				eqItems = array.ToArray();
			}
			else
				eqItems = controller.GetEquippedItems(type);
		break;
		}
		eqInfo = new EquipmentInfo[eqItems.Length];
		
		//update equipped states lists
		itemList.equippedStates = null;
		// A row is flagged 1 when its itemID matches any non-null equipped slot. equippedStates
		// stays null when there are no itemRefs.
		if(itemRefs!=null && itemRefs.Length > 0) {
			itemList.equippedStates = new int[itemRefs.Length];
			int i , j;
			for(i = 0; i < itemRefs.Length; i++) {
				for(j = 0; j < eqItems.Length; j++) {
					if(eqItems[j]!=null && eqItems[j].itemID == itemRefs[i].itemID) {
						itemList.equippedStates[i] = 1;
					}
				}
			}
		}
		
		InventoryItem item = null;
		int k;
		for(k = 0; k < eqItems.Length; k++) {
			if(eqItems[k]!=null) {
				item = InventoryController.theInstance.masterItemList[eqItems[k].itemID].getInventoryItem();
				eqInfo[k].rarity = item.rarity;
				eqInfo[k].tooltip = item.title.ToUpper();
			}
		}
	}
    
    /// <summary>
    /// Hides all four equip and addon buttons before acting. On the Vehicles tab nothing else
    /// happens, so the buttons stay hidden.
    /// </summary>
    private void OnEquipButton( GUIControl c ){
    	InventoryGUI self = this;
    	ItemReference selectedRef = itemRefs[itemList.selected];
    	int id = selectedRef.itemID;
    	ItemType t = selectedRef.type;
    	CategoryTabs currentTab = self.GetCurrentHeader();

		equipButton.activeSelf = false;
		unequipButton.activeSelf = false;
		
		activateAddonButton.activeSelf = false;
		deactivateAddonButton.activeSelf = false;

    	if(currentTab == CategoryTabs.Vehicles)
    		return;


    	if(c.id == equipButton.id) {
    		// On the Items tab, consumables go to the selected quickbar slot, while quickbar items
    		// use the controller's default slot. Other item types do nothing.
    		if(currentTab == CategoryTabs.Items) {
    			if(t == ItemType.Consumable)
    				controller.EquipItem(id, quickbarSelected);
    			else if(t == ItemType.kQuickbar)
    				controller.EquipItem(id);
    		}
    		else {
    			// Any other tab does nothing when equipping.
    			switch(currentTab) {
				case CategoryTabs.Weapons:
				case CategoryTabs.Gear:
				case CategoryTabs.Characters:
					controller.EquipItem(id);
				break;
				}
    		}
		}
		else if(c.id == unequipButton.id) {
			controller.UnequipItem(id);
			// After unequipping, the selection falls back to the first row, or to -1 when the list
			// is empty. The equipped-item and last-item markers are also cleared.
			if(itemRefs!=null && itemRefs.Length > 0) {
				SetCurItem(0);
				itemList.selected = 0;
			}
			else {
				SetCurItem(-1);
				itemList.selected = -1;
			}
			SetCurEquippedItem(-1);
			SetLastItemID(-1);
		}
		else if(c.id == activateAddonButton.id) {
			controller.EquipItem(id);
		}
		else if(c.id == deactivateAddonButton.id) {
			controller.UnequipItem(id);
		}
    }
    
    /// <summary>
    /// Opens the mystery box window only when the click came from openBoxButton. The window's
    /// answer arrives in OnBoxWindowDialog.
    /// </summary>
    private void OnOpenBoxButton( GUIControl c ) {
    	if(c.id == openBoxButton.id) {
    		var item = itemRefs[itemList.selected];
    		WindowManager.MysteryBoxWindow(item, OnBoxWindowDialog);
    	}
    }
    
    private void OnSellButton( GUIControl c ) {
		WindowManager.SellWindow(itemRefs[itemList.selected], OnSaleDialog);
	}

	/// <summary>
	/// In the Progression state, the buy button acts as the unlock button.
	/// </summary>
	private void OnBuyButton( GUIControl c ) {
		InventoryGUI self = this;
		if(state == InventoryState.Progression) {
			self.OnUnlockButton(unlockButton);
			return;
		}
		
		ItemReference item = itemRefs[storeList.selected];
		int promoId = item.promoID;
		
		//if contentparent and contentlisting are active, then pull from packageItems..
		if(contentParent.activeSelf && contentListing.selected != -1 && item.type != ItemType.kVip) {
			item = packageItems[contentListing.selected];
			string[] prices = null;
			//get itemreference for prices - prices are associated with the package
			int coins = -1;
			int honors = -1;
			//if string cannot be converted , itll be assigned -1
			prices = controller.GetPreviewPrices(item.itemID);
			// A field that does not parse as an int stores -1, so that price is treated as unset.
			if(int.TryParse(prices[3], out coins))
				item.coins = coins;
			else
				item.coins = -1;
			
			if(int.TryParse(prices[4], out honors))
				item.honors = honors;
			else
				item.honors = -1;
    	}

		if(item == null) {
			LogMgr.Log(LogCategory.kGUINavigable, "no IR?");
			return;
		}
		
	  //show buy/rent dialog...
	  WindowManager.BuyWindow(item, OnBuyRentDialog);
	}
	
	/// <summary>
	/// When curProgressionType is 8, the window receives the unlockList index and answers through
	/// OnUnlockArenaDialog. Any other value passes the item reference and answers through
	/// OnUnlockItemDialog.
	/// </summary>
	private void OnUnlockButton( GUIControl c ) {
		if(state == InventoryState.Progression ) {
		  if(curProgressionType == 8)
		    WindowManager.UnlockWindow(unlockList.selected, OnUnlockArenaDialog);
		  else
		    WindowManager.UnlockWindow(itemRefs[unlockList.selected], OnUnlockItemDialog);
		}
	}

	private void OnUpgradeButton( GUIControl c ) {
		upgradeButton.highlight = true;
		WindowManager.ItemDetailsWindow(itemRefs[itemList.selected], OnUpgradeDialog);
	}
	
    /// <summary>
    /// Toggles armor visibility. The reference comes from whichever list belongs to the current
    /// state.
    /// </summary>
    public override void OnShowArmorButton( GUIControl c ) {
    	if(c.id == showArmorButton.id) {
    		showArmorButton.active = !showArmorButton.active;
    		ItemReference reference = null;
    		if(state == InventoryState.Inventory && itemRefs != null && itemList.selected != -1)
    			reference = itemRefs[itemList.selected];
    		else if(state == InventoryState.Store && itemRefs != null && storeList.selected != -1)
    			reference = itemRefs[storeList.selected];
    		else if(state == InventoryState.Progression && itemRefs != null && unlockList.selected != -1)
    			reference = itemRefs[unlockList.selected];

			//if we are an item reference, check if it has a vehicle, otherwise, curVehicleData
    		if((reference != null && reference.IsVehicle()) || curVehicleData != null)
			    controller.item3DPreview.ApplyArmorVisibility(showArmorButton.active);

			// The armor legend follows the toggle even when no vehicle preview is updated.
			vehicleArmorLegend.activeSelf = showArmorButton.active;
    	}
    }

	/// <summary>
	/// Quickbar items chosen for rent are bought with the given quantity. Every other rental uses
	/// the selected duration option.
	/// </summary>
	private void OnBuyRentDialog( ItemReference itemToBuy, bool rent, int durationOption, int quantity, bool useCoins ) {
		InventoryGUI self = this;
		if(rent) {
			if(itemToBuy.type == ItemType.kQuickbar)
				controller.BuyItem(itemToBuy.itemID, quantity, useCoins, itemToBuy.promoID);
			else
				controller.RentItem(itemToBuy.itemID, durationOption, quantity, useCoins, itemToBuy.promoID);
		}
		else {
			//we are in the case of listing packages , bundles or simple emotes
			if(itemToBuy.itemID == -1 || itemToBuy.type == ItemType.Package) {
			  var itemCategory  = self.GetCurrentCategory();

			  controller.BuyItem(itemToBuy.objectName, itemCategory,useCoins, itemToBuy.promoID);
			}
		  else
		    controller.BuyItem(itemToBuy.itemID, quantity, useCoins, itemToBuy.promoID);
		}
	}
	
	private void OnSaleDialog( ItemReference item, int quantity ) {
		controller.SellItem(item.itemID, quantity);
	}

	/// <summary>
	/// The unlock goes through the progress value fetched for curProgressionType, and that value is
	/// stored in curProgress.
	/// </summary>
	private void OnUnlockArenaDialog( int arena, bool useCoins ) {
		curProgress = ProgressionController.getProgress((ProgressionType)curProgressionType);
		controller.UnlockItem(curProgress, curProgressionType, useCoins);
	}

	private void OnUnlockItemDialog( ItemReference item, bool useCoins ) {
		controller.UnlockItem(item.itemID, useCoins);
	}

	/// <summary>
	/// The upgraded item is remembered as the last item after the upgrade request.
	/// </summary>
	private void OnUpgradeDialog( ItemReference item, bool useCoins ) {
		controller.UpgradeItem(item.itemID, useCoins);
		SetLastItemID(item.itemID);
	}
	
	/// <summary>
	/// With all set, the request opens item.count boxes; otherwise it opens one.
	/// </summary>
	private void OnBoxWindowDialog( ItemReference item, bool all ) {
		if(all)
			controller.OpenBox(item.itemID, item.count);
		else
			controller.OpenBox(item.itemID, 1);
	}
    
    /// <summary>
    /// Handles a click on a row in the package contents. The parent item comes from the list for
    /// the current state: an unknown-type reference is looked up as a package by name and category,
    /// and any other type by ID. The chosen row then drives the 3D or dressing-room preview, the
    /// prices, the buy button and the detail text.
    /// </summary>
    private void OnPackageListing( ItemListing l ) {
    	InventoryGUI self = this;

		CategoryTabs cTab = self.GetCurrentHeader();
		ItemCategory cCat = self.GetCurrentCategory(cTab);
		ItemReference itemRef = null;
		InventoryItem item = null;
		if(state == InventoryState.Inventory)
			itemRef = itemRefs[itemList.selected];
		else if(state == InventoryState.Store)
			itemRef = itemRefs[storeList.selected];

		if(itemRef.type == ItemType.kUnknown)
			item = controller.GetPackage(itemRef.objectName, cCat);
		else
			item = InventoryController.itemList[itemRef.itemID];
		ItemReference curitm = null;
		if(item != null) {
			//get package itemreference for desired copy/attach
			curitm = packageItems[l.selected];
			curPackageItem = l.selected;
			//if item is a bundle, then clear l.selected since we are viewing the bundle copmposition
			if(item.bundle) {
				// Clearing the selection leaves bundle contents as a view-only composition. Only
				// weapons reload the dressing room.
				l.selected = -1;
				//reload the dressing room item for the package if weapon
				if(curitm.IsWeapon()) {
				  self.LoadDressingRoomItem(curitm.itemID);
				}
			}
			else if(itemRef.type == ItemType.kUnknown) { //item selected is a emote
				if(curitm.IsGear()) {
				  self.LoadDressingRoomItem(curitm.itemID);
				}
				else
				  controller.LoadItem3DPreview(curitm.itemID);
			}
			else if(itemRef.type == ItemType.kVip) { //vip gear, trigger a load
				// VIP rows are also deselected. Gear goes to the dressing room, non-CHX items to
				// the 3D preview, and CHX items clear the preview.
				l.selected = -1;
				if(curitm.IsGear()) {
				  self.LoadDressingRoomItem(curitm.itemID);
				}
				else if(!curitm.IsCHX())
				  controller.LoadItem3DPreview(curitm.itemID);
				else
				  controller.item3DPreview.clear();
			}
			else {
				LogMgr.LogError(LogCategory.kGUINavigable, "problem! wrong item type for package!");
				return; //the user shouldnt be able to select a package item
			}

			string[] prices = null;
   			// Bundles and VIP packages keep their package prices. Other rows take promo prices
   			// when the Promotions tab shows a promo, and preview prices otherwise.
   			if(!item.bundle && itemRef.type != ItemType.kVip) {
   				//prices will either be derived from the promo or the actual item
   				if(cTab == CategoryTabs.Promotions && curitm.promoID!=-1) 
					prices = controller.GetPromoPrices(curitm.promoID);
				else
					prices = controller.GetPreviewPrices(curitm.itemID);

				//get itemreference for prices - prices are associated with the package
				int coins = -1;
				int honors = -1;
				//if string cannot be converted , itll be assigned -1
				if(int.TryParse(prices[3], out coins))
					curitm.coins = coins;
				else
					curitm.coins = -1;
				
				if(int.TryParse(prices[4], out honors))
					curitm.honors = honors;
				else
					curitm.honors = -1;
				
				// The buy button is refreshed only when prices were recomputed.
				buyButton.activeSelf = self.CanBuyItem(curitm);
   			}

			// FeatureManager.statNumbers chooses between numeric stats and the plain detail
			// layout.
			if(FeatureManager.statNumbers)
				self.FormatStats(curitm);
			else
				self.FormatItemDetails(curitm);
			
			itemDescription.text = curitm.itemName.ToUpper();
			itemTitleBar.text = curitm.itemName;
			
			self.PositionItemModules();
		}
		else
			LogMgr.LogError(LogCategory.kGUINavigable, "no item! problem!");
    }
    
    private void OnResetPreviewButton( GUIControl c ) {
    	ResetDressingRoom();
    }
    
    /// <summary>
    /// Returns the first index holding tab, or -1 for a null or empty array or no match.
    /// </summary>
    private int IndexOf( CategoryTabs[] arr, CategoryTabs tab ) {
    	if(arr == null || arr.Length == 0)
    		return -1;

    	int i;
    	for(i = 0; i < arr.Length; i++) {
    		if(arr[i] == tab)
    			return i;
    	}
    	return -1;
    }


	/// <summary>
	/// Fills the arena details for the selected unlock row: supported game mode IDs, the map type
	/// icon and the map description.
	/// </summary>
	private void FormatArenaStats() {
		var arenaProg = ProgressionController.getArenaProgression()[unlockList.selected];
		
		GameMode curGameMode = null;

		//load game modes available for this arena
		if(arenaProg.gameModes != null && arenaProg.gameModes.Length > 0) {
			supportedModes = new int[arenaProg.gameModes.Length];
			for(int i = 0; i < arenaProg.gameModes.Length; i++) {
				curGameMode = GameModeManager.getItem(arenaProg.gameModes[i]);
				supportedModes[i] = curGameMode.id;
			}
		}
		else {
			supportedModes = new int[GameModeManager.items.Length];
			for(int i = 0; i < GameModeManager.items.Length; i++) {
				curGameMode = GameModeManager.items[i];
				supportedModes[i] = curGameMode.id;
			}
		}

    	var gameType = MatchMakerViewController.GetArenaGameType(arenaProg.id);
    	int iconIndex;
    	// The map icon index is 0 for infantry maps and 1 for vehicle maps. Index 2 covers every
    	// other match type, so mapTypeIcons must have at least three entries.
    	if(gameType == MatchType.Infantry)
    		iconIndex = 0;
    	else if(gameType == MatchType.Vehicle)
    		iconIndex = 1;
    	else
    		iconIndex = 2;
    			
    	itemMapType.tex = mapTypeIcons[iconIndex];
		// Arenas without an entry in arenaInfo show a fixed fallback description.
		if(NavMenuViewController.arenaInfo.ContainsKey(arenaProg.id))
			itemMapInfo.text = NavMenuViewController.arenaInfo[arenaProg.id];
		else
			itemMapInfo.text = "Map description not found.";
		
	}
}
