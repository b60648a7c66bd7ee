/*
 * Draws the equipped-item columns of the inventory screen with Unity's immediate-mode GUI: weapon
 * slots (optionally preceded by two character rows), twelve gear slots and seven consumable
 * quickbar slots. Each slot is a row stacked downward from 15% of screen height, built from a
 * tinted box, a toggle button, an icon, a text label and an "add item" overlay when the slot is
 * empty. When a click makes a toggle differ from the current selection, NavigateTo receives the
 * slot's item type, a weapon type and the equipped item's ID, or -1 for an empty slot. Each method
 * clears its panel's containsMouse and tooltip first, so a hovered row sets them again on every
 * GUI event. Every colour change has its alpha overwritten with the shared alpha field, so all
 * rows fade together.
 */
using UnityEngine;

public partial class InventoryGUI : INavigable {

	/// <summary>
	/// Rows are Screen.height/18 tall, so 1080 pixels gives 60-pixel rows starting at y=162. With
	/// FeatureManager.simpleCharacters set, two character rows (eqItems[3] and [4]) come first,
	/// then a gap, then primary (eqItems[0]), secondary (eqItems[1]) and melee (eqItems[2]).
	/// </summary>
	public override void DrawEqWeaponSlots()
	{
		// These values index promoPage.weaponTextures and are cast back for NavigateTo. An empty
		// primary slot falls back to Assault and an empty secondary to Handgun, so an icon is
		// still drawn.
		int weptype1, weptype2;
		if(eqItems[0]!=null) weptype1 = (int)eqItems[0].weaponType;
		else weptype1 = (int)ItemWeaponType.Assault;
		if(eqItems[1]!=null) weptype2 = (int)eqItems[1].weaponType;
		else weptype2 = (int)ItemWeaponType.Handgun;

		// Reset before any row is drawn; a row under the mouse sets both again further down.
		equippedWeapons.containsMouse=false;
		equippedWeapons.tooltip = string.Empty;
		
		GUI.skin = GUIControl.TheSkin;
		Vector2 mousePos = Event.current.mousePosition;
		// Colour multiplication is per channel, so with gray at 0.5 unselected is 0.25 per channel
		// and clear (gray cubed) is 0.125, both with alpha 1.
		Color unselected = Color.gray * Color.gray;
		Color emptyColor = Color.gray;
		Color clear = (unselected*Color.gray);
		
		// A copy of the skin's label style, so the alignment, font size and padding set here don't
		// change the shared skin.
		GUIStyle defaultStyle = new GUIStyle(GUI.skin.label);
		defaultStyle.alignment = TextAnchor.LowerRight;
		// The font scales with the vertical screen ratio, e.g. a ratio of 1.5 gives 15.
		defaultStyle.fontSize = (int)(10 * GUIControl.screenRatio.y);
		defaultStyle.normal.textColor = Color.white;
		defaultStyle.padding = new RectOffset(1,1,1,1);
		
		// Height-to-width ratio of weaponTextures[2]. Multiplied by maxWidth it is the icon height
		// at which a texture of that shape spans the panel width.
		float ratioW = 1.0f*(promoPage.weaponTextures[2]).height/(promoPage.weaponTextures[2]).width;
		// Height of one line of text in defaultStyle, reserved so the icon does not cover the slot
		// label.
		int labelHeight = (int)defaultStyle.CalcSize(new GUIContent("A")).y;
		int startY = (int)(Screen.height * 0.15f);
		int maxWidth = (int)equippedWeapons.GetAlignedPos().width;
		int size = Screen.height / 18;
		int spacing = Mathf.FloorToInt(2 * GUIControl.screenRatio.y);
		Rect itemRect = new Rect(0,Mathf.FloorToInt(startY),maxWidth,size);
		float tempW;
		Rect graphicRegion;
		bool mouseOver = false;
		bool toggle;
		// Icon height is the smaller of what fits above the label and what fits the width, minus
		// one. For example, size 60, labelHeight 18, ratioW 0.25 and maxWidth 200 give min(42, 50)
		// - 1 = 41.
		int graphicSize = (int)(Mathf.Min(size - labelHeight, ratioW*(maxWidth))-1);
		// Scaling a colour by colorCurveX divided by its grayscale brings its grayscale to 0.8,
		// and the later *0.5 brings it to 0.4. Every highlighted box therefore has about the same
		// brightness, whatever its hue.
		float colorCurveX = .8f;
		
		if(FeatureManager.simpleCharacters)
		{
			// Unlike the weapon rows below, the character rows don't suppress hover while the
			// loadout dropdown is open.
			mouseOver = itemRect.Contains(mousePos);
			Color tempColor = HUDController.instance.teamColors[0];
			float tempX = tempColor.grayscale;
			// For a team colour with grayscale 0.4, tempX is 2, so the highlighted box is the team
			// colour *2*0.5, i.e. the team colour unchanged.
			tempX = colorCurveX / tempX;
			if(mouseOver || selectedCharacter==0)
				GUI.color = (tempColor) * tempX * 0.5f;
			else GUI.color = unselected;
			// Colour maths also scales alpha, so alpha is overwritten with the panel's fade value
			// after every tint.
			var cachedAlpha_16 = GUI.color;
			cachedAlpha_16.a = alpha;
			GUI.color=cachedAlpha_16;
			GUI.Box(itemRect, string.Empty);
			
			// A 90% team colour tints the icon and label unless hover or selection below switches
			// them to black.
			GUI.color = tempColor = (tempColor*0.9f);
			
			var cachedAlpha_17 = GUI.color;
			cachedAlpha_17.a = alpha;
			GUI.color=cachedAlpha_17;
			
			// While the dropdown is open, the row is only painted, in its on or off state, during
			// Repaint, and takes no input. Clicks under the dropdown therefore can't change the
			// slot.
			if(loadoutDropdown.open)
			{
				toggle = selectedCharacter==0;
				if(Event.current.type==EventType.Repaint)
					GUI.skin.button.Draw(itemRect, false, false, toggle, false);
			}
			else toggle = GUI.Toggle(itemRect, selectedCharacter==0, string.Empty,  GUI.skin.button);
			// The toggle differs from the selection only in the event where this row was clicked.
			// selectedCharacter isn't assigned in this method.
			if(toggle!=(selectedCharacter==0))
				NavigateTo(ItemType.BlueCharacter, ItemWeaponType.Assault, eqItems[3]==null? -1 : eqItems[3].itemID);
			
			// Width-to-height aspect of the character texture, so the icon keeps its proportions
			// at graphicSize height.
			tempW = 1.0f*(simpleCharacterTextures[0]).width/(simpleCharacterTextures[0]).height;

			graphicRegion = new Rect(itemRect.x,itemRect.y,graphicSize*tempW,graphicSize);
			// Hovered or selected rows draw the icon and label black. An unselected empty row
			// draws the icon in the dim clear tint. Otherwise the 90% tint from above stays.
			if(mouseOver)
			{
				equippedWeapons.containsMouse=true;
				equippedWeapons.tooltip=eqInfo[3].tooltip;
				GUI.color = tempColor = Color.black;
			}
			else if(selectedCharacter==0)
				GUI.color = tempColor = Color.black;
			else if(eqItems[3]==null) GUI.color = clear;
			
			var cachedAlpha_18 = GUI.color;
			cachedAlpha_18.a = alpha;
			GUI.color=cachedAlpha_18;
			
			GUI.DrawTexture(graphicRegion, simpleCharacterTextures[0]);
			
			GUI.color = tempColor;
			
			var cachedAlpha_19 = GUI.color;
			cachedAlpha_19.a = alpha;
			GUI.color=cachedAlpha_19;
			
			// The slot name sits in the lower-right corner because of defaultStyle's alignment.
			GUI.Label(itemRect, (weaponSlotNames[3]), defaultStyle);
			// For an empty slot, a white add-item icon is drawn as a square of the icon's height
			// at the row's left edge.
			if(eqItems[3]==null)
			{
				GUI.color = Color.white;
				
				var cachedAlpha_20 = GUI.color;
				cachedAlpha_20.a = alpha;
				GUI.color=cachedAlpha_20;
				
				GUI.DrawTexture(new Rect(itemRect.x,itemRect.y,graphicRegion.height,graphicRegion.height), 
				                promoPage.addItemTex, ScaleMode.ScaleToFit, true);
			}
			
			itemRect.y+=(size+spacing);
			
			// The second character row repeats the first with teamColors[1], eqItems[4], selection
			// index 1 and RedCharacter.
			mouseOver = itemRect.Contains(mousePos);
			tempColor = HUDController.instance.teamColors[1];
			tempX = tempColor.grayscale;
			tempX = colorCurveX / tempX;
			if(mouseOver || selectedCharacter == 1)
				GUI.color = (tempColor) * tempX * 0.5f;
			else GUI.color = unselected;
			
			var cachedAlpha_21 = GUI.color;
			cachedAlpha_21.a = alpha;
			GUI.color=cachedAlpha_21;
			
			GUI.Box(itemRect, string.Empty);
			
			GUI.color = tempColor = (tempColor*0.9f);
			
			var cachedAlpha_22 = GUI.color;
			cachedAlpha_22.a = alpha;
			GUI.color=cachedAlpha_22;
			
			if(loadoutDropdown.open)
			{
				toggle = selectedCharacter==1;
				if(Event.current.type==EventType.Repaint)
					GUI.skin.button.Draw(itemRect, false, false, toggle, false);
			}
			else toggle = GUI.Toggle(itemRect,selectedCharacter==1,string.Empty,GUI.skin.button);
			if(toggle!=(selectedCharacter==1))
				NavigateTo(ItemType.RedCharacter, ItemWeaponType.Assault, eqItems[4]==null? -1 : eqItems[4].itemID);
			
			tempW = 1.0f*(simpleCharacterTextures[1]).width/(simpleCharacterTextures[1]).height;

			graphicRegion = new Rect(itemRect.x,itemRect.y,graphicSize*tempW,graphicSize);
			if(mouseOver)
			{
				equippedWeapons.containsMouse=true;
				equippedWeapons.tooltip=eqInfo[4].tooltip;
				GUI.color = tempColor = Color.black;
			}
			else if(selectedCharacter==1)
				GUI.color = tempColor = Color.black;
			else if(eqItems[4]==null) GUI.color = clear;
			
			var cachedAlpha_23 = GUI.color;
			cachedAlpha_23.a = alpha;
			GUI.color=cachedAlpha_23;
			
			GUI.DrawTexture(graphicRegion, simpleCharacterTextures[1]);
			
			GUI.color = tempColor;
			
			var cachedAlpha_24 = GUI.color;
			cachedAlpha_24.a = alpha;
			GUI.color=cachedAlpha_24;
			
			GUI.Label(itemRect, (weaponSlotNames[4]), defaultStyle);
			if(eqItems[4]==null)
			{
				GUI.color = Color.white;
				
				var cachedAlpha_25 = GUI.color;
				cachedAlpha_25.a = alpha;
				GUI.color=cachedAlpha_25;
				
				GUI.DrawTexture(new Rect(itemRect.x,itemRect.y,graphicRegion.height,graphicRegion.height), 
				                promoPage.addItemTex, ScaleMode.ScaleToFit,true);
			}
			
			// The wider step separates the character rows from the weapon rows. With size 60 and
			// spacing 2 it moves down 92 pixels instead of 62.
			itemRect.y+=(1.5f*size+spacing);
		}
		
		// Weapon rows ignore the mouse while the dropdown is open, so they get neither a highlight
		// nor a tooltip.
		mouseOver = !loadoutDropdown.open && itemRect.Contains(mousePos);
		// The box tint comes from the item-quality colour for the rarity of eqInfo[0].
		Color localRarityColor = GUIControl.itemQualityColors[eqInfo[0].rarity];
		float grayLocalRarity = localRarityColor.grayscale;
		grayLocalRarity = colorCurveX / grayLocalRarity;
		if(mouseOver || selectedEquipmentSlot == 0)
			GUI.color = (localRarityColor) * grayLocalRarity * 0.5f;
		else GUI.color = unselected;
		
		var cachedAlpha_26 = GUI.color;
		cachedAlpha_26.a = alpha;
		GUI.color=cachedAlpha_26;
		
		GUI.Box(itemRect, string.Empty);
		
		Color tempColor2 = GUIControl.itemQualityColors[eqInfo[0].rarity];
		GUI.color = tempColor2 = (tempColor2*0.9f);
		
		var cachedAlpha_27 = GUI.color;
		cachedAlpha_27.a = alpha;
		GUI.color=cachedAlpha_27;
		
		if(loadoutDropdown.open)
		{
			toggle = selectedEquipmentSlot==0;
			if(Event.current.type==EventType.Repaint)
				GUI.skin.button.Draw(itemRect, false, false, toggle, false);
		}
		else toggle = GUI.Toggle(itemRect, selectedEquipmentSlot==0, string.Empty,  GUI.skin.button);
		// Primary navigation passes the equipped weapon's type, or Assault for an empty slot.
		if(toggle!=(selectedEquipmentSlot==0))
			NavigateTo(ItemType.PrimaryWeapon, (ItemWeaponType)weptype1, eqItems[0]==null? -1 : eqItems[0].itemID);
		
		// The aspect is taken from the same texture drawn below, so the icon width follows the
		// equipped weapon type.
		tempW = 1.0f*(promoPage.weaponTextures[weptype1]).width/(promoPage.weaponTextures[weptype1]).height;

		graphicRegion = new Rect(itemRect.x,itemRect.y,graphicSize*tempW,graphicSize);
		if(mouseOver)
		{
			equippedWeapons.containsMouse=true;
			equippedWeapons.tooltip=eqInfo[0].tooltip;
			GUI.color = tempColor2 = Color.black;
		}
		else if(selectedEquipmentSlot==0)
			GUI.color = tempColor2 = Color.black;
		else if(eqItems[0]==null) GUI.color = clear;
		
		var cachedAlpha_28 = GUI.color;
		cachedAlpha_28.a = alpha;
		GUI.color=cachedAlpha_28;
		
		GUI.DrawTexture(graphicRegion, 
		                promoPage.weaponTextures[weptype1]);
		
		GUI.color = tempColor2;
		
		var cachedAlpha_29 = GUI.color;
		cachedAlpha_29.a = alpha;
		GUI.color=cachedAlpha_29;
		
		GUI.Label(itemRect, (weaponSlotNames[0]), defaultStyle);
		if(eqItems[0]==null)
		{
			GUI.color = Color.white;
			
			var cachedAlpha_30 = GUI.color;
			cachedAlpha_30.a = alpha;
			GUI.color=cachedAlpha_30;
			
			GUI.DrawTexture(new Rect(itemRect.x,itemRect.y,graphicRegion.height,graphicRegion.height), 
			                promoPage.addItemTex, ScaleMode.ScaleToFit,true);
		}
		
		itemRect.y+=(size+spacing);

		// The secondary row follows the primary pattern with eqInfo[1], eqItems[1] and weptype2.
		mouseOver = !loadoutDropdown.open && itemRect.Contains(mousePos);
		localRarityColor = GUIControl.itemQualityColors[eqInfo[1].rarity];
		grayLocalRarity = localRarityColor.grayscale;
		grayLocalRarity = colorCurveX / grayLocalRarity;
		if(mouseOver || selectedEquipmentSlot == 1)
			GUI.color = (localRarityColor) * grayLocalRarity * 0.5f;
		else GUI.color = unselected;
		
		var cachedAlpha_31 = GUI.color;
		cachedAlpha_31.a = alpha;
		GUI.color=cachedAlpha_31;
		
		GUI.Box(itemRect, string.Empty);
		
		tempColor2 = GUIControl.itemQualityColors[eqInfo[1].rarity];
		GUI.color = tempColor2 = (tempColor2*0.9f);
		
		var cachedAlpha_32 = GUI.color;
		cachedAlpha_32.a = alpha;
		GUI.color=cachedAlpha_32;
		
		if(loadoutDropdown.open)
		{
			toggle = selectedEquipmentSlot==1;
			if(Event.current.type==EventType.Repaint)
				GUI.skin.button.Draw(itemRect, false, false, toggle, false);
		}
		else toggle = GUI.Toggle(itemRect, selectedEquipmentSlot==1, string.Empty,  GUI.skin.button);
		// The secondary row navigates with ItemType.SecondaryItem and its own weapon type,
		// defaulting to Handgun.
		if(toggle!=(selectedEquipmentSlot==1))
			NavigateTo(ItemType.SecondaryItem, (ItemWeaponType)weptype2, eqItems[1]==null? -1 : eqItems[1].itemID);
		
		tempW = 1.0f*(promoPage.weaponTextures[weptype2]).width/(promoPage.weaponTextures[weptype2]).height;
		
		graphicRegion = new Rect(itemRect.x,itemRect.y,graphicSize*tempW,graphicSize);
		if(mouseOver)
		{
			equippedWeapons.containsMouse=true;
			equippedWeapons.tooltip=eqInfo[1].tooltip;
			GUI.color = tempColor2 = Color.black;
		}
		else if(selectedEquipmentSlot==1)
			GUI.color = tempColor2 = Color.black;
		else if(eqItems[1]==null) GUI.color = clear;
		
		var cachedAlpha_33 = GUI.color;
		cachedAlpha_33.a = alpha;
		GUI.color=cachedAlpha_33;
		
		GUI.DrawTexture(graphicRegion, 
		                promoPage.weaponTextures[weptype2]);
		
		GUI.color = tempColor2;
		
		var cachedAlpha_34 = GUI.color;
		cachedAlpha_34.a = alpha;
		GUI.color=cachedAlpha_34;
		
		GUI.Label(itemRect, (weaponSlotNames[1]), defaultStyle);
		if(eqItems[1]==null)
		{
			GUI.color = Color.white;
			
			var cachedAlpha_35 = GUI.color;
			cachedAlpha_35.a = alpha;
			GUI.color=cachedAlpha_35;
			
			GUI.DrawTexture(new Rect(itemRect.x,itemRect.y,graphicRegion.height,graphicRegion.height), 
			                promoPage.addItemTex, ScaleMode.ScaleToFit, true);
		}
		
		itemRect.y+=(size+spacing);

		// The melee row always shows the Melee weapon texture, whatever is equipped.
		mouseOver = !loadoutDropdown.open && itemRect.Contains(mousePos);
		localRarityColor = GUIControl.itemQualityColors[eqInfo[2].rarity];
		grayLocalRarity = localRarityColor.grayscale;
		grayLocalRarity = colorCurveX / grayLocalRarity;
		if(mouseOver || selectedEquipmentSlot == 2)
			GUI.color = (localRarityColor) * grayLocalRarity * 0.5f;
		else GUI.color = unselected;
		
		var cachedAlpha_36 = GUI.color;
		cachedAlpha_36.a = alpha;
		GUI.color=cachedAlpha_36;
		
		GUI.Box(itemRect, string.Empty);
		
		tempColor2 = GUIControl.itemQualityColors[eqInfo[2].rarity];
		GUI.color = tempColor2 = (tempColor2*0.9f);
		
		var cachedAlpha_37 = GUI.color;
		cachedAlpha_37.a = alpha;
		GUI.color=cachedAlpha_37;
		
		if(loadoutDropdown.open)
		{
			toggle = (selectedEquipmentSlot==2);
			if(Event.current.type==EventType.Repaint)
				GUI.skin.button.Draw(itemRect, false, false, toggle, false);
		}
		else toggle = (GUI.Toggle(itemRect, selectedEquipmentSlot==2, string.Empty,  GUI.skin.button));
		// Melee also uses ItemType.SecondaryItem; only the fixed Melee weapon type tells it apart
		// from the secondary row.
		if(toggle!=(selectedEquipmentSlot==2))
			NavigateTo(ItemType.SecondaryItem, ItemWeaponType.Melee, eqItems[2]==null? -1 : eqItems[2].itemID);
		
		tempW = 1.0f*(promoPage.weaponTextures[(int)ItemWeaponType.Melee]).width/
				(promoPage.weaponTextures[(int)ItemWeaponType.Melee]).height;
		
		graphicRegion = new Rect(itemRect.x,itemRect.y,graphicSize*tempW,graphicSize);
		if(mouseOver)
		{
			equippedWeapons.containsMouse=true;
			equippedWeapons.tooltip=eqInfo[2].tooltip;
			GUI.color = tempColor2 = Color.black;
		}
		else if(selectedEquipmentSlot==2)
			GUI.color = tempColor2 = Color.black;
		else if(eqItems[2]==null) GUI.color = clear;
		
		var cachedAlpha_38 = GUI.color;
		cachedAlpha_38.a = alpha;
		GUI.color=cachedAlpha_38;
		
		GUI.DrawTexture(graphicRegion, 
		                promoPage.weaponTextures[(int)ItemWeaponType.Melee]);
		
		GUI.color = tempColor2;
		
		var cachedAlpha_39 = GUI.color;
		cachedAlpha_39.a = alpha;
		GUI.color=cachedAlpha_39;
		
		GUI.Label(itemRect, (weaponSlotNames[2]), defaultStyle);
		if(eqItems[2]==null)
		{
			GUI.color = Color.white;
			
			var cachedAlpha_40 = GUI.color;
			cachedAlpha_40.a = alpha;
			GUI.color=cachedAlpha_40;
			
			GUI.DrawTexture(new Rect(itemRect.x,itemRect.y,graphicRegion.height,graphicRegion.height), 
			                promoPage.addItemTex, ScaleMode.ScaleToFit, true);
		}
	}
	
