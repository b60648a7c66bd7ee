/*
 * Drives one menu that serves as inventory, store and progression screen, chosen by an
 * InventoryState. Init runs once to build the control tree: it initializes each control, parents
 * it under area or a sub-parent, wires click actions and custom draw callbacks, and restores the
 * saved sort settings. Show reads the current state from NavMenuViewController and looks up the
 * remembered category (lastCat) in that state's header array to pick a tab. It restores the
 * remembered dropdown index from the lastWeaponTab, lastVehicleTab, lastGearTab, lastItemTab or
 * lastCharTab fields, resets tab and button visibility, and ends in NewOnCategory.
 * GetCurrentHeader, GetCurrentCategory and GetCurrentFilter turn categories.selectedTab and
 * currentDropdown.selected into the header, ItemCategory and ItemType that
 * GetItemListByCatAndFilter passes to the controller.
 */
using UnityEngine;
using System;

public partial class InventoryGUI : INavigable
{
    /// <summary>
    /// Runs once before the menu is shown and sets init to true at the end. Each control gets Init
    /// before most of its AddChild calls, and area is the root that every top-level group is added
    /// to.
    /// </summary>
    public override void Init()
    {
        area.Init();

        categories.Init();

        listBG.Init();

        currentDropdown.Init();

        // Picking an entry in the type dropdown calls OnTypeDropdown; category tab changes are
        // wired separately to NewOnCategory further down.
        currentDropdown.SetAction(OnTypeDropdown);

        arenaBG.Init();

        arenaOverlay.Init();

        area.AddChild(arenaBG);
        arenaBG.AddChild(arenaOverlay);

        area.AddChild(categories);

        area.AddChild(listBG);

        itemList.Init();

        itemList.SetAction(OnItem);

        listTitle.Init();

        listSortButton.Init();

        area.AddChild(itemList);
        itemList.AddChild(listTitle);
        listTitle.AddChild(listSortButton);

        itemArea.Init();

        dragTest.Init();

        resetPreviewButton.Init();

        itemDescription.Init();

        itemTitleBar.Init();

        itemTitleExtra.Init();

        itemTitleExtra2.Init();

        sellEquipGroup.Init();

        equipButton.Init();

        unequipButton.Init();

        // Equip, unequip, activate-addon and deactivate-addon buttons all share the single handler
        // OnEquipButton.
        equipButton.SetAction(OnEquipButton);

        unequipButton.SetAction(OnEquipButton);

        openBoxButton.Init();

        sellButton.Init();

        upgradeButton.Init();

        buyButton.Init();

        unlockButton.Init();

        openBoxButton.SetAction(OnOpenBoxButton);

        sellButton.SetAction(OnSellButton);

        buyButton.SetAction(OnBuyButton);

        upgradeButton.SetAction(OnUpgradeButton);

        activateAddonButton.Init();

        deactivateAddonButton.Init();

        activateAddonButton.SetAction(OnEquipButton);

        deactivateAddonButton.SetAction(OnEquipButton);

        resetPreviewButton.SetAction(OnResetPreviewButton);

        loadoutSelect.Init();

        loadoutSelect.SetAction(OnLoadoutSelect);

        loadoutDropdown.Init();

        loadoutDropdown.SetAction(OnLoadoutDropdown);

        loadingLabel.Init();

        itemArea.AddChild(dragTest);
        itemArea.AddChild(resetPreviewButton);

        area.AddChild(sellEquipGroup);

        sellEquipGroup.AddChild(equipButton);

        sellEquipGroup.AddChild(unequipButton);

        // openBoxButton hangs off itemArea rather than sellEquipGroup, and it is hidden once the
        // category tabs are filled.
        itemArea.AddChild(openBoxButton);

        sellEquipGroup.AddChild(sellButton);

        sellEquipGroup.AddChild(activateAddonButton);

        sellEquipGroup.AddChild(deactivateAddonButton);

        area.AddChild(itemArea);

        area.AddChild(loadoutSelect);

        area.AddChild(loadingLabel);

        itemArea.AddChild(buyButton);

        // A tab click on categories calls NewOnCategory. Show calls the same method directly at
        // its end, so both paths restore the dropdown the same way.
        categories.SetAction(NewOnCategory);

        unlockList.Init();

        unlockTitle.Init();

        unlockIcon.Init();

        unlockAtIndicator.Init();

        area.AddChild(unlockList);

        unlockList.AddChild(unlockTitle);

        area.AddChild(unlockIcon);

        area.AddChild(unlockAtIndicator);

        unlockList.SetAction(OnProgressionItem);

        // Clicking the unlock icon runs the same OnBuyButton handler as buyButton.
        unlockIcon.SetAction(OnBuyButton);

        // The unlock list, icon and indicator start hidden, and the icon also starts disabled.
        // Show later sets disabled back to false but keeps the icon hidden.
        unlockList.activeSelf = false;

        unlockIcon.activeSelf = false;

        unlockIcon.disabled = true;

        unlockAtIndicator.activeSelf = false;

        // The tabs are first filled from whatever state holds at Init time, and tab 0 is selected.
        // Show reloads the names after it refreshes state.
        categories.SetValues(controller.GetHeaderNames(state));

        categories.UpdateContents();

        categories.selectedTab = 0;

        openBoxButton.activeSelf = false;

        storeList.Init();

        storeList.SetAction(OnStoreItem);

        storeTitle.Init();

        area.AddChild(storeList);

        storeList.AddChild(storeTitle);

        // layout
        itemNameParent.Init();

        itemTitle.Init();

        itemDesc.Init();

        itemMapType.Init();

        itemMapInfo.Init();

        itemNameParent.AddChild(itemTitle);
        // itemTitleExtra and itemTitleExtra2 were initialized earlier and are parented here under
        // itemTitle.
        itemTitle.AddChild(itemTitleExtra);
        itemTitle.AddChild(itemTitleExtra2);
        itemNameParent.AddChild(itemDesc);
        itemNameParent.AddChild(upgradeButton);
        itemNameParent.AddChild(itemMapType);
        itemNameParent.AddChild(itemMapInfo);

        itemDetailParent.Init();

        itemDetailTitle.Init();

        itemDetailComp.Init();

        showArmorButton.Init();

        itemInfoCustom.Init();

        itemStatsCustom.Init();

        vehicleInfoCustom.Init();

        itemDetailMapModes.Init();

        itemDetailParent.AddChild(itemDetailTitle);

        // the custom itemInfo thing exists to lay out all the sub-elements
        itemDetailParent.AddChild(itemInfoCustom);
        // These custom controls draw through WindowManager.Callable delegates that wrap this
        // class's Draw methods, instead of through child controls.
        itemInfoCustom.drawCall = new WindowManager.Callable(DrawItemInfo);

        itemStatsCustom.drawCall = new WindowManager.Callable(DrawItemStats);

        vehicleInfoCustom.drawCall = new WindowManager.Callable(DrawVehicleInfo);

        itemNameParent.AddChild(itemDetailMapModes);
        itemDetailMapModes.drawCall = new WindowManager.Callable(DrawMapModes);

        showArmorButton.SetAction(OnShowArmorButton);
        // The armor toggle button and the armor legend are both children of vehicleInfoCustom, so
        // they follow that panel.
        vehicleInfoCustom.AddChild(showArmorButton);

        vehicleInfoCustom.AddChild(vehicleArmorLegend);

        attachmentParent.Init();

        attachmentTitle.Init();

        attachmentCustom.Init();

        attachmentParent.AddChild(attachmentTitle);
        attachmentParent.AddChild(attachmentCustom);

        // The explicit System.Action cast fixes which delegate type the DrawAttachments method
        // group converts to before it is handed to Callable.
        attachmentCustom.drawCall = new WindowManager.Callable((System.Action)DrawAttachments);

        vehicleArmorLegend.Init();

        vehicleArmorLegend.drawCall = new WindowManager.Callable(DrawVehicleLegend);

        // A custom draw callback is set on the sort button only when its position and its
        // screenAnchor are both non-zero rectangles. If either is (0,0,0,0), no drawCall is
        // assigned here.
        if (listSortButton.position != new Rect(0, 0, 0, 0) && listSortButton.screenAnchor != new Rect(0, 0, 0, 0))
            listSortButton.drawCall = new WindowManager.Callable(DrawSortButton);

        area.AddChild(itemNameParent);

        area.AddChild(attachmentParent);

        area.AddChild(vehicleInfoCustom);

        area.AddChild(itemStatsCustom);

        area.AddChild(itemInfoCustom);

        area.AddChild(upgradeButton);

        contentParent.Init();

        contentTitle.Init();

        contentSubtitle.Init();

        contentCount.Init();

        contentBG.Init();

        contentListing.Init();

        contentParent.AddChild(contentTitle);

        contentParent.AddChild(contentSubtitle);

        contentTitle.AddChild(contentCount);

        contentParent.AddChild(contentBG);

        contentBG.AddChild(contentListing);

        area.AddChild(contentParent);

        contentListing.SetAction(OnPackageListing);

        equipmentBackground.Init();

        equipmentShadow.Init();

        area.AddChild(equipmentBackground);

        equipmentBackground.AddChild(equipmentShadow);

        equippedWeapons.Init();

        equippedGear.Init();

        equippedConsumables.Init();

        equippedWeapons.drawCall = new WindowManager.Callable(DrawEqWeaponSlots);

        equippedGear.drawCall = new WindowManager.Callable(DrawEqGearSlots);

        equippedConsumables.drawCall = new WindowManager.Callable(DrawEqConsumableSlots);

        equipmentBackground.AddChild(equippedWeapons);
        equipmentBackground.AddChild(equippedGear);
        equipmentBackground.AddChild(equippedConsumables);

        equipmentBackground.AddChild(loadoutDropdown);

        area.AddChild(currentDropdown);

        // Builds the shared tooltip prefix: the localized phrase in upper case, then an opening
        // yellow color tag. Each class tab appends its localized, upper-cased class name and
        // closes the tag. This needs classSelect to have at least four tabs.
        string spaghetti = Language.getText("Menu", "This is your class:").ToUpper() + " <color=yellow>";

        classSelect.tabs[0].tooltip = spaghetti + Language.getText("Menu", "Assault").ToUpper() + "</color>";
        classSelect.tabs[1].tooltip = spaghetti + Language.getText("Menu", "Support").ToUpper() + "</color>";
        classSelect.tabs[2].tooltip = spaghetti + Language.getText("Menu", "Sniper").ToUpper() + "</color>";
        classSelect.tabs[3].tooltip = spaghetti + Language.getText("Menu", "Demolitions").ToUpper() + "</color>";

        // Restores sort settings from PlayerPrefs2. The stored integer is cast straight to
        // ItemSortType, and reverse sort is on only when the stored value is exactly 1; missing
        // keys give 0, so the first sort type and normal order.
        int sortType = PlayerPrefs2.GetInt("InventorySortType", 0);

        itemSort = (ItemSortType)sortType;
        reverseSort = (PlayerPrefs2.GetInt("InventoryReverseSort", 0) == 1);

        // Both the current item and the last item ID start at -1. Show does the same reset on a
        // class jump and when entering Progression.
        SetCurItem(-1);
        SetLastItemID(-1);

        init = true;

        showGUI = false;
    }

