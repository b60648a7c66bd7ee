/*
 * Fills the inventory screen's item detail area from an ItemReference, choosing which panels are
 * visible, what title, count and tier labels show, and which stat bars to draw. FormatItemDetails
 * builds parallel arrays for the bar rows: itemStatNames holds the label index of each row,
 * itemStatValues the bar fill from 0 to 1, itemStatDeltas the difference from a matching equipped
 * item, and itemStatText an optional caption. FormatStats sets the same shared current-item
 * fields, such as curInventoryItem, curInventoryItemData and curVehicleData, and also picks a
 * drawOption code for the stats panel. HideItemDetails turns every detail panel off.
 * PositionItemModules reads the visibility flags and anchor heights those methods leave behind and
 * stacks the panels vertically from them, so it gives a matching layout only when it runs after
 * them.
 */
using UnityEngine;
using System;

#region INVENTORY GUI

public partial class InventoryGUI : INavigable
{
    /// <summary>
    /// Resets every item-specific panel and the shared current-item fields, then fills them for ir:
    /// null shows the supported game modes view, a CHX item shows only its name, an item whose name
    /// is null asks the controller to load it and stops, and weapons, gear, plain items and
    /// vehicles each build their own stat rows. Stat bars come from Mathf.InverseLerp against
    /// per-type minimum and maximum tables, so each bar is clamped to the range 0 to 1.
    /// </summary>
    private void FormatItemDetails(ItemReference ir)
    {
        // hide vehicle or weapon specific stuff
        itemStatsCustom.activeSelf = false;     // contains FullSpec/Clip Count
        itemInfoCustom.activeSelf = false;      // item description & Maps
        vehicleInfoCustom.activeSelf = false;   // includes FullSpec
        itemTitleExtra.activeSelf = false;      // needed for quantity
        itemTitleExtra2.activeSelf = false;     // needed for tier

        // The shared current-item fields are cleared here, so a branch that does not set them
        // leaves them null for the drawing code.
        vehicleDropdownOpen = false;
        curInventoryItem = null;
        curInventoryItemData = null;

        // With no item, the stat arrays are emptied and the panel shows map and game mode
        // information in place of item details.
        if (ir == null)
        {
            // hide item name, description, weapon stats, vehicle special stuff

            itemStatValues = new float[0];
            itemStatDeltas = new float[0];
            itemStatText = new string[0];

            itemTitle.text = string.Empty;
            itemDesc.activeSelf = false;
            itemDesc.screenAnchor.height = 1f;
            attachmentParent.activeSelf = false;    // invisible in game

            // Map information is shown when not hovering over an item
            itemMapType.activeSelf = true;
            itemMapInfo.activeSelf = true;

            // show Maps supported section when no item selected
            itemDetailMapModes.activeSelf = true;
            itemDetailComp.activeSelf = false;
            compString = string.Empty;

            // The title switches between the game modes heading here and the details heading in
            // the else branch, upper-cased in both cases.
            itemDetailTitle.text = Language.getText("Menu", "Supported game modes").ToUpper();

            showArmorButton.activeSelf = false;
            vehicleArmorLegend.activeSelf = false;
        }
        else
        {
            // Hide Map specific stuff until that item is hovered over
            itemMapType.activeSelf = false;
            itemMapInfo.activeSelf = false;

            itemDetailMapModes.activeSelf = false;

            itemDetailTitle.text = Language.getText("Menu", "Details").ToUpper();

            showArmorButton.activeSelf = false;
            vehicleArmorLegend.activeSelf = false;

            // CHX items get a fresh InventoryItem built from the ID, not one from the master item
            // list. Only its title is filled in, and no stat rows are built.
            if (ir.IsCHX())  // CHATTEL
            {
                // if its a chatteload, show its name and Description
                curInventoryItem = new InventoryItem(ir.itemID);
                curInventoryItemCount = 0;
                curInventoryItemData = null;

                curInventoryItem.title = ir.itemName;
                itemInfoCustom.activeSelf = true;

                itemStatValues = new float[0];
                itemStatDeltas = new float[0];
                itemStatText = new string[0];

                itemTitle.text = ir.itemName;
                AutoItemTitleSize();
                itemDesc.activeSelf = false;
                itemDesc.screenAnchor.height = 1f;
                itemInfoCustom.activeSelf = true;
                attachmentParent.activeSelf = false;    // invisible in game

                itemDetailComp.activeSelf = false;
                compString = string.Empty;
            }
            else if (ir.itemName == null)
            {
                // null means it hasn't been loaded yet - fire a request to the view controller.

                LogMgr.LogError(LogCategory.Menu, "null " + ir.itemID + " " + ir.objectName + ", loading.");

                // hide item name, description, weapon stats, vehicle special stuff
                itemStatValues = new float[0];
                itemStatDeltas = new float[0];
                itemStatText = new string[0];

                itemTitle.text = string.Empty;
                itemDesc.activeSelf = false;
                itemDesc.screenAnchor.height = 1f;
                itemInfoCustom.activeSelf = false;
                attachmentParent.activeSelf = false;    // invisible in game

                controller.LoadItemInfo(ir.itemID);
                return;
            }
            else
            {
                // remove the old comparison so it doesn't flash up while it's waiting for the new one.
                itemDetailComp.activeSelf = false;
                compString = string.Empty;

                ItemReference compare = null;
                InventoryItem inventoryItem = null;
                InventoryItem compInventoryItem = null;
                int[] minimums = null;
                int[] maximums = null;
                int limit;
                attachmentList = null;

                // For example, a count of 3 shows "x3". A count of 1 or less leaves the text
                // empty, and the next line hides the label.
                if (ir.count > 1)
                    itemTitleExtra.text = "x" + ir.count.ToString();
                else
                    itemTitleExtra.text = string.Empty;

                itemTitleExtra.activeSelf = itemTitleExtra.text != string.Empty;

                if (ir.IsWeapon())
                {
                    // For weapons the tier label appears only while the tier feature is on. Shirts
                    // and vests in the gear branch show it unconditionally.
                    if (FeatureManager.tier)
                    {
                        itemTitleExtra2.text = Language.getText("Character", "Tier").ToUpper() + " " + ir.tier;
                        itemTitleExtra2.activeSelf = true;
                    }

                    // The tier is written onto the object that getInventoryItem returns, so later
                    // calls such as getDamage and the attachment modules see the tier of the
                    // hovered reference.
                    inventoryItem = InventoryController.theInstance.masterItemList[ir.itemID].getInventoryItem();
                    curInventoryItem = inventoryItem; // only here so the modules below can get the InventoryItem to check for attachments
                    curInventoryItem.tier = ir.tier;
                    curInventoryItemCount = ir.count;

                    // find the item info associated
                    if (state == InventoryState.Inventory)
                    {
                        curInventoryItemData = controller.getItemData(ir.itemID, state);
                    }
                    else
                    {
                        curInventoryItemData = null;
                    }

                    // eqItems is indexed by slot: 0 for the primary weapon, 2 for melee and 1 for
                    // other secondary weapons. The hovered weapon is compared with whatever is
                    // equipped in the matching slot.
                    if (ir.type == ItemType.PrimaryWeapon)
                        compare = eqItems[0];
                    else if (inventoryItem.weaponType == (int)ItemWeaponType.Melee)
                        compare = eqItems[2];
                    else
                        compare = eqItems[1];

                    // If were already wielding it, don't bother comparing.
                    if (compare != null && compare.itemID == ir.itemID)
                        compare = null;

                    // Each weapon type chooses how many stat rows to build (8, 7 or 3) and which
                    // minimum and maximum tables to scale against. SMG shares the handgun tables.
                    // An unknown type logs a warning, requests a reload and returns before the
                    // stat arrays, title or attachments are set.
                    switch (inventoryItem.weaponType)   // what type of weapon is this?
                    {
                        // weapons with damage, accuracy, zoom., recoil, fireRate and reload value.
                        case (int)ItemWeaponType.Assault:
                            limit = 8;
                            minimums = assaultMinimums;
                            maximums = assaultMaximums;
                            break;
                        case (int)ItemWeaponType.Support:
                            limit = 8;
                            minimums = supportMinimums;
                            maximums = supportMaximums;
                            break;
                        case (int)ItemWeaponType.Sniper:
                            limit = 8;
                            minimums = sniperMinimums;
                            maximums = sniperMaximums;
                            break;
                        case (int)ItemWeaponType.Demolitions:
                            limit = 7;
                            minimums = demoMinimums;
                            maximums = demoMaximums;
                            break;
                        case (int)ItemWeaponType.Handgun:
                            limit = 8;
                            minimums = pistolMinimums;
                            maximums = pistolMaximums;
                            break;
                        case (int)ItemWeaponType.SMG:
                            limit = 8;
                            minimums = pistolMinimums;
                            maximums = pistolMaximums;
                            break;
                        case (int)ItemWeaponType.Shotgun:
                            limit = 8;
                            minimums = shotgunMinimums;
                            maximums = shotgunMaximums;
                            break;
                        case (int)ItemWeaponType.Melee:
                            limit = 3;
                            minimums = meleeMinimums;
                            maximums = meleeMaximums;
                            break;
                        default:
                            LogMgr.LogWarning(LogCategory.Menu, "Bad item type! " + inventoryItem.weaponType + " object " + inventoryItem.objectName);

                            controller.LoadItemInfo(ir.itemID);
                            return;
                    }

                    // The full layout has eight rows, where row i uses label i: damage, accuracy,
                    // zoom, recoil, range, fire rate, reload and capacity with the clip count.
                    if (limit == 8) // damage, range, accuracy, recoil, rof, reload speed, zoom (sniper), clips (all)
                    {
                        // Damage is taken at tier + 1. With the tier feature on, the top of the
                        // damage scale comes from InventoryItem.getMaxDamage applied to the table
                        // maximum, not from the raw table maximum.
                        int damage = inventoryItem.getDamage(ir.tier + 1);
                        int max;
				
                        if (FeatureManager.tier)
                            max = InventoryItem.getMaxDamage(maximums[0]);
                        else
                            max = maximums[0];

                        itemStatNames = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };	// 8
                        itemStatValues = new float[8];
                        // InverseLerp gives the position of the value within the min to max range,
                        // clamped. For example, with min 20 and max 100, a damage of 60 gives a
                        // bar of 0.5, and a damage of 120 gives 1.
                        itemStatValues[0] = Mathf.InverseLerp(minimums[0], max, damage);
                        itemStatValues[1] = Mathf.InverseLerp(minimums[1], maximums[1], inventoryItem.stats_accuracy * 100);
                        itemStatValues[2] = Mathf.InverseLerp(minimums[2], maximums[2], inventoryItem.stats_zoom * 100);
                        // Recoil is inverted, so less recoil draws a fuller bar. For example, a
                        // raw position of 0.3 draws a bar of 0.7. Reload in row 6 is inverted the
                        // same way.
                        itemStatValues[3] = 1f - Mathf.InverseLerp(minimums[3], maximums[3], inventoryItem.stats_recoil * 100);
                        // With the damage-over-distance feature on, the range bar uses the
                        // effective range instead of the plain range. The comparison below follows
                        // the same choice, so both bars sit on one scale.
                        if (FeatureManager.damageOverDistance)
                            itemStatValues[4] = Mathf.InverseLerp(minimums[4], maximums[4], inventoryItem.stats_effectiveRange);
                        else
                            itemStatValues[4] = Mathf.InverseLerp(minimums[4], maximums[4], inventoryItem.stats_range);

                        // Sniper fire rate is multiplied by 10 before scaling to suit the sniper
                        // tables. The comparison delta for slot 5 below applies the same
                        // factor.
                        if (inventoryItem.weaponType == (int)ItemWeaponType.Sniper)
                            itemStatValues[5] = Mathf.InverseLerp(minimums[5], maximums[5], inventoryItem.stats_fireRate * 10);
                        else
                            itemStatValues[5] = Mathf.InverseLerp(minimums[5], maximums[5], inventoryItem.stats_fireRate);

                        itemStatValues[6] = 1f - Mathf.InverseLerp(minimums[6], maximums[6], inventoryItem.stats_reload);
                        itemStatValues[7] = Mathf.InverseLerp(minimums[7], maximums[7], inventoryItem.stats_capacity);

                        itemStatDeltas = new float[8];
                        itemStatText = new string[8];

                        // Only snipers caption the zoom row, with the multiplier such as "x4".
                        // Other weapons leave it null.
                        if (inventoryItem.weaponType == (int)ItemWeaponType.Sniper)
                            itemStatText[2] = "x" + inventoryItem.stats_zoom;

                        // The last row is captioned with the clip count in the same "x" form.
                        itemStatText[7] = "x" + inventoryItem.stats_clips;

                        // A comparison is drawn only when the equipped item exists and matches
                        // both item type and weapon type. Otherwise every delta stays 0 and no
                        // comparison label is shown.
                        if (compare != null && compare.type == ir.type && compare.weaponType == ir.weaponType)
                        {
                            // If there's something to compare against, work out the differences between the curInventoryItement ins and the compared item ins.
                            compInventoryItem = InventoryController.theInstance.masterItemList[compare.itemID].getInventoryItem();
                            damage = compInventoryItem.getDamage(compare.tier + 1);

                            // Each delta is the hovered bar minus the equipped item's bar on the
                            // same scale, so a positive value means the hovered weapon fills more
                            // of that bar.
                            itemStatDeltas[0] = itemStatValues[0] - Mathf.InverseLerp(minimums[0], max, damage);
                            itemStatDeltas[1] = itemStatValues[1] - Mathf.InverseLerp(minimums[1], maximums[1], compInventoryItem.stats_accuracy * 100);
                            itemStatDeltas[2] = itemStatValues[2] - Mathf.InverseLerp(minimums[2], maximums[2], compInventoryItem.stats_zoom * 100);
                            // For the inverted rows this works out to hovered bar minus the
                            // equipped item's inverted bar. For example, hovered bar 0.7 and
                            // equipped raw position 0.5 give an equipped bar of 0.5 and a delta of
                            // -(0.5 - 0.7) = 0.2.
                            itemStatDeltas[3] = -(1f - Mathf.InverseLerp(minimums[3], maximums[3], compInventoryItem.stats_recoil * 100) - itemStatValues[3]);
                            if (FeatureManager.damageOverDistance)
                                itemStatDeltas[4] = itemStatValues[4] - Mathf.InverseLerp(minimums[4], maximums[4], compInventoryItem.stats_effectiveRange);
                            else
                                itemStatDeltas[4] = itemStatValues[4] - Mathf.InverseLerp(minimums[4], maximums[4], compInventoryItem.stats_range);
                            // The factor of 10 here matches the one used above for the hovered
                            // sniper's fire rate. The equipped weapon has the same weapon type, so
                            // both bars are scaled alike.
                            itemStatDeltas[5] = itemStatValues[5] - Mathf.InverseLerp(minimums[5], maximums[5], compInventoryItem.stats_fireRate * (inventoryItem.weaponType == (int)ItemWeaponType.Sniper ? 10 : 1));
                            itemStatDeltas[6] = -(1f - Mathf.InverseLerp(minimums[6], maximums[6], compInventoryItem.stats_reload) - itemStatValues[6]);
                            itemStatDeltas[7] = itemStatValues[7] - Mathf.InverseLerp(minimums[7], maximums[7], compInventoryItem.stats_capacity);

                            itemDetailComp.activeSelf = true;
                            // The localized template has its placeholder replaced by the equipped
                            // item's name. The result is stored in compString and also written to
                            // the visible label, which is then resized to fit.
                            compString = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            itemDetailComp.text = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            AutoDetailCompSize();
                        }
                        
                        // With the damage-over-distance feature on, rows 0 and 4 are captioned
                        // with two numbers: maximum and minimum damage, and effective and maximum
                        // range. Without it these captions stay null.
                        if (FeatureManager.damageOverDistance)
                        {
                            itemStatText[0] = inventoryItem.getDamage(ir.tier + 1).ToString() + "/" + inventoryItem.getMinDamage(ir.tier + 1).ToString();	// 42/27
                            itemStatText[4] = inventoryItem.stats_effectiveRange.ToString() + "/" + inventoryItem.stats_range.ToString();		// 222/373
                        }
                    }
                    else if (limit == 7) // demolition
                    {
                        int damage = inventoryItem.getDamage(ir.tier + 1);
                        int max;

                        if (FeatureManager.tier)
                            max = InventoryItem.getMaxDamage(maximums[0]);
                        else
                            max = maximums[0];

						itemStatNames = new int[] { 0, 1, 2, 3, 4, 5, 7 };				// 7
                        itemStatValues = new float[7];
                        itemStatValues[0] = Mathf.InverseLerp(minimums[0], max, damage);
                        itemStatValues[1] = Mathf.InverseLerp(minimums[1], maximums[1], inventoryItem.stats_accuracy * 100);
                        itemStatValues[2] = Mathf.InverseLerp(minimums[2], maximums[2], inventoryItem.stats_zoom * 100);
                        itemStatValues[3] = 1f - Mathf.InverseLerp(minimums[3], maximums[3], inventoryItem.stats_recoil * 100);
                        if (FeatureManager.damageOverDistance)
                            itemStatValues[4] = Mathf.InverseLerp(minimums[4], maximums[4], inventoryItem.stats_effectiveRange);
                        else
                            itemStatValues[4] = Mathf.InverseLerp(minimums[4], maximums[4], inventoryItem.stats_range);
                        // Launchers holding more than one round rate by fire rate, and single-shot
                        // ones by reload. Both are multiplied by 10 and inverted, so smaller raw
                        // values fill more of the bar.
                        if (inventoryItem.stats_capacity > 1)
                            itemStatValues[5] = 1f - Mathf.InverseLerp(minimums[5], maximums[5], inventoryItem.stats_fireRate * 10);
                        else
                            itemStatValues[5] = 1f - Mathf.InverseLerp(minimums[5], maximums[5], inventoryItem.stats_reload * 10);
                        itemStatValues[6] = Mathf.InverseLerp(minimums[6], maximums[6], inventoryItem.stats_capacity);

                        itemStatDeltas = new float[7];
                        itemStatText = new string[7];

                        itemStatText[6] = "x" + inventoryItem.stats_clips;

                        if (compare != null && compare.type == ir.type && compare.weaponType == ir.weaponType)
                        {
                            // If there's something to compare against, work out the differences between the curInventoryItement ins and the compared item ins.
                            compInventoryItem = InventoryController.theInstance.masterItemList[compare.itemID].getInventoryItem();
                            damage = compInventoryItem.getDamage(compare.tier + 1);

                            itemStatDeltas[0] = itemStatValues[0] - Mathf.InverseLerp(minimums[0], max, damage);
                            itemStatDeltas[1] = itemStatValues[1] - Mathf.InverseLerp(minimums[1], maximums[1], compInventoryItem.stats_accuracy * 100);
                            itemStatDeltas[2] = itemStatValues[2] - Mathf.InverseLerp(minimums[2], maximums[2], compInventoryItem.stats_zoom * 100);
                            itemStatDeltas[3] = -(1f - Mathf.InverseLerp(minimums[3], maximums[3], compInventoryItem.stats_recoil * 100) - itemStatValues[3]);
                            if (FeatureManager.damageOverDistance)
                                itemStatDeltas[4] = itemStatValues[4] - Mathf.InverseLerp(minimums[4], maximums[4], compInventoryItem.stats_effectiveRange);
                            else
                                itemStatDeltas[4] = itemStatValues[4] - Mathf.InverseLerp(minimums[4], maximums[4], compInventoryItem.stats_range);
                            // The equipped item's own capacity decides whether its fire rate or
                            // its reload is scaled here.
                            if (compInventoryItem.stats_capacity > 1)
                                itemStatDeltas[5] = -(1f - Mathf.InverseLerp(minimums[5], maximums[5], compInventoryItem.stats_fireRate * 10) - itemStatValues[5]);
                            else
                                itemStatDeltas[5] = -(1f - Mathf.InverseLerp(minimums[5], maximums[5], compInventoryItem.stats_reload * 10) - itemStatValues[5]);
                            itemStatDeltas[6] = itemStatValues[6] - Mathf.InverseLerp(minimums[6], maximums[6], compInventoryItem.stats_capacity);

                            itemDetailComp.activeSelf = true;
                            compString = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            itemDetailComp.text = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            AutoDetailCompSize();
                        }

                        if (FeatureManager.damageOverDistance)
                        {
                            itemStatText[0] = inventoryItem.getDamage(ir.tier + 1).ToString() + "/" + inventoryItem.getMinDamage(ir.tier + 1).ToString();	// 42/27
                            itemStatText[4] = inventoryItem.stats_effectiveRange.ToString() + "/" + inventoryItem.stats_range.ToString();			// 222/373
                        }
                    }
                    else // no accuracy, zoom, ammo, and reload speed		// melee
                    {
                        int damage = inventoryItem.getDamage(ir.tier + 1);
                        int max;

                        if (FeatureManager.tier)
                            max = InventoryItem.getMaxDamage(maximums[0]);
                        else
                            max = maximums[0];

                        itemStatNames = new int[] { 0, 4, 5 };							// 3
                        itemStatValues = new float[3];
                        itemStatValues[0] = Mathf.InverseLerp(minimums[0], max, damage);
                        if (FeatureManager.damageOverDistance)
                            itemStatValues[1] = Mathf.InverseLerp(minimums[1], maximums[1], inventoryItem.stats_effectiveRange * 100);
                        else
                            itemStatValues[1] = Mathf.InverseLerp(minimums[1], maximums[1], inventoryItem.stats_range * 100);
                        itemStatValues[2] = Mathf.InverseLerp(minimums[2], maximums[2], inventoryItem.stats_fireRate * 100);

                        itemStatDeltas = new float[3];
                        itemStatText = new string[3];

                        if (compare != null && compare.type == ir.type && compare.weaponType == ir.weaponType)
                        {
                            // If there's something to compare against, work out the differences between the curInventoryItement ins and the compared item ins.
                            compInventoryItem = InventoryController.theInstance.masterItemList[compare.itemID].getInventoryItem();
                            damage = compInventoryItem.getDamage(compare.tier + 1);

                            itemStatDeltas[0] = itemStatValues[0] - Mathf.InverseLerp(minimums[0], max, damage);
                            if (FeatureManager.damageOverDistance)
                                itemStatDeltas[1] = itemStatValues[1] - Mathf.InverseLerp(minimums[1], maximums[1], compInventoryItem.stats_effectiveRange * 100);
                            else
                                itemStatDeltas[1] = itemStatValues[1] - Mathf.InverseLerp(minimums[1], maximums[1], compInventoryItem.stats_range * 100);
                            itemStatDeltas[2] = itemStatValues[2] - Mathf.InverseLerp(minimums[2], maximums[2], compInventoryItem.stats_fireRate * 100);

                            itemDetailComp.activeSelf = true;
                            compString = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            itemDetailComp.text = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            AutoDetailCompSize();
                        }
                    }
                    // A missing attachment list is replaced by an empty array, so the attachment
                    // drawing can loop over it without a null check.
                    attachmentList = inventoryItem.attachments;

                    if (attachmentList == null)
                        attachmentList = new int[0];

                    itemTitle.text = ir.itemName;
                    AutoItemTitleSize();
                    itemDesc.activeSelf = false;
                    itemDesc.screenAnchor.height = 1f;
                    itemInfoCustom.activeSelf = true;
                }
                else if (ir.IsGear())   // Armor
                {
                    // Gear is set up the same way as weapons. The shown item is fetched from the
                    // master list, given the reference's tier, and its item data is fetched only
                    // on the Inventory screen.
                    inventoryItem = InventoryController.theInstance.masterItemList[ir.itemID].getInventoryItem();
                    curInventoryItem = inventoryItem; // only here so the modules below can get the InventoryItem to check for attachments
                    curInventoryItem.tier = ir.tier;
                    curInventoryItemCount = ir.count;

                    // find the item info associated
                    if (state == InventoryState.Inventory)
                    {
                        curInventoryItemData = controller.getItemData(ir.itemID, state);
                    }
                    else
                    {
                        curInventoryItemData = null;
                    }

                    // Only shirts and vests show a tier and look for a comparison. Other gear
                    // keeps compare null, so its armor row never gets a delta.
                    if (ir.type == ItemType.Shirt || ir.type == ItemType.Vest)
                    {
                        itemTitleExtra2.text = Language.getText("Character", "Tier").ToUpper() + " " + ir.tier;
                        itemTitleExtra2.activeSelf = true;
                        // Find out if we're wearing one of these already.
                        for (int cc = 0; cc < eqItems.Length; cc++)
                        {
                            if (eqItems[cc] == null)
                            {
                                continue;
                            }
                            // The first equipped item of the same type is used, unless it is the
                            // very item being shown. In that case the search goes on to later
                            // slots.
                            if (eqItems[cc].type == ir.type && eqItems[cc].itemID != ir.itemID)
                            {
                                compare = eqItems[cc];
                                break;
                            }
                        }
                    }

                    // Gear with no armor value gets no stat rows, and its detail section is hidden
                    // in the else branch.
                    int armor = inventoryItem.getArmor(inventoryItem.tier);
                    if (armor > 0)
                    {
                        itemStatNames = new int[] { 8 };
                        itemStatValues = new float[1];
                        itemStatDeltas = new float[1];
                        itemStatText = new string[] { string.Empty };
                        // The single armor row uses label 8 and is scaled between minArmor and
                        // maxArmor. For example, with 0 and 200, an armor of 50 fills a quarter of
                        // the bar.
                        itemStatValues[0] = Mathf.InverseLerp(minArmor, maxArmor, inventoryItem.getArmor(ir.tier));

                        if (compare != null)
                        {
                            compInventoryItem = InventoryController.theInstance.masterItemList[compare.itemID].getInventoryItem();
                            itemStatDeltas[0] = itemStatValues[0] - Mathf.InverseLerp(minArmor, maxArmor, compInventoryItem.getArmor(compare.tier));

                            itemDetailComp.activeSelf = true;
                            compString = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            itemDetailComp.text = Language.getText("Character", "Compared to ^0").Replace("^0", compare.itemName).ToUpper();
                            AutoDetailCompSize();
                        }

                        itemInfoCustom.activeSelf = true;
                    }
                    else
                    {
                        itemStatNames = new int[] { };
                        itemStatValues = new float[0];
                        itemStatDeltas = new float[0];
                        itemStatText = new string[0];
                        itemInfoCustom.activeSelf = true;
                        itemDetailParent.activeSelf = false;
                    }

                    itemTitle.text = ir.itemName;
                    AutoItemTitleSize();
                    itemDesc.activeSelf = false;
                    itemDesc.screenAnchor.height = 1f;
                    attachmentParent.activeSelf = false;    // invisible in game
                }
                else if (ir.IsItem())
                {
                    // A SUIT item only logs a warning and changes nothing else, so the title and
                    // the stat arrays are left as they were before this call.
                    if (ir.type == ItemType.SUIT)
                    {
                        LogMgr.LogWarning(LogCategory.Menu, "?");
                    }
                    else
                    {
                        // No special stats are needed to draw RP or Mineral, so hide
                        itemStatNames = new int[0];
                        itemStatValues = new float[0];
                        itemStatDeltas = new float[0];
                        itemStatText = new string[0];

                        itemInfoCustom.activeSelf = true;

                        inventoryItem = InventoryController.theInstance.masterItemList[ir.itemID].getInventoryItem();
                        curInventoryItem = inventoryItem;
                        curInventoryItemCount = 0;

                        if (ir.type != ItemType.SUIT)
                            curInventoryItemCount = ir.count;

                        // find the item info associated
                        if (state == InventoryState.Inventory)
                        {
                            curInventoryItemData = controller.getItemData(ir.itemID, state);
                        }
                        else
                        {
                            curInventoryItemData = null;
                        }

                        itemTitle.text = ir.itemName;
                        AutoItemTitleSize();
                        // The description line is shown only when the item has non-empty
                        // description text.
                        itemDesc.text = inventoryItem.description;
                        itemDesc.activeSelf = !(ir.type == ItemType.SUIT) && !string.IsNullOrEmpty(itemDesc.text);

                        itemDesc.screenAnchor.height = itemDesc.activeSelf ? 1f : 1f;

                        itemDetailParent.activeSelf = false;        // invisible in game
                        attachmentParent.activeSelf = false;        // invisible in game
                    }
                }
                else if (ir.IsVehicle())      // VEHICLES
                {
                    // Vehicles use their own container and get their seat and weapon state from
                    // the spawnable data looked up by object name.
                    vehicleInfoCustom.activeSelf = true;            // The Big Container

                    // The looked-up data's displayName is overwritten with the reference's item
                    // name, so the vehicle panel shows the same name as the title.
                    curVehicleData = SpawnableDataManager.GetItem(ir.objectName) as OperableData;
                    curVehicleData.displayName = ir.itemName;
                    curVehicleSeat = 0;     // Driver

                    // Gets our first turret if it has enough seats
                    if(curVehicleData.seatInfo != null && curVehicleData.seatInfo[0].weapons.Length > 0)
                    {
                        curVehicleWeapon = 0;
                    }
                    else
                    {
                        curVehicleWeapon = -1;  // Unarmed
                    }

                    inventoryItem = InventoryController.theInstance.masterItemList[ir.itemID].getInventoryItem();

                    // vehicles only have armor
                    itemStatNames = new int[] { 8 };
                    itemStatValues = new float[1];
                    itemStatDeltas = new float[1];
                    itemStatText = new string[]{string.Empty};

                    if (inventoryItem.spawnableData != null)
                    {
                        // Health is scaled between fixed bounds of 250 and 2000. For example, a
                        // health of 1125 fills half the bar, 250 or less gives 0, and 2000 or more
                        // gives 1.
                        itemStatValues[0] = Mathf.InverseLerp(250f, 2000f, inventoryItem.spawnableData.health);
                    }
                    else
                    {
                        itemStatValues[0] = 0f;
                    }

                    // The name banner and the detail section are both hidden, because the vehicle
                    // container takes their place.
                    itemDetailParent.activeSelf = false;        // hide ItemInfo
                    itemNameParent.activeSelf = false;

                    itemTitle.text = ir.itemName;
                    AutoItemTitleSize();
                    itemDesc.activeSelf = false;
                    itemDesc.screenAnchor.height = 1f;
                    attachmentParent.activeSelf = false;        // invisible in game

                    showArmorButton.activeSelf = true;
                    // The armor legend is shown only if the button is active in both senses: its
                    // own flag that was just set, and its active state.
                    vehicleArmorLegend.activeSelf = (showArmorButton.activeSelf && showArmorButton.active);
                }
                else
                {
                    // It wasn't a weapon, gear, item or a vehicle.
                    LogMgr.LogWarning(LogCategory.Menu, "unexpected item: " + ir.itemID + " " + ir.objectName);
                    itemTitle.text = ir.objectName;
                    AutoItemTitleSize();
                }
            }
        }
    }

    /// <summary>
    /// Sets up the stats panel for ir. It resets the same shared fields, caches the values the
    /// panel draws (damage, minimum damage, armor) and sets drawOption: 0 for primary, 1 for
    /// secondary, 2 for melee, 3 for armor, 4 for plain items and 5 for CHX. drawOption stays -1
    /// for vehicles and any unmatched case.
    /// </summary>
    private void FormatStats(ItemReference ir)
    {
        itemNameParent.activeSelf = false;
        itemInfoCustom.activeSelf = false;
        itemStatsCustom.activeSelf = false;
        vehicleInfoCustom.activeSelf = false;
		vehicleDropdownOpen = false;

        attachmentParent.activeSelf = false;	// invisible in game
        itemDetailParent.activeSelf = false;    // invisible in game

        curInventoryItem = null;
        curInventoryItemData = null;
        curInventoryItemCount = 0;
        curVehicleData = null;
        attachmentList = null;

        // A null reference and an itemID of -1 both count as no item. The method returns with
        // every panel already hidden.
        if (ir == null || (ir != null && ir.itemID == -1))
        {
            LogMgr.LogWarning(LogCategory.Menu, "no item");
            return;
        }
        else
        {
            drawOption = -1;

            // As in FormatItemDetails, CHX items get a new InventoryItem that carries only the
            // name.
            if (ir.IsCHX())  // CHATTELS
            {
                // if its a chatteload, show its name and Description
                curInventoryItem = new InventoryItem(ir.itemID);
                curInventoryItemCount = 0;
                curInventoryItemData = null;

                curInventoryItem.title = ir.itemName;
                itemStatsCustom.activeSelf = true;

                drawOption = 5;
                AutoItemTitleSize();
            }
            else if (ir.IsWeapon())      // WEAPONS
            {
                curInventoryItem = InventoryController.theInstance.masterItemList[ir.itemID].getInventoryItem();
                curInventoryItem.tier = ir.tier;
                curInventoryItemCount = ir.count;
                // Damage and minimum damage are cached at tier + 1, the same tier offset that
                // FormatItemDetails uses for its damage bar.
                curItemDamage = curInventoryItem.getDamage(ir.tier + 1);
                curItemMinDamage = curInventoryItem.getMinDamage(ir.tier + 1);

                if (state == InventoryState.Inventory)
                {
                    curInventoryItemData = controller.getItemData(ir.itemID, state);
                }
                else
                {
                    curInventoryItemData = null;
                }

                // An absent attachment list again becomes an empty array.
                attachmentList = curInventoryItem.attachments;
                itemStatsCustom.activeSelf = true;

                if (attachmentList == null)
                    attachmentList = new int[0];

                // The else pairs with the melee check, so secondary items get 2 for melee and 1
                // otherwise. A weapon whose itemType is neither primary nor secondary item keeps
                // drawOption at -1.
                if (curInventoryItem.itemType == ItemType.PrimaryWeapon)
                    drawOption = 0;
                else if (curInventoryItem.itemType == ItemType.SecondaryItem)
                    if (curInventoryItem.weaponType == (int)ItemWeaponType.Melee)
                        drawOption = 2;
                    else
                        drawOption = 1;
                AutoItemTitleSize();
            }
            else if (ir.IsVehicle()) // VEHICLES
            {
                // Vehicle setup matches FormatItemDetails: data looked up by object name, the
                // display name overwritten, the driver seat selected and the first weapon chosen
                // only if that seat has one.
                curVehicleData = SpawnableDataManager.GetItem(ir.objectName) as OperableData;
                curVehicleData.displayName = ir.itemName;
                curVehicleSeat = 0;     // Driver

                if (curVehicleData.seatInfo != null && curVehicleData.seatInfo[0].weapons.Length > 0)
                    curVehicleWeapon = 0;
                else
                    curVehicleWeapon = -1;

                vehicleInfoCustom.activeSelf = true;
                showArmorButton.activeSelf = true;
                vehicleArmorLegend.activeSelf = (showArmorButton.activeSelf && showArmorButton.active);
            }
            else if (ir.IsGear())     // ARMOR
            {
                curInventoryItem = InventoryController.theInstance.masterItemList[ir.itemID].getInventoryItem();
                curInventoryItem.tier = ir.tier;
                curInventoryItemCount = ir.count;
                // Armor is cached at the reference's tier itself, without the +1 used for weapon
                // damage.
                curItemArmor = curInventoryItem.getArmor(ir.tier);

                if (state == InventoryState.Inventory)
                {
                    curInventoryItemData = controller.getItemData(ir.itemID, state);
                }
                else
                {
                    curInventoryItemData = null;
                }

                itemStatsCustom.activeSelf = true;
                drawOption = 3;
                AutoItemTitleSize();
            }
            else if (ir.IsItem())
            {
                // A SUIT again only logs a warning. The other items such as ammo, medkits and RP
                // get a count and item data but no cached stats.
                if(ir.type == ItemType.SUIT)
                {
                    LogMgr.LogWarning(LogCategory.Menu, "?");
                }
                else
                {
                    // Ammo, Medkit or RP
                    curInventoryItem = InventoryController.theInstance.masterItemList[ir.itemID].getInventoryItem();
                    curInventoryItemCount = ir.count;

                    if (state == InventoryState.Inventory)
                    {
                        curInventoryItemData = controller.getItemData(ir.itemID, state);
                    }
                    else
                    {
                        curInventoryItemData = null;
                    }

                    itemStatsCustom.activeSelf = true;
                    drawOption = 4;
                }
                // This runs for SUIT items as well, since it sits outside the inner branches.
                AutoItemTitleSize();
            }
        }
    }

    /// <summary>
    /// Turns off the name banner, details, attachments, content listing, game modes section and all
    /// three custom containers, with no change to the shared item fields.
    /// </summary>
    private void HideItemDetails()
	{
        itemNameParent.activeSelf = false;          // banner with Desc always valid -> shortens
        itemDetailParent.activeSelf = false;        // solves transitioning issue
        attachmentParent.activeSelf = false;        // invisible in game
        contentParent.activeSelf = false;           // invisible in game

        itemDetailMapModes.activeSelf = false;

        itemInfoCustom.activeSelf = false;
        itemStatsCustom.activeSelf = false;
        vehicleInfoCustom.activeSelf = false;
    }

    /// <summary>
    /// Lays the panels out vertically in screen-anchor units. All three custom containers and the
    /// name banner start at one base height, and the detail section is placed below them, lower by
    /// an amount that depends on which parts are visible.
    /// </summary>
    private void PositionItemModules()
    {
        // Default base height when the content list is hidden. maxLines is left at -1 in that
        // case.
        float posY = 0.15f;
        maxLines = -1;

        itemStatsCustom.screenAnchor.width = 0.3f;
        itemInfoCustom.screenAnchor.width = 0.3f;
        vehicleInfoCustom.screenAnchor.width = 0.3f;

        // If you're looking at spawn
        if (contentParent.activeSelf)        // contentParent is for the items displayed in the content list.
        {
            if (contentListing.rows == 2)
            {
                posY = 0.4f;
            }
            else
            {
                posY = 0.35f;
            }

            maxLines = 14;

            itemStatsCustom.screenAnchor.width = itemNameParent.screenAnchor.width;
            itemInfoCustom.screenAnchor.width = itemNameParent.screenAnchor.width;
            vehicleInfoCustom.screenAnchor.width = itemNameParent.screenAnchor.width;
        }

        // The containers and the banner share the base height, so they line up at the top.
        itemStatsCustom.screenAnchor.y = posY;
        itemInfoCustom.screenAnchor.y = posY;
        vehicleInfoCustom.screenAnchor.y = posY;
        itemNameParent.screenAnchor.y = posY;

        // A description of height 1.5 pushes the details down by 0.16, and any other height by
        // 0.11. For example, from the default 0.15 a description of height 1 moves them to 0.26.
        if (itemDesc.activeSelf)
        {
            if (itemDesc.screenAnchor.height == 1.5f)
            {
                posY += 0.16f;
            }
            else
            {
                posY += 0.11f;
            }
        }
        else
        {
            // With no description, a visible map type label adds the banner height times the
            // label's fractional height plus 0.02. For example, a banner of 0.2 and a label of 0.5
            // add 0.12. Without the label, 0.06 is added.
            if (itemMapType.activeSelf)         // Starting position
            {
                posY += itemNameParent.screenAnchor.height * itemMapType.screenAnchor.height + 0.02f;
            }
            else                                // When desc is blank, but altdesc isn't.
            {
                posY += 0.06f;
            }
        }

        // A visible comparison label adds 0.03 more, so 0.26 becomes 0.29 in the example above.
        if (itemDetailComp.activeSelf)          // If comparison is active.
        {
            posY += 0.03f;
        }

        // The computed height is applied only when the detail section is visible, and the info
        // container is then moved to the same height.
        if (itemDetailParent.activeSelf)
        {
            itemInfoCustom.screenAnchor.y = posY;
            itemDetailParent.screenAnchor.y = posY;
        }
    }
}
#endregion