	/// <summary>
	/// Draws twelve gear rows. Index i selects the ItemType, eqInfo entry, eqItems entry,
	/// gearTextures entry and gearTypeNames entry together, so each of those arrays needs at least
	/// twelve entries in matching order. Icons here are square and the label starts to the right of
	/// the icon.
	/// </summary>
	public override void DrawEqGearSlots()
	{
		equippedGear.containsMouse=false;
		equippedGear.tooltip = string.Empty;
		
		// The position in this array is the slot index used for selectedEquipmentSlot, eqItems and
		// eqInfo.
		ItemType[] itemTypes= new ItemType[]
		{
			ItemType.HeadGear, ItemType.Vest, ItemType.BackPack, ItemType.EyeWear,
			ItemType.Mask, ItemType.Legs, ItemType.Foot, ItemType.BlueCharacter,
			ItemType.RedCharacter, ItemType.Killstreak, ItemType.Skin, ItemType.Trinket
		};
		GUI.skin = GUIControl.TheSkin;
		
		Vector2 mousePos = Event.current.mousePosition;
		Color unselected = Color.gray * Color.gray;
		Color emptyColor = Color.gray;
		Color clear = (unselected*Color.gray);

		GUIStyle defaultStyle = new GUIStyle(GUI.skin.label);
		defaultStyle.alignment = TextAnchor.LowerRight;
		defaultStyle.fontSize = (int)(10 * GUIControl.screenRatio.y);
		defaultStyle.normal.textColor = Color.white;
		defaultStyle.padding = new RectOffset(1,1,1,1);
		
		int startY = (int)(Screen.height * 0.15f);
		int maxWidth = (int)equippedGear.GetAlignedPos().width;
		int size = Screen.height / 18;
		int spacing = Mathf.FloorToInt(2 * GUIControl.screenRatio.y);
		Rect itemRect = new Rect(0,Mathf.FloorToInt(startY),maxWidth,size);
		Rect graphicRegion;
		Rect labelRegion;
		bool mouseOver;
		float colorCurveX = .8f;
		
		// With 60-pixel rows and 2-pixel spacing, the twelfth row starts at 162 + 11*62 = 844 and
		// ends at 904.
		for(int i=0;i<12;i++)
		{
			// Gear hover isn't gated by the dropdown, so tooltips still appear while it is open.
			mouseOver = itemRect.Contains(mousePos);
			Color localRarityColor = GUIControl.itemQualityColors[eqInfo[i].rarity];
			float grayLocalRarity = localRarityColor.grayscale;
			grayLocalRarity = colorCurveX / grayLocalRarity;
			if(mouseOver || selectedEquipmentSlot == i)
				GUI.color = (localRarityColor) * grayLocalRarity * 0.5f;
			else GUI.color = unselected;
			
			var cachedAlpha_41 = GUI.color;
			cachedAlpha_41.a = alpha;
			GUI.color=cachedAlpha_41;
			
			GUI.Box(itemRect, string.Empty);
			
			Color tempColor=GUIControl.itemQualityColors[eqInfo[i].rarity];
			GUI.color = tempColor = (tempColor*0.9f);
			
			var cachedAlpha_42 = GUI.color;
			cachedAlpha_42.a = alpha;
			GUI.color=cachedAlpha_42;
			
			bool toggle;
			if(loadoutDropdown.open)
			{
				toggle = selectedEquipmentSlot==i;
				if(Event.current.type==EventType.Repaint)
					GUI.skin.button.Draw(itemRect, false, false, toggle, false);
			}
			else toggle = GUI.Toggle(itemRect, selectedEquipmentSlot==i, string.Empty, GUI.skin.button);
			if(toggle!=(selectedEquipmentSlot==i))
				NavigateTo(itemTypes[i], (ItemWeaponType)(-1), eqItems[i]==null? -1 : eqItems[i].itemID);
			
			// The icon is a size-by-size square, and the label region begins just past it so the
			// text doesn't overlap the icon.
			graphicRegion = new Rect(itemRect.x,itemRect.y,size,size);
			labelRegion = itemRect;
			labelRegion.xMin+=size;
			if(mouseOver)
			{
				equippedGear.containsMouse=true;
				equippedGear.tooltip=eqInfo[i].tooltip;
				GUI.color = tempColor = Color.black;
			}
			else if(selectedEquipmentSlot==i)
				GUI.color = tempColor = Color.black;
			else if(eqItems[i]==null) GUI.color = clear;
			
			var cachedAlpha_43 = GUI.color;
			cachedAlpha_43.a = alpha;
			GUI.color=cachedAlpha_43;
			
			GUI.DrawTexture(graphicRegion, promoPage.gearTextures[i]);
			
			GUI.color = tempColor;
			
			var cachedAlpha_44 = GUI.color;
			cachedAlpha_44.a = alpha;
			GUI.color=cachedAlpha_44;
			
			GUI.Label(labelRegion, (gearTypeNames[i]), defaultStyle);
			if(eqItems[i]==null)
			{
				GUI.color = Color.white;
				
				var cachedAlpha_45 = GUI.color;
				cachedAlpha_45.a = alpha;
				GUI.color=cachedAlpha_45;
				
				GUI.DrawTexture(new Rect(itemRect.x,itemRect.y,graphicRegion.height,graphicRegion.height), 
				                promoPage.addItemTex, ScaleMode.ScaleToFit, true);
			}
			
			itemRect.y+=(size+spacing);
		}
		
	}
	