    /// <summary>
    /// Called whenever the menu opens. The order matters: refresh state, pick the tab, restore the
    /// dropdown, reload and enable the tabs, hide item-specific controls, then hand off to
    /// NewOnCategory.
    /// </summary>
    public override void Show()
    {
        // The previous state is kept so the Gear dropdown restores lastGearTab only when the menu
        // comes from Inventory or Store.
        InventoryState lastState = state;

        state = NavMenuViewController.GetInventoryState();

        // Fades the menu in; Hide starts the matching fade out.
        StartCoroutine(Fade(true));

        CategoryTabs displayHeaders = default(CategoryTabs);

        int newIndex = 0;

        // A pending class change in Inventory jumps to Weapons and uses the type of the weapon in
        // slot 0 as the weapon tab. Values of 5 or more, or an empty slot, fall back to tab 0; for
        // example, type 3 gives tab 3 and type 7 gives tab 0. Clearing the flag makes the jump
        // happen once.
        if (setPlayerClass && state == InventoryState.Inventory)
        {
            lastCat = CategoryTabs.Weapons;

            if (InventoryController.equipedItems[0] != null)
            {
                lastWeaponTab = InventoryController.equipedItems[0].weaponType;

                if (lastWeaponTab >= 5)
                    lastWeaponTab = 0;
            }
            else
                lastWeaponTab = 0;

            SetCurItem(-1);

            SetLastItemID(-1);

            SetDropdownSelected(lastWeaponTab);
            
            setPlayerClass = false;
        }

        switch (state)
        {
            case InventoryState.Inventory:

                // Inventory and Progression use a tab strip width of 0.9, and Store uses 1.2.
                categories.screenAnchor.width = 0.9f;

                // IndexOf looks up the remembered category in this mode's header set. If lastCat
                // is not among these tabs the result is -1, and the first tab is selected instead.
                if (FeatureManager.simpleCharacters)
                    newIndex = IndexOf(simpleInventoryHeaders, lastCat);
                else
                    newIndex = IndexOf(inventoryHeaders, lastCat);

                if (newIndex == -1)
                    newIndex = 0;

                categories.selectedTab = newIndex;

                // Puts the dropdown back to the index remembered for the category. Gear is
                // restored only when coming from Inventory or Store; for example, arriving from
                // Progression resets it to 0.
                switch (lastCat)
                {
                    case CategoryTabs.Weapons:

                        SetDropdownSelected(lastWeaponTab);

                        break;

                    case CategoryTabs.Vehicles:

                        SetDropdownSelected(lastVehicleTab);

                        break;

                    case CategoryTabs.Gear:

                        if (lastState == InventoryState.Inventory || lastState == InventoryState.Store)
                            SetDropdownSelected(lastGearTab);
                        else
                            SetDropdownSelected(0);
                        break;

                    case CategoryTabs.Items:

                        SetDropdownSelected(lastItemTab);

                        break;

                    default:

                        SetDropdownSelected(0);

                        break;
                }

                // The header under the selected tab decides which category table curWeaponCat is
                // read from after the dropdowns are set up.
                if (FeatureManager.simpleCharacters)
                    displayHeaders = simpleInventoryHeaders[categories.selectedTab];
                else
                    displayHeaders = inventoryHeaders[categories.selectedTab];

                // In Inventory the loadout dropdown is shown and the buy button hidden. Store and
                // Progression hide the loadout controls and the upgrade button instead.
                loadoutDropdown.activeSelf = true;

                buyButton.activeSelf = false;
                
                break;

            case InventoryState.Store:

                categories.screenAnchor.width = 1.2f;

                // Store and Progression refresh item highlights and drop any pending class jump,
                // so it does not carry over to a later Inventory visit.
                UpdateItemHighlights();
                
                setPlayerClass = false;

                if (FeatureManager.simpleCharacters)
                    newIndex = IndexOf(simpleStoreHeaders, lastCat);
                else
                    newIndex = IndexOf(storeHeaders, lastCat);

                if (newIndex == -1)
                    newIndex = 0;

                categories.selectedTab = newIndex;

                switch (lastCat)
                {
                    case CategoryTabs.Weapons:

                        SetDropdownSelected(lastWeaponTab);

                        break;

                    case CategoryTabs.Vehicles:

                        SetDropdownSelected(lastVehicleTab);

                        break;

                    case CategoryTabs.Gear:

                        if (lastState == InventoryState.Inventory || lastState == InventoryState.Store)
                            SetDropdownSelected(lastGearTab);
                        else
                            SetDropdownSelected(0);

                        break;

                    case CategoryTabs.Items:

                        SetDropdownSelected(lastItemTab);
                        
                        break;

                    // Only the Store branch restores lastCharTab; in the other modes Characters
                    // falls through to index 0.
                    case CategoryTabs.Characters:

                        SetDropdownSelected(lastCharTab);

                        break;

                    default:

                        SetDropdownSelected(0);

                        break;
                }

                if (FeatureManager.simpleCharacters)
                    displayHeaders = simpleStoreHeaders[categories.selectedTab];
                else
                    displayHeaders = storeHeaders[categories.selectedTab];
                
                loadoutSelect.activeSelf = false;

                loadoutDropdown.activeSelf = false;

                upgradeButton.activeSelf = false;

                break;

            case InventoryState.Progression:

                categories.screenAnchor.width = 0.9f;

                UpdateItemHighlights();

                setPlayerClass = false;
                
                newIndex = IndexOf(progressionHeaders, lastCat);

                if (newIndex == -1)
                    newIndex = 0;

                categories.selectedTab = newIndex;

                switch (lastCat)
                {
                    case CategoryTabs.Weapons:

                        SetDropdownSelected(lastWeaponTab);

                        break;

                    case CategoryTabs.Vehicles:

                        SetDropdownSelected(lastVehicleTab);

                        break;

                    case CategoryTabs.Gear:

                        // Progression resets both the dropdown and lastGearTab to 0. A later Store
                        // or Inventory visit to Gear therefore also starts at 0.
                        SetDropdownSelected(0);

                        lastGearTab = 0;

                        break;

                    default:

                        SetDropdownSelected(0);

                        break;
                }

                displayHeaders = progressionHeaders[categories.selectedTab];
                
                // Entering Progression clears the current item and the last item ID.
                SetCurItem(-1);

                SetLastItemID(-1);

                loadoutSelect.activeSelf = false;

                loadoutDropdown.activeSelf = false;

                upgradeButton.activeSelf = false;

                break;

            // Any other state hides the loadout controls and logs to the UI category.
            // displayHeaders then keeps its default value.
            default:

                loadoutSelect.activeSelf = false;

                loadoutDropdown.activeSelf = false;

                LogMgr.Log(LogCategory.UI, "none!?");
     
                break;
        }

        // Both loadout controls mirror the loadout stored on ClientScript.
        loadoutSelect.selected = ClientScript.loadout;

        loadoutDropdown.selected = ClientScript.loadout;

        // This is read after the state switch, so it holds the dropdown index that was just
        // restored.
        int curTypeIndex = currentDropdown.selected;

        ItemCategory curWeaponCat = default(ItemCategory);

        // Tab names are reloaded for the new state, and every tab is enabled with a true flag per
        // entry; with zero tabs the array is simply empty.
        categories.SetValues(controller.GetHeaderNames(state));

        bool[] enabled = new bool[categories.tabs.Count];

        for (int i = 0; i < enabled.Length; i++)
            enabled[i] = true;

        categories.SetEnabledStates(enabled);

        categories.UpdateContents();

        // One dropdown flag per tab position. In Store the first tab shows no dropdown, and in the
        // full six-tab Store set neither does the fifth.
        if (state == InventoryState.Inventory)
        {
            if (FeatureManager.simpleCharacters)
                categories.SetShowDropdowns(new bool[] { true, true, true, true });
            else
                categories.SetShowDropdowns(new bool[] { true, true, true, true });
        }
        else if (state == InventoryState.Store)
        {
            if (FeatureManager.simpleCharacters)
                categories.SetShowDropdowns(new bool[] { false, true, true, true, true });
            else
                categories.SetShowDropdowns(new bool[] { false, true, true, true, false, true });
        }
        else
            categories.SetShowDropdowns(new bool[] { false, true, true, true });

        // The item list is emptied here; NewOnCategory at the end selects the category again.
        ClearItemList();

        // Bundles, Arenas and Promotions have no subtypes, so their dropdown is forced to 0. The
        // other headers look up their category with the restored index.
        switch (displayHeaders)
        {
            case CategoryTabs.Weapons:

                curWeaponCat = weaponTabs[curTypeIndex];

                break;

            case CategoryTabs.Vehicles:

                // The feature flag picks the extended vehicle table. GetCurrentCategory and
                // GetCurrentFilter make the same choice, so all three index matching tables.
                if (FeatureManager.antiAirAndArtilleryVehicles)
                    curWeaponCat = extendedVehicleTabs[curTypeIndex];
                else
                    curWeaponCat = vehicleTabs[curTypeIndex];

                break;

            case CategoryTabs.Gear:
                
                curWeaponCat = GetCurrentCategory();

                break;

            case CategoryTabs.Items:

                curWeaponCat = ItemCategory.Items;

                break;

            case CategoryTabs.Bundles:

                curWeaponCat = ItemCategory.Bundles;

                SetDropdownSelected(0);

                break;

            case CategoryTabs.Arenas:

                SetDropdownSelected(0);

                break;

            case CategoryTabs.Promotions:

                SetDropdownSelected(0);

                break;
        }

        // Store labels the buy button with the localized "Buy" and Progression with "Unlock".
        // Inventory leaves the text unchanged because that branch hides the button.
        if (state == InventoryState.Store)
            buyButton.text = Language.getText("Store", "Buy").ToUpper();
        else if (state == InventoryState.Progression)
            buyButton.text = Language.getText("Progression", "Unlock").ToUpper();

        // Hides controls tied to a specific item so nothing from the last selection shows before a
        // new item is picked. The unlock icon is re-enabled here but stays hidden.
        sellButton.activeSelf = false;

        contentParent.activeSelf = false;

        unlockAtIndicator.activeSelf = false;

        unlockIcon.activeSelf = false;

        unlockIcon.disabled = false;

        equipButton.activeSelf = false;

        unequipButton.activeSelf = false;

        vehicleArmorLegend.activeSelf = false;

        // Passes the tab control itself, the same argument a tab click would deliver.
        NewOnCategory(categories);
    }

