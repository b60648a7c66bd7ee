/*
 * Routes asynchronously loaded assets (2D item thumbnails, 3D previews, arena thumbnails and arena
 * screens) to whichever window, list or preview currently needs them. Each handler checks open
 * popups, the menu state and the inventory state, in that order. The item arrays itemRefs,
 * packageItems and qbItems are matched by index to the texture arrays of storeList, unlockList,
 * contentListing and quickBar. A texture found for element i is written into slot i. NavigateTo
 * turns an item type into category and subtab fields, picks the header tab for the current state
 * and calls NewOnCategory. The progression handlers keep the unlock indicator, unlock icon and buy
 * button in step with the selected unlock's state.
 */
using System;
using UnityEngine;

public partial class InventoryGUI : INavigable
{
    /// <summary>
    /// Gives precedence to open coin, item or reward windows, then the home menu, then the landing
    /// page. Otherwise the thumbnail is matched by item id against the unlock, store, package or
    /// inventory data. The quick bar is only reached in store or inventory states, and only if no
    /// store row or package item matched first.
    /// </summary>
    public override void OnPreviewLoaded(int itemID, Texture image)
    {
        // While any of these popups is open, the image goes only to WindowManager and no inventory
        // list is touched.
        if (WindowManager.IsCoinWindowOpen() || WindowManager.IsItemWindowOpen() || WindowManager.IsRewardWindowOpen())
        {
            WindowManager.OnPreviewLoaded(itemID, image);
            return;
        }

        MenuState curMenu;
        curMenu = NavMenuViewController.getMenuState();
        if (curMenu == MenuState.Home)
        {
            // The direct cast throws InvalidCastException if the texture is not a Texture2D. The
            // store path below uses 'as' and stores null instead.
            homeGUI.OnPreviewLoaded(itemID, (Texture2D)image);
            return;
        }

        if (state == InventoryState.LandingPage)
        {
            promoPage.OnPreviewLoaded(itemID, (Texture2D)image);
            return;
        }

        // There is no early exit here, so every unlock row with this id gets the texture, and
        // unlockList.itemTextures is assumed to share itemRefs' indexing.
        if (state == InventoryState.Progression) //looking at unlocks
        {
            int i;
            if (itemRefs != null && (itemRefs.Length > 0))
            {
                for (i = 0; (i < itemRefs.Length); i++)
                {
                    if (((itemRefs[i].itemID) == itemID))
                    {
                        itemRefs[i].thumbnail = (Texture2D)image;
                        unlockList.itemTextures[i] = (Texture2D)image;
                    }
                }
            }
            return;
        }

        ItemReference lookingFor = null;
        if (state == InventoryState.Store)
        {
            int i;
            if ((itemRefs != null) && (itemRefs.Length > 0))
            {
                for (i = 0; (i < itemRefs.Length); i++)
                {
                    lookingFor = itemRefs[i];
                    // Rows with id -1 are skipped explicitly. The first matching row takes the
                    // texture and ends the method.
                    if ((((lookingFor.itemID) != -1) && ((lookingFor.itemID) == itemID)))
                    {
                        lookingFor.thumbnail = image as Texture2D;
                        storeList.textures[i] = lookingFor.thumbnail;
                        return;
                    }
                }
            }
            // Package contents are searched only when no store row matched. Null entries are
            // skipped, and the first match fills the same index in contentListing.
            if ((packageItems != null) && ((packageItems.Length) > 0))
            {
                for (i = 0; i < (packageItems.Length); i++)
                {
                    if ((packageItems[i] != null) && ((packageItems[i].itemID) == itemID))
                    {
                        contentListing.textures[i] = (Texture2D)image;
                        return;
                    }
                }
            }
            // The storeList.selected guard only rejects negatives. A selection index past the end
            // of itemRefs would throw here.
            if (storeList.selected >= 0 && (itemRefs != null) && (itemRefs.Length > 0))
            {
                lookingFor = itemRefs[storeList.selected];
            }
        }
        else
        {
            // In inventory (non-store) states, the remembered item is the one selected in
            // itemList, read from itemRefs by that index.
            if ((itemList.selected >= 0) && (itemRefs != null) && ((itemRefs.Length) > 0))
            {
                lookingFor = itemRefs[itemList.selected];
            }
        }

        // Unlike the store loop, every quick bar slot holding this id is updated, so an item
        // placed in two slots gets both textures.
        if (qbItems != null && ((qbItems.Length) > 0))
        {
            int i;
            for (i = 0; (i < (qbItems.Length)); i++)
            {
                if (qbItems[i] != null && (((qbItems[i].itemID)) == itemID))
                {
                    (quickBar.textures[i]) = (Texture2D)image;
                }
            }
        }

        if (lookingFor == null)
        {
            return;
        }
        int curItemID = -1;
        curItemID = lookingFor.itemID;
        if (((itemID) == curItemID))
        {
            if ((controller.Get3DPreviewDownloadProgress(itemID) >= 1))
            {
            }
        }
    }