	/// <summary>
	/// Draws seven quickbar rows from qbItems, quickbarTextures and quickbarSelected. Each row also
	/// gets a small badge at its right edge showing the entry from numbers with the same index,
	/// plus eqInfo[i].count as its label. These toggles are always interactive, because there is no
	/// dropdown check here.
	/// </summary>
	public override void DrawEqConsumableSlots()
	{
		equippedConsumables.containsMouse=false;
		equippedConsumables.tooltip=string.Empty;
		
		GUI.skin = GUIControl.TheSkin;
		Vector2 mousePos = Event.current.mousePosition;
		Color unselected = Color.gray * Color.gray;
		Color emptyColor = Color.gray;
		Color clear = (unselected*Color.gray);
		
		GUIStyle defaultStyle = new GUIStyle(GUI.skin.label);
		defaultStyle.alignment = TextAnchor.LowerRight;
		defaultStyle.fontSize = (int)(10 * GUIControl.screenRatio.y);
		defaultStyle.normal.textColor = Color.white;
		defaultStyle.padding = new RectOffset(1,1,1,1);
		
		int labelHeight = (int)defaultStyle.CalcSize(new GUIContent("A")).y;
		int startY = (int)(Screen.height * 0.15f);
		int maxWidth = (int)equippedConsumables.GetAlignedPos().width;
		int size = Screen.height / 18;
		int spacing = Mathf.FloorToInt(2 * GUIControl.screenRatio.y);
		Rect itemRect = new Rect(0,Mathf.FloorToInt(startY),maxWidth,size);
		Rect graphicRegion;
		Rect labelRegion;
		bool mouseOver;
		float colorCurveX = .8f;
		// Badge text by row index: row 0 shows "4" and row 6 shows "0".
		string[] numbers=new string[]{"4","5","6","7","8","9","0"};
		for(int i=0;i<7;i++)
		{
			mouseOver = itemRect.Contains(mousePos);
			// For every row the box tint comes from eqInfo[0].rarity, not from the row's own
			// eqInfo entry.
			Color localRarityColor = GUIControl.itemQualityColors[eqInfo[0].rarity];
			float grayLocalRarity = localRarityColor.grayscale;
			grayLocalRarity = colorCurveX / grayLocalRarity;
			if(mouseOver || quickbarSelected == i)
				GUI.color = (localRarityColor) * grayLocalRarity * 0.5f;
			else GUI.color = unselected;
			
			var cachedAlpha_46 = GUI.color;
			cachedAlpha_46.a = alpha;
			GUI.color=cachedAlpha_46;
			
			GUI.Box(itemRect, string.Empty);
			
			Color tempColor=GUIControl.itemQualityColors[eqInfo[0].rarity];
			GUI.color = tempColor = (tempColor*0.9f);
			
			var cachedAlpha_47 = GUI.color;
			cachedAlpha_47.a = alpha;
			GUI.color=cachedAlpha_47;
			
			bool toggle = GUI.Toggle(itemRect, quickbarSelected==i, string.Empty,  GUI.skin.button);
			// Here the selection index is set before NavigateTo, unlike the weapon and gear rows,
			// which only call NavigateTo.
			if(toggle!=(quickbarSelected==i))
			{
				quickbarSelected=i;
				NavigateTo(ItemType.Consumable, (ItemWeaponType)(-1), qbItems[i]==null? -1 : qbItems[i].itemID);
			}
			
			graphicRegion = new Rect(itemRect.x,itemRect.y,size,size);
			labelRegion = itemRect;
			labelRegion.xMin+=size;
			if(mouseOver)
			{
				equippedConsumables.containsMouse=true;
				equippedConsumables.tooltip=eqInfo[i].tooltip;
				GUI.color = tempColor = Color.black;
			}
			else if(quickbarSelected==i)
				GUI.color = tempColor = Color.black;
			else if(qbItems[i]==null) GUI.color = clear;
			
			var cachedAlpha_48 = GUI.color;
			cachedAlpha_48.a = alpha;
			GUI.color=cachedAlpha_48;
			
			// The icon comes from quickbarTextures, indexed by row, not from promoPage.
			GUI.DrawTexture(graphicRegion, quickbarTextures[i]);
			
			// A dim square of the box background, labelHeight on each side, sits at the row's
			// right edge behind the badge text.
			GUI.color = clear;
			
			var cachedAlpha_49 = GUI.color;
			cachedAlpha_49.a = alpha;
			GUI.color=cachedAlpha_49;
			
			GUI.DrawTexture(new Rect(itemRect.xMax-labelHeight,itemRect.y,labelHeight,labelHeight), 
				GUI.skin.box.normal.background);
			
			GUI.color = tempColor;
			
			var cachedAlpha_50 = GUI.color;
			cachedAlpha_50.a = alpha;
			GUI.color=cachedAlpha_50;
			
			// The count string goes in the lower-right of the area to the right of the icon.
			GUI.Label(labelRegion, eqInfo[i].count, defaultStyle);
			
			GUI.color = localRarityColor * 0.9f;
			
			var cachedAlpha_51 = GUI.color;
			cachedAlpha_51.a = alpha;
			GUI.color=cachedAlpha_51;
			
			// defaultStyle is shared by all seven rows, so centring for the badge must be undone
			// afterwards. Otherwise the next row's count label would no longer be lower-right.
			defaultStyle.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(itemRect.xMax-labelHeight,itemRect.y,labelHeight,labelHeight), numbers[i], defaultStyle);
			defaultStyle.alignment = TextAnchor.LowerRight;
			
			itemRect.y+=(size+spacing);
		}
		
	}
}