    /// <summary>
    /// Drops the vehicle data and the 3D preview and hides the dressing room before fading out.
    /// </summary>
    public override void Hide()
    {
        curVehicleData = null;

        controller.item3DPreview.clear();

        SetDressingRoomVisible(false);

        StartCoroutine(Fade(false));
    }

    /// <summary>
    /// Returns the enum name of the current mode.
    /// </summary>
    public override string GetState()
    {
        return state.ToString();
    }

    CategoryTabs GetCurrentHeader()
    {
        return GetCurrentHeader(false);
    }

    /// <summary>
    /// Falls back to the selected tab when no tab is highlighted (highlightedTab is -1). For
    /// example, with the selected tab at 2 and the highlighted tab at -1, a request for the
    /// highlighted header returns the header at index 2. A state outside the three modes returns
    /// the default CategoryTabs value.
    /// </summary>
    CategoryTabs GetCurrentHeader(bool useHighlighted)
    {
        if (useHighlighted && categories.highlightedTab == -1)
            useHighlighted = false;

        CategoryTabs ret = new CategoryTabs();

        switch (state)
        {
            case InventoryState.Inventory:

                if (FeatureManager.simpleCharacters)
                {
                    if (!useHighlighted)
                        ret = simpleInventoryHeaders[categories.selectedTab];
                    else
                        ret = simpleInventoryHeaders[categories.highlightedTab];
                }
                else
                {
                    if (!useHighlighted)
                        ret = inventoryHeaders[categories.selectedTab];
                    else
                        ret = inventoryHeaders[categories.highlightedTab];
                }

                break;

            case InventoryState.Store:

                if (FeatureManager.simpleCharacters)
                {
                    if (!useHighlighted)
                        ret = simpleStoreHeaders[categories.selectedTab];
                    else
                        ret = simpleStoreHeaders[categories.highlightedTab];
                }
                else
                {
                    if (!useHighlighted)
                        ret = storeHeaders[categories.selectedTab];
                    else
                        ret = storeHeaders[categories.highlightedTab];
                }

                break;

            case InventoryState.Progression:
                
                if (!useHighlighted)
                    ret = progressionHeaders[categories.selectedTab];
                else
                    ret = progressionHeaders[categories.highlightedTab];

                break;
        }

        return ret;
    }