    /// <summary>
    /// Matches by objectName rather than id. This overload returns early when itemRefs is null or
    /// empty, even if the home menu or landing page would otherwise take the image. It checks no
    /// popup windows.
    /// </summary>
    public override void OnPreviewLoaded(string packageName, ItemCategory category, Texture image)
    {
        MenuState curMenu;
        if ((itemRefs == null) || ((itemRefs.Length) == 0))
        {
            return;
        }
        curMenu = NavMenuViewController.getMenuState();
        if (curMenu == MenuState.Home)
        {
            homeGUI.OnPreviewLoaded(packageName, (Texture2D)image);
            return;
        }

        if (state == InventoryState.LandingPage)
        {
            promoPage.OnPreviewLoaded(packageName, (Texture2D)image);
            return;
        }

        // Only the store list is updated, and only the first row whose objectName equals
        // packageName.
        if ((state == InventoryState.Store))
        {
            ItemReference lookingFor = null;
            for (int i=0; i < (itemRefs.Length); i++)
            {
                lookingFor = itemRefs[i];
                if ((((lookingFor.objectName)) == packageName))
                {
                    lookingFor.thumbnail = image as Texture2D;
                    storeList.textures[i] = lookingFor.thumbnail;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Finds the item id the GUI is currently showing and compares it with the finished download,
    /// so a preview that arrives after the selection changed is logged and dropped. The vehicle GUI
    /// takes precedence whenever it is open.
    /// </summary>
    public override void On3DPreviewLoaded(int itemID)
    {
        if (vehicleGUI.IsOpen())
        {
            vehicleGUI.On3DPreviewLoaded(itemID);
            return;
        }
        if (!showGUI || itemRefs == null || ((itemRefs.Length) == 0))
        {
            return;
        }
        // The loading label is hidden as soon as the GUI is shown with items, before checking
        // whether the loaded id is the one wanted.
        loadingLabel.activeSelf = false;

        int lookingFor = -1;
        if (state == InventoryState.Progression)
        {
            if (unlockList.selected == -1)
            {
                return;
            }
            lookingFor = itemRefs[unlockList.selected].itemID;
        }
        else
        {
            if (state == InventoryState.Store)
            {
                if (storeList.selected == -1)
                {
                    return;
                }
                // In the store, a selected package content item (curPackageItem) wins over the
                // store row itself.
                if (curPackageItem != -1)
                {
                    lookingFor = packageItems[curPackageItem].itemID;
                }
                else
                {
                    lookingFor = itemRefs[storeList.selected].itemID;
                }
            }
            else
            {
                if (curPackageItem != -1)
                {
                    lookingFor = packageItems[curPackageItem].itemID;
                }
                else
                {
                    // itemList.selected and itemList.equipped are indexes into itemRefs, not ids.
                    // For example, with selected -1 and equipped 3, the wanted id is
                    // itemRefs[3].itemID.
                    lookingFor = itemList.selected;
                    if (lookingFor == -1)
                    {
                        lookingFor = itemList.equipped;
                    }
                    if (lookingFor == -1)
                    {
                        return;
                    }
                    lookingFor = itemRefs[lookingFor].itemID;
                }
            }
        }

        if ((itemID) == lookingFor)
        {
            loadingLabel.activeSelf = false;
            var heads = GetCurrentHeader();
            // Weapons in the inventory, gear and characters go into the dressing room. Weapons
            // seen elsewhere, items and vehicles load as standalone objects with the dressing room
            // hidden.
            if ((heads == CategoryTabs.Weapons && state == InventoryState.Inventory) || heads == CategoryTabs.Gear || heads == CategoryTabs.Characters)
            {
                controller.item3DPreview.clear();
                ResetDressingRoom();
                LoadDressingRoomItem(itemID);
            }
            else if ((heads == CategoryTabs.Weapons && state != InventoryState.Inventory) || heads == CategoryTabs.Items || heads == CategoryTabs.Vehicles)
            {
                SetDressingRoomVisible(false);
                controller.LoadItemObjectIntoPreview(itemID);
            }
            else if (heads == CategoryTabs.Promotions)
            {
                ItemReference item = null;
                // For promotions, the selected package content item is used when the content panel
                // is open. Otherwise the selected store row is used, and that item's own kind
                // picks the preview path.
                if (contentParent.activeSelf && contentListing.selected != -1)
                    item = packageItems[contentListing.selected];
                else
                    item = itemRefs[storeList.selected];
                if (item.IsGear())
                {
                    controller.item3DPreview.clear();
                    ResetDressingRoom();
                    LoadDressingRoomItem(itemID);
                }
                else if (item.IsWeapon() || item.IsItem() || item.IsVehicle())
                {
                    controller.item3DPreview.clear();
                    controller.LoadItemObjectIntoPreview(itemID);
                }
            }
            // Runs after any load path, and only when a character object exists, so the layer
            // helper covers its whole transform hierarchy.
            if (characterPreview.theCharacter)
                RCUtils.setGUILayerRecursively(characterPreview.theCharacter.transform);
        }
        else
            LogMgr.Log(LogCategory.Default, "not the right item. itemID: " + itemID + " curID: " + lookingFor);
    }

    /// <summary>
    /// Acts only in progression with the Arenas header tab selected. Unlock rows are assumed to
    /// follow getArenaProgression's order, and the first arena with this id receives the thumbnail.
    /// </summary>
    public override void OnArenaThumbLoaded(int arenaID, Texture screen)
    {
        if ((state != InventoryState.Progression || progressionHeaders[categories.selectedTab] != CategoryTabs.Arenas))
        {
            return;
        }
        int i = -1;
        ArenaProgression arena = null;
        for (i = 0; (i < (unlockList.listCount)); i++)
        {
            arena = ProgressionController.getArenaProgression()[i];
            if ((arena.id == arenaID))
            {
                unlockList.itemTextures[i] = (Texture2D)screen;
                break;
            }
        }
    }

    public override void OnArenaScreenLoaded(int arenaID, Texture screen)
    {
        if ((state != InventoryState.Progression || progressionHeaders[categories.selectedTab] != CategoryTabs.Arenas))
        {
            return;
        }
        // The full screen is accepted only for the arena currently selected in the unlock list.
        // Screens for other arenas are ignored, and the loading label stays up.
        var arena = ProgressionController.getArenaProgression()[unlockList.selected];
        if((arena.id == arenaID))
        {
            arenaBG.tex = screen;
            arenaBG.useTexAsBG = true;
            arenaBG.activeSelf = true;
            loadingLabel.activeSelf = false;
        }
    }

    /// <summary>
    /// Promotions take a shortcut straight to the store, and the id is recorded only when it is not
    /// -1. Every other type sets lastCat plus one subtab field, records the id (even -1) and clears
    /// the list. It then picks the header index for the current state.
    /// </summary>
    public override void NavigateTo(ItemType item, ItemWeaponType weapon, int id)
    {
        if (item == ItemType.Promotion)
        {
            // The tab index is looked up in the simple or full store header list, depending on
            // FeatureManager.simpleCharacters.
            lastCat = CategoryTabs.Promotions;
            if (FeatureManager.simpleCharacters)
                categories.selectedTab = IndexOf(simpleStoreHeaders, lastCat);
            else
                categories.selectedTab = IndexOf(storeHeaders, lastCat);
            NavMenuViewController.OnStore();

            if (id != -1)
                SetLastItemID(id);
            UpdateItemList();
            return;
        }

        if (item == ItemType.Weapon || item == ItemType.PrimaryWeapon || item == ItemType.SecondaryItem)
        {
            lastCat = CategoryTabs.Weapons;
            // Weapon types below 4 map directly to weapon subtabs 0 to 3; anything higher falls
            // back to tab 0. A secondary item uses 4, or 5 for a melee weapon; grenades use 4, or
            // 5 for mines.
            if (item == ItemType.SecondaryItem)
            {
                lastWeaponTab = weapon == ItemWeaponType.Melee ? 5 : 4;
            }
            else if ((int)weapon < 4)
            {
                lastWeaponTab = (int)weapon;
            }
            else
            {
                lastWeaponTab = 0;
            }

            SetDropdownSelected(lastWeaponTab);
        }
        else if (item == ItemType.Grenade)
        {
            lastCat = CategoryTabs.Weapons;
            if (weapon == ItemWeaponType.Mine)
            {
                lastWeaponTab = 5;
            }
            else
            {
                lastWeaponTab = 4;
            }
            SetDropdownSelected(lastWeaponTab);
        }
        else if ((item == ItemType.Consumable))
        {
            // Consumables and perks share the Items category and differ only in lastItemTab.
            lastCat = CategoryTabs.Items;
            lastItemTab = 0;
            SetDropdownSelected(0);
        }
        else if ((item == ItemType.Perks))
        {
            lastCat = CategoryTabs.Items;
            lastItemTab = 1;
            SetDropdownSelected(0);
        }
        else if ((item == ItemType.BlueCharacter))
        {
            lastCat = CategoryTabs.Characters;
            lastCharTab = 0;
            SetDropdownSelected(0);
        }
        else if (item == ItemType.RedCharacter)
        {
            lastCat = CategoryTabs.Characters;
            lastCharTab = 1;
            SetDropdownSelected(1);
        }
        else
        {
            // Any type not handled above lands in Gear. A type with no case in the switch leaves
            // lastGearTab at its previous value, which is then reselected.
            lastCat = CategoryTabs.Gear;
            switch (item)
            {
                case ItemType.HeadGear:
                    lastGearTab = 0;
                    break;
                case ItemType.Legs:
                    lastGearTab = 1;
                    break;
                case ItemType.Hands:
                    lastGearTab = 2;
                    break;
                case ItemType.Vest:
                    lastGearTab = 3;
                    break;
                case ItemType.Foot:
                    lastGearTab = 4;
                    break;
                case ItemType.Mask:
                    lastGearTab = 5;
                    break;
                case ItemType.Skin:
                    lastGearTab = 6;
                    break;
                case ItemType.Gear:
                    lastGearTab = 7;
                    break;
                case ItemType.Accessory:
                    lastGearTab = 9;
                    break;
                case ItemType.Taunts:
                    lastGearTab = 10;
                    break;
                case ItemType.TrackingPose:
                    lastGearTab = 11;
                    break;
                case ItemType.Trap:
                    lastGearTab = 8;
                    break;
            }

            SetDropdownSelected(lastGearTab);
        }
        SetLastItemID(id);

        ClearItemList(); //need to clear list to guarantee page switches

        // The header array searched depends on state. Any other state, such as the landing page,
        // leaves categories.selectedTab unchanged before NewOnCategory runs.
        if (state == InventoryState.Inventory)
        {
            if (FeatureManager.simpleCharacters)
                categories.selectedTab = IndexOf(simpleInventoryHeaders, lastCat);
            else
                categories.selectedTab = IndexOf(inventoryHeaders, lastCat);
        }
        else if (state == InventoryState.Store)
        {
            
            if (FeatureManager.simpleCharacters)
                categories.selectedTab = IndexOf(simpleStoreHeaders, lastCat);
            else
                categories.selectedTab = IndexOf(storeHeaders, lastCat);
        }
        else if (state == InventoryState.Progression)
        {
            categories.selectedTab = IndexOf(progressionHeaders, lastCat);
        }
        NewOnCategory(categories);
    }

    /// <summary>
    /// Fills the detail panel for the selected unlock row. Arenas use arena progression data and
    /// request the arena screen download, while other categories use itemRefs and start a 3D or
    /// dressing room preview. The row's unlock state then drives the indicator, icon and buy
    /// button.
    /// </summary>
    public override void OnProgressionItem(UnlockList l)
    {
        // curProgress is compared with the selected row index, so a row beyond the player's
        // progress shows the unlock-earlier-items message.
        if (curProgress < unlockList.selected)
            unlockAtIndicator.text = Language.getText("Progression", "Unlock previous items first");
        else
            unlockAtIndicator.text = Language.getText("Progression", "Unlock at level ^0");

        ItemReference curItem;
        if (progressionHeaders[categories.selectedTab] == CategoryTabs.Arenas)
        {
            loadingLabel.activeSelf = true;
            NavMenuViewController.downloadArenaScreen(ProgressionController.getArenaProgression()[l.selected].id);
            FormatArenaStats();
            FormatStats(null);
            FormatItemDetails(null);
            itemTitle.text = l.itemNames[l.selected].ToUpper();
            AutoItemTitleSize();
            itemTitle.activeSelf = true;
            itemNameParent.activeSelf = true;
            itemTitleExtra.activeSelf = false;
            itemTitleExtra2.activeSelf = false;
            // The "^0" token is replaced with the level of the arena at the same index as the
            // selected row.
            unlockAtIndicator.text = unlockAtIndicator.text.Replace("^0", ProgressionController.getArenaProgression()[l.selected].level.ToString());
            showArmorButton.activeSelf = false;
            vehicleArmorLegend.activeSelf = false;
        }
        else
        {
            curItem = itemRefs[l.selected];
            if (FeatureManager.statNumbers)
            {
                FormatStats(curItem);
            }
            else
            {
                FormatItemDetails(curItem);
            }

            itemTitleBar.text = curItem.itemName;
            itemTitleBar.activeSelf = true;

            itemTitleExtra.text = "";
            // A tier suffix is shown only for weapons, vehicles, head gear and foot items whose
            // tier is above 0.
            if (curItem.tier > 0 && (curItem.IsWeapon() || curItem.IsVehicle() || curItem.type == ItemType.HeadGear || curItem.type == ItemType.Foot))
            {
                itemTitleExtra2.text = Language.getText("Character", "Tier").ToUpper() + " " + curItem.tier;
            }
            else
            {
                itemTitleExtra2.text = "";
            }
            // The level comes from the progression list of curProgressionType at the selected
            // index, which assumes it lines up with itemRefs.
            unlockAtIndicator.text = unlockAtIndicator.text.Replace("^0", ProgressionController.getProgression((ProgressionType)curProgressionType)[l.selected].level.ToString());
            if (!string.IsNullOrEmpty(curItem.itemName))
                itemDescription.text = curItem.itemName.ToUpper();
            else
                itemDescription.text = "";

            if (curItem.IsWeapon())
            {
                SetDressingRoomVisible(false);
                controller.LoadItem3DPreview(curItem.itemID);
            }
            else if (curItem.IsGear())
            {
                LoadDressingRoomItem(curItem.itemID);
            }
            else if (curItem.IsVehicle() || curItem.type == ItemType.Consumable)
            {
                SetDressingRoomVisible(false);
                controller.LoadItem3DPreview(curItem.itemID);
            }
        }

        // State 0 shows the button labelled Buy (hidden for arenas) and hides the icon. State 1
        // shows the icon in the active colour and the Unlock button. Above 1, the indicator shows,
        // the icon is disabled in the inactive colour and the button hides. For example, state 2
        // on a weapon shows only the indicator and the greyed icon.
        int unlocked = l.itemStates[l.selected];
        bool showDressingRoom = ShouldDRBeVisible();

        unlockAtIndicator.activeSelf = (unlocked > 1);

        // When the dressing room should be visible, the icon waits until the character asset has
        // loaded.
        unlockIcon.activeSelf = ((unlocked >= 1 && (isCharacterAssetLoaded || !showDressingRoom)));
        unlockIcon.disabled = (unlocked > 1);
        if (unlocked == 1)
            unlockIcon.contentColor = unlockList.activeColor;
        else
            unlockIcon.contentColor = unlockList.inactiveColor;

        if(progressionHeaders[categories.selectedTab] == CategoryTabs.Arenas)
            buyButton.activeSelf = (unlocked == 1); // if it's an arena, it's just a 'play' button that is enabled
        else
            buyButton.activeSelf = (unlocked <= 1);
        if (unlocked == 0)
            buyButton.text = (Language.getText("Store", "Buy")).ToUpper();
        else
            buyButton.text = (Language.getText("Progression", "Unlock")).ToUpper();

        // Runs last so layout reflects the visibility changes made above.
        PositionItemModules();
    }

    /// <summary>
    /// Reloads the progression items only when the stored progress differs from the controller's
    /// value, so repeated notifications cause no rebuild.
    /// </summary>
    public override void OnReceivedProgress()
    {
        if ((state != InventoryState.Progression))
        {
            return;
        }
        int progressNow = ProgressionController.getProgress((ProgressionType)curProgressionType);
        if ((progressNow) != curProgress)
        {
            LoadProgressionItems(curProgressionType);
        }
    }

    public override void OnLoadoutSelect(Setting l)
    {
    }

    /// <summary>
    /// The dressing room is hidden before the controller switches to the chosen loadout index.
    /// </summary>
    public override void OnLoadoutDropdown(Dropdown d)
    {
        SetDressingRoomVisible(false);
        controller.OnSelectLoadout(d.selected);
    }

    public override void OnClassSelect(TabbedArea t)
    {
    }

    public override void SetCurItem(int cur)
    {
        curItem = cur;
    }

    public override void SetCurEquippedItem(int cur)
    {
        curEquippedItem = cur;
    }

    public override void SetLastItemID(int id)
    {
        lastItemID = id;
    }

    public override void SetNextPopoutTime(float t)
    {
        nextPopoutTime = t;
    }
}
