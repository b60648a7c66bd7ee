/*
 * Marks new-item arrows on the inventory's category tabs, dropdown entries and list rows, and
 * draws two Unity immediate-mode GUI widgets: a two-column vehicle armor legend and a sort control
 * with an animated dropdown. UpdateItemHighlights reads the newItems dictionary and writes
 * highlight flags into categories.tabs, currentDropdown.highlight and itemList.highlight. The draw
 * methods lay out and handle input in the same call, changing shared skin font sizes, label
 * alignment and GUI.color on the way and resetting them before they return. A new sort choice is
 * saved through PlayerPrefs2 and followed by UpdateItemList, so the list is rebuilt in the new
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class InventoryGUI : INavigable
{
    /// <summary>
    /// Marked serializable so Unity can store and show these per-equipment values in the inspector.
    /// </summary>
    [System.Serializable]
    private struct EquipmentInfo
    {
        public int rarity;
        public string tooltip;
        public string count;
    }

    /// <summary>
    /// Clears every tab and dropdown highlight, then sets the navigation corner from whether
    /// newItems is empty, and stops there unless in the regular inventory state. Each new item then
    /// lights its category tab. The matching dropdown entry is lit only when that tab is the
    /// current one, found by the item type's position in gearTypes, vehicleTypes,
    /// extendedVehicleTypes or itemTypes. List rows are lit where the itemRefs ID matches.
    /// </summary>
    void UpdateItemHighlights()
    {
        // remove highlights (new item arrows) from tabs and dropdown elements
        for (int t = 0; t < categories.tabs.Count; ++t)
        {
            categories.tabs[t].highlight = false;
        }

        if (currentDropdown.highlight != null && currentDropdown.highlight.Length > 0)
        {
            for (int h = 0; h < currentDropdown.highlight.Length; ++h)
            {
                currentDropdown.highlight[h] = false;
            }
        }

        // remove highlight (new item corner) on the mini-tabs
        if (newItems.Count == 0)
        {
            NavMenuViewController.SetInventoryTabsHighlighted(false);
            return;
        }
        else
        {
            NavMenuViewController.SetInventoryTabsHighlighted(true);
        }

        // if not in a regular inventory state (weapons/gear/vehicles/items)
        // there is no need to try to add highlights to the tabs
        if (state != InventoryState.Inventory)
        {
            return;
        }

        // get the index of the top-level tab by type
        int weaponsTabIndex;
        int vehiclesTabIndex;
        int gearTabIndex = 0;
        int itemsTabIndex;
        int charsTabIndex = 0;

        // The simple layout has a Characters header instead of Gear, so gearTabIndex keeps its
        // default of 0 there.
        if (FeatureManager.simpleCharacters)
        {
            weaponsTabIndex = IndexOf(simpleInventoryHeaders, CategoryTabs.Weapons);
            vehiclesTabIndex = IndexOf(simpleInventoryHeaders, CategoryTabs.Vehicles);
            charsTabIndex = IndexOf(simpleInventoryHeaders, CategoryTabs.Characters);
            itemsTabIndex = IndexOf(simpleInventoryHeaders, CategoryTabs.Items);
        }
        else
        {
            weaponsTabIndex = IndexOf(inventoryHeaders, CategoryTabs.Weapons);
            vehiclesTabIndex = IndexOf(inventoryHeaders, CategoryTabs.Vehicles);
            gearTabIndex = IndexOf(inventoryHeaders, CategoryTabs.Gear);
            itemsTabIndex = IndexOf(inventoryHeaders, CategoryTabs.Items);
        }

        // get the index of the inner-category dropdown that has logic for which tab is selected nested inside it
        int currentTabIndex = categories.highlightedTab > -1 ? categories.highlightedTab : categories.selectedTab;

        int id;
        ItemType type;
        ItemWeaponType weaponType;

        // go through all of the new items and place the new item arrow
        // on the relevent tabs and dropdown elements
        foreach (KeyValuePair<int, InventoryItem> i in newItems)
        {
            // The dictionary key is the item ID, matched against itemRefs below.
            id = i.Key;
            type = i.Value.itemType;

            // add an arrow to the weapon-type tab and dropdown element if it is a weapon
            if (type == ItemType.SecondaryItem || type == ItemType.PrimaryWeapon)
            {
                categories.tabs[weaponsTabIndex].highlight = true;

                // if this tab is currently selected and the dropdown has been added
                if (currentTabIndex == weaponsTabIndex && currentDropdown.highlight != null && currentDropdown.highlight.Length > 0)
                {
                    // Otherwise the enum value itself is used as the dropdown index, so weapon
                    // types must be declared in the same order as the dropdown entries.
                    weaponType = (ItemWeaponType)i.Value.weaponType;

                    // handle weapon types that do not fit in a specific
                    // slot when there are not actually elements of that type
                    if (weaponType == ItemWeaponType.Melee)
                    {
                        // Melee weapons, SMGs and handguns have no slot of their own in the weapon
                        // dropdown, so they are routed to the fixed slots 5 and 4. The highlight
                        // array must hold at least six entries.
                        currentDropdown.highlight[5] = true;
                    }
                    else if (weaponType == ItemWeaponType.SMG || weaponType == ItemWeaponType.Handgun)
                    {
                        currentDropdown.highlight[4] = true;
                    }
                    else if (weaponType == ItemWeaponType.Melee)
                    {
                        currentDropdown.highlight[0] = true;
                    }
                    else
                    {
                        currentDropdown.highlight[(int)weaponType] = true;
                    }
                }
            }

            // if new item is equipment
            else if ((type >= ItemType.Skin && type < ItemType.Consumable) || (type >= ItemType.Mask && type < ItemType.Spawnable))
            {
                categories.tabs[gearTabIndex].highlight = true;

                // if this tab is currently selected and the dropdown has been added
                if (currentTabIndex == gearTabIndex && currentDropdown.highlight != null && currentDropdown.highlight.Length > 0)
                {
                    for (int j = 0; j < gearTypes.Length; ++j)
                    {
                        if (gearTypes[j] == type)
                        {
                            currentDropdown.highlight[j] = true;
                        }
                    }
                }
            }

            // if the item is a vehicle
            else if ((int)type >= (int)ItemType.Tank && (int)type <= (int)ItemType.Artillery)
            {
                categories.tabs[vehiclesTabIndex].highlight = true;

                // if this tab is currently selected and the dropdown has been added
                if (currentTabIndex == vehiclesTabIndex && currentDropdown.highlight != null && currentDropdown.highlight.Length > 0)
                {
                    // With the extra vehicle types enabled the dropdown is built from
                    // extendedVehicleTypes, so indices must come from that array to line up.
                    if (FeatureManager.antiAirAndArtilleryVehicles)
                    {
                        for (int j = 0; j < extendedVehicleTypes.Length; ++j)
                        {
                            if (extendedVehicleTypes[j] == type)
                            {
                                currentDropdown.highlight[j] = true;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < vehicleTypes.Length; ++j)
                        {
                            if (vehicleTypes[j] == type)
                            {
                                currentDropdown.highlight[j] = true;
                            }
                        }
                    }
                }
            }

            // if new item is not a weapon/equipment/vehicle it must be an item
            else
            {
                categories.tabs[itemsTabIndex].highlight = true;

                // if this tab is currently selected and the dropdown has been added
                if (currentTabIndex == itemsTabIndex && currentDropdown.highlight != null && currentDropdown.highlight.Length > 0)
                {
                    for (int j = 0; j < itemTypes.Length; ++j)
                    {
                        if (itemTypes[j] == type)
                        {
                            currentDropdown.highlight[j] = true;
                        }
                    }
                }
            }

            // add highlight to item list elements
            if (itemRefs != null && itemRefs.Length > 0
                && itemList.highlight != null && itemList.highlight.Length > 0)
            {
                for (int j = 0; j < itemRefs.Length; ++j)
                {
                    if (itemRefs[j].itemID == id)
                    {
                        itemList.highlight[j] = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws nothing while loading or while the legend is hidden. Every colour is multiplied by
    /// vehicleArmorLegend.alpha so the whole legend fades as one.
    /// </summary>
    public override void DrawVehicleLegend()
    {
        if (loadingLabel.activeSelf || !vehicleArmorLegend.activeSelf)
        {
            return;
        }

        Rect outerRect = vehicleArmorLegend.GetAlignedPos();
        // Width is fixed at 100 units scaled by screen height; only the height comes from the
        // aligned position.
        outerRect.width = 100 * GUIControl.screenRatio.y;

        GUI.color = new Color(0, 0, 0, 0.3f * vehicleArmorLegend.alpha);
        
        Texture2D blackTex = GUIControl.TheSkin.box.normal.background;
        GUI.DrawTexture(outerRect, blackTex);

        GUI.color = Color.white;
    
        TextAnchor savedAlign;
        int savedFontSize;
        // Inset and border thickness, 3 units scaled, used to shrink the inner rect and pad each
        // swatch and label.
        int line = (int)(3 * GUIControl.screenRatio.y);
        GUI.color = GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, vehicleArmorLegend.alpha);
        GUI.Box(outerRect, string.Empty, GUIControl.TheSkin.customStyles[31]);

        Rect innerRect = new Rect(outerRect.x + line, outerRect.y + line, outerRect.width - (line * 2), outerRect.height - (line * 2));

        int boxSize = (int)(15 * GUIControl.screenRatio.y);
        // Half the inner width: the header is centred on it and the second column of entries
        // starts there.
        int sep = Mathf.FloorToInt(innerRect.width / 2);
    
        GUIControl.TheSkin.label.fontSize = (int)(12 * GUIControl.screenRatio.y);
    
        // Half the header text width, so box plus label sit roughly centred: the box is moved left
        // of the centre by this offset and then by half its own width.
        int labelOffset = (int)(GUIControl.TheSkin.label.CalcSize(new GUIContent("% Damage")).x / 2);
        Rect box = new Rect(innerRect.x + sep - labelOffset + line, innerRect.y + line, boxSize - (line * 2), boxSize - (line * 2));
        box.x -= (box.width / 2);
        Rect label = new Rect(box.xMax + line, innerRect.y + line, innerRect.width - box.width - (line * 2), boxSize - (line * 2));
    
        GUI.DrawTexture(box, blackTex);
    
        savedFontSize = GUIControl.TheSkin.label.fontSize;
        savedAlign = GUIControl.TheSkin.label.alignment;
    
        GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
    
        GUI.Label(label, "% Damage", GUIControl.TheSkin.label);
    
        // Entries use a smaller font than the header.
        GUIControl.TheSkin.label.fontSize = (int)(10 * GUIControl.screenRatio.y);
    
        // The first entry column starts at the inner left edge, one row below the header.
        box.x = innerRect.x + line;

        label.x = box.xMax + line;
        label.y += boxSize + 5;
        box.y += boxSize + 5;
    
        for (int i = 0; i < vehicleArmorNumbers.Length; i++)
        {
            // vehicleArmorColors must have at least as many entries as vehicleArmorNumbers.
            GUI.color = vehicleArmorColors[i];
            GUI.color = GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, vehicleArmorLegend.alpha);
            GUI.DrawTexture(box, blackTex);
            GUI.color = Color.white;
            GUI.color = GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, vehicleArmorLegend.alpha);
            GUI.Label(label, vehicleArmorNumbers[i], GUIControl.TheSkin.label);
        
            // After the first half of the entries the drawing jumps to the right column. For 6
            // entries, after i = 2 the box moves right by sep and y is reset so the right column's
            // first row lines up with the left column's first row.
            if (i == vehicleArmorNumbers.Length / 2 - 1)
            {
                box.x += sep;
                label.x += sep;
                box.y = innerRect.y + line + 5;
                label.y = box.y;
            }
        
            box.y += boxSize;
            label.y += boxSize;
        }
    
        GUIControl.TheSkin.label.fontSize = savedFontSize;
        GUIControl.TheSkin.label.alignment = savedAlign;
        // Resets the tint so later GUI calls are not drawn faded or coloured.
        GUI.color = Color.white;
    }

    /// <summary>
    /// Draws the sort button and, to its left, a toggle that flips the sort order. While the
    /// dropdown is open both are drawn inert and a three-entry menu slides open beneath.
    /// </summary>
    public override void DrawSortButton()
    {
        Rect buttonPos = listSortButton.GetAlignedPos();

        // Same size as the sort button, placed to its left with a 5-unit gap.
        Rect flipButtonPos = new Rect(
            buttonPos.x - buttonPos.width - 5,
            buttonPos.y,
            buttonPos.width,
            buttonPos.height
        );

        // A copy, so drawing it with different states does not change the shared skin style.
        GUIStyle buttonStyle = new GUIStyle(GUIControl.TheSkin.FindStyle("BorderedButton"));

        if (sortDropdownOpen)
        {
            GUI.Label(buttonPos, string.Empty, buttonStyle);
        
            if (Event.current.type == EventType.Repaint)
            {
                // Drawn only on Repaint, using reverseSort as its on-state, so it shows the
                // current order but takes no clicks while the menu is open.
                buttonStyle.Draw(flipButtonPos, false, false, reverseSort, false);
            }
        }
        else
        {
            if (GUI.Button(buttonPos, string.Empty, buttonStyle))
            {
                sortDropdownOpen = true;
                sortDropdownPercent = 0;
                // Returning here skips drawing the icons for this one frame; the menu begins at
                // zero height on the next call.
                return;
            }
            else
            {
                bool newBool = GUI.Toggle(flipButtonPos, reverseSort, string.Empty, buttonStyle);

                if (newBool != reverseSort)
                {
                    reverseSort = newBool;
                    // The flip is persisted at once, so it survives restarts.
                    PlayerPrefs2.SetInt("InventoryReverseSort", reverseSort ? 1 : 0);
                    PlayerPrefs2.Save();
                    UpdateItemList();
                }

                if (buttonPos.Contains(Event.current.mousePosition))
                {
                    listSortButton.containsMouse = true;
                    listSortButton.tooltip = "Sort Options";
                }
                else if (flipButtonPos.Contains(Event.current.mousePosition))
                {
                    listSortButton.tooltip = "Flip Sort";
                    listSortButton.containsMouse = true;
                }
            }
        }

        GUI.DrawTexture(buttonPos, sortButtonTex);
        // The flip icon is tinted black while reversed.
        GUI.color = reverseSort ? Color.black : Color.white;
        GUI.DrawTexture(new Rect(flipButtonPos.x + 2, flipButtonPos.y + 2, flipButtonPos.width - 4, flipButtonPos.height - 4), sortReverseTex);
        GUI.color = Color.white;

        if (!sortDropdownOpen)
        {
            return;
        }

        float width = 30 * GUIControl.screenRatio.y;
        float height = 15 * GUIControl.screenRatio.y;

        Rect outerRect = new Rect(
            buttonPos.x - width,
            buttonPos.y + buttonPos.height + 2,
            width * 2,
            height * 3 + 2
        );

        Rect bgRect = new Rect(1, 1, outerRect.width - 2, outerRect.height - 2);
        
        // The menu height is scaled by sortDropdownPercent, so it grows from zero. At 5 per second
        // it reaches full height in 0.2 seconds, where it is clamped to 1.
        outerRect.height *= sortDropdownPercent;
        // Mouse-over is tested against the grown rect, so a click below a half-open menu counts as
        // outside and closes it.
        listSortButton.containsMouse = outerRect.Contains(Event.current.mousePosition);
        listSortButton.tooltip = string.Empty;
        
        sortDropdownPercent += Time.deltaTime * 5;

        if (sortDropdownPercent > 1)
        {
            sortDropdownPercent = 1;
        }

        // A click outside the menu or Escape closes it without changing the sort.
        if (Event.current.type == EventType.MouseDown && !listSortButton.containsMouse
            || Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape)
        {
            sortDropdownOpen = false;
            return;
        }

        // Group coordinates start at the menu's corner, which is why bgRect and innerRect use
        // offsets of 1, and the group clips the full-size background to the animated height.
        GUI.BeginGroup(outerRect);
        GUI.DrawTexture(bgRect, GUIControl.TheSkin.box.normal.background);
        GUI.Box(bgRect, string.Empty, buttonStyle);

        Rect innerRect = new Rect(1, 1, width * 2 - 2, height);

        int c = GUIControl.TheSkin.button.fontSize;
        GUIControl.TheSkin.button.fontSize = (int)(9 * GUIControl.screenRatio.y);
        ItemSortType newType = itemSort;

        if (GUI.Button(innerRect, "Recent"))
        {
            newType = ItemSortType.Date;
            sortDropdownOpen = false;
        }

        innerRect.y += height;
        // The middle row gets a faint dark band so the three rows are easy to tell apart.
        GUI.color = new Color(0f, 0f, 0f, 0.05f);
        GUI.DrawTexture(innerRect, GUIControl.TheSkin.box.normal.background);
        GUI.color = Color.white;

        if (GUI.Button(innerRect, "Name"))
        {
            newType = ItemSortType.Alphabetical;
            sortDropdownOpen = false;
        }

        innerRect.y += height;

        if (GUI.Button(innerRect, "Rarity"))
        {
            newType = ItemSortType.Rarity;
            sortDropdownOpen = false;
        }

        GUI.EndGroup();
        GUIControl.TheSkin.button.fontSize = c;

        // Consumes the click so controls under the open menu do not also react to it.
        if (Event.current.type == EventType.MouseDown)
        {
            Event.current.Use();
        }

        // Picking a different sort also clears the reverse flag, and both values are saved before
        // the list is rebuilt.
        if (newType != itemSort)
        {
            itemSort = newType;
            reverseSort = false;
            PlayerPrefs2.SetInt("InventorySortType", (int)itemSort);
            PlayerPrefs2.SetInt("InventoryReverseSort", 0);
            PlayerPrefs2.Save();
            UpdateItemList();
        }
    }
}