    /// <summary>
    /// Maps a header plus the current dropdown index to an ItemCategory. Headers without a case,
    /// such as Arenas, return Bundles.
    /// </summary>
    ItemCategory GetCurrentCategory(CategoryTabs header)
    {
        switch (header)
        {
            case CategoryTabs.Weapons:

                return weaponTabs[currentDropdown.selected];

            case CategoryTabs.Vehicles:

                if (FeatureManager.antiAirAndArtilleryVehicles)
                    return extendedVehicleTabs[currentDropdown.selected];
                else
                    return vehicleTabs[currentDropdown.selected];

            case CategoryTabs.Gear:

                // For Gear, the gear type is grouped into a body region and lastGearCat is set as
                // a side effect. Vest, the two armor types and Skin give 0 (UpperBody). Uniform,
                // headgear, accessory, mask and backpack give 1 (Head). Model, Voice and End give
                // 2 (LowerBody). Any other type returns Items and leaves lastGearCat unchanged.
                ItemType type = gearTypes[currentDropdown.selected];

                switch (type)
                {
                    case ItemType.Vest:
                    case ItemType.AIRCRAFT_ARMOR:
                    case ItemType.GROUND_ARMOR:
                    case ItemType.Skin:

                        lastGearCat = 0;

                        return ItemCategory.UpperBody;

                    case ItemType.UNIFORM:
                    case ItemType.HeadGear:
                    case ItemType.Accessory:
                    case ItemType.Mask:
                    case ItemType.BackPack:

                        lastGearCat = 1;

                        return ItemCategory.Head;

                    case ItemType.MODEL:
                    case ItemType.VOICE:
                    case ItemType.END:

                        lastGearCat = 2;

                        return ItemCategory.LowerBody;
                }

                return ItemCategory.Items;

            case CategoryTabs.Items:

                return ItemCategory.Items;

            case CategoryTabs.Bundles:

                return ItemCategory.Bundles;

            case CategoryTabs.Promotions:

                return ItemCategory.Promotions;

            case CategoryTabs.Characters:

                return characterTabs[currentDropdown.selected];
        }

        return ItemCategory.Bundles;
    }

    /// <summary>
    /// Chooses the ItemType filter for the list query. Weapons filter on Consumable when the
    /// category is ARENA_KOTH or ARENA_BAS and on Weapon otherwise. Bundles, Promotions, Arenas and
    /// unlisted headers give Undefined.
    /// </summary>
    ItemType GetCurrentFilter(CategoryTabs header, ItemCategory cat)
    {
        switch (header)
        {
            case CategoryTabs.Weapons:
                
                if (cat == ItemCategory.ARENA_KOTH || cat == ItemCategory.ARENA_BAS)
                    return ItemType.Consumable;
                else
                    return ItemType.Weapon;
                
            case CategoryTabs.Gear:
                
                return gearTypes[currentDropdown.selected];

            case CategoryTabs.Vehicles:

                if (FeatureManager.antiAirAndArtilleryVehicles)
                    return extendedVehicleTypes[currentDropdown.selected];
                else
                    return vehicleTypes[currentDropdown.selected];

            case CategoryTabs.Items:

                return itemTypes[currentDropdown.selected];

            case CategoryTabs.Bundles:

                return ItemType.Undefined;

            case CategoryTabs.Promotions:

                return ItemType.Undefined;

            case CategoryTabs.Arenas:

                return ItemType.Undefined;

            case CategoryTabs.Characters:

                return characterTypes[currentDropdown.selected];
        }

        return ItemType.Undefined;
    }

    ItemCategory GetCurrentCategory()
    {
        return GetCurrentCategory(GetCurrentHeader());
    }

    /// <summary>
    /// The filtered query is used only for Gear and Items with a defined filter. Any other case,
    /// such as Weapons with the Weapon filter, asks the controller by category and state alone.
    /// </summary>
    ItemReference[] GetItemListByCatAndFilter(CategoryTabs header, ItemCategory cat, ItemType filter)
    {
        if ((header == CategoryTabs.Gear && filter != ItemType.Undefined) || (header == CategoryTabs.Items && filter != ItemType.Undefined))
            return controller.GetItemList(cat, filter, state);
        else
            return controller.GetItemList(cat, state);
    }

    /// <summary>
    /// Picks the remembered dropdown index for the new header; Arenas, Promotions, Bundles and
    /// unlisted headers use 0. The type dropdowns are refreshed before that index is applied.
    /// </summary>
    void NewOnCategory(GUIControl c)
    {
        CategoryTabs header = GetCurrentHeader();

        int newTabIndex = 0;

        switch (header)
        {
            case CategoryTabs.Weapons:

                newTabIndex = lastWeaponTab;

                break;

            case CategoryTabs.Vehicles:

                newTabIndex = lastVehicleTab;

                break;

            case CategoryTabs.Gear:

                newTabIndex = lastGearTab;

                break;

            case CategoryTabs.Items:

                newTabIndex = lastItemTab;

                break;

            case CategoryTabs.Characters:

                newTabIndex = lastCharTab;

                break;

            case CategoryTabs.Arenas:
            case CategoryTabs.Promotions:
            case CategoryTabs.Bundles:

                newTabIndex = 0;

                break;
        }
        
        UpdateTypeDropdowns(false);

        SetDropdownSelected(newTabIndex);

        // Closes and hides the type dropdown. The next popout time is pushed to infinity, so no
        // popout is due after the category switch.
        currentDropdown.SetOpen(false, true);

        currentDropdown.activeSelf = false;

        SetNextPopoutTime(Mathf.Infinity);

        // Records the tab index before UpdateCatAndType runs with the new header and dropdown.
        lastCatTab = categories.selectedTab;

        UpdateCatAndType();
    }
}
