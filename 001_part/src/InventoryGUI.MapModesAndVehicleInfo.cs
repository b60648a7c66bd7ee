/*
 * Draws two detail panels of the inventory screen with Unity's immediate-mode GUI and merges newly
 * received items into the new-item table. DrawMapModes spaces the supported game-mode icons evenly
 * across a strip and reports the hovered icon through the panel's tooltip fields. DrawVehicleInfo
 * draws the vehicle name and, when vehicle stats are enabled, a scrollable striped stat list,
 * per-seat weapon rows that expand and collapse, and a seat-type dropdown. Selection and animation
 * state lives in fields that survive between calls: curVehicleSeat, curVehicleWeapon,
 * vehicleDropdownOpen, vehicleDropdownOpenPercent, vehicleDropdownScreenPos and infoScroll. A
 * click changes that state and returns at once, so the new layout appears only on the next call.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using System.Linq;
using Boo.Lang.Runtime;

public partial class InventoryGUI : INavigable
{
	public override void DrawMapModes ()
	{
		Rect box = itemDetailMapModes.GetAlignedPos();
		// The backgrounds use the panel's alpha, so they fade along with the panel.
		GUI.color = new Color(0.4f, 0.4f, 0.4f, itemDetailMapModes.alpha);
		GUI.DrawTexture(box, GUIControl.TheSkin.box.normal.background);
		GUI.color = new Color(1, 1, 1, itemDetailMapModes.alpha);
		
		// statStyle1 is shared with DrawVehicleInfo. It is made italic and centred only for the
		// header, then set back to normal, left-aligned.
		statStyle1.fontStyle = FontStyle.Italic;
		statStyle1.alignment = TextAnchor.MiddleCenter;
		statStyle1.fontSize = (int)(10f * GUIControl.screenRatio.y);
		
		// The header height scales with the vertical screen ratio. For example, a ratio of 2 gives
		// a 30 px strip.
		int HEIGHT = (int)(15 * GUIControl.screenRatio.y);
		
		GUI.Label(new Rect(box.x, box.y, box.width, HEIGHT), Language.getText("Menu", "Supported game modes").ToUpper(), statStyle1);
		statStyle1.fontStyle = FontStyle.Normal;
		statStyle1.alignment = TextAnchor.MiddleLeft;
		
		box.y += HEIGHT;
		
		GUI.color = new Color(0.2f, 0.2f, 0.2f, itemDetailMapModes.alpha);
		GUI.DrawTexture(box, GUIControl.TheSkin.box.normal.background);

		// Each icon is a square whose side equals the box height.
		Rect DrawBox = new Rect(box.x, box.y, box.height, box.height);
		GUI.color = itemDetailMapModes.contentColor;

		// The spare width is split into equal gaps before, between and after the icons. Example:
		// width 300, three modes, 50 px icons gives (300 - 150) / 4 = 37, so the icons start at x
		// + 37, x + 124 and x + 211. With no modes the divisor is 1 and the loop draws nothing.
		int gap = (int)((box.width - supportedModes.Length * DrawBox.width) / (supportedModes.Length + 1));
		DrawBox.x += gap;
		
		// Hover state is cleared on every call so the tooltip disappears once the mouse leaves. If
		// icons overlap, the last hovered icon in the loop wins.
		itemDetailMapModes.containsMouse = false;
		itemDetailMapModes.tooltip = string.Empty;

		for (int i = 0; i < supportedModes.Length; ++i)
		{
			// The mode value itself is the index into gameModeIcons.
			GUI.DrawTexture(DrawBox, gameModeIcons[supportedModes[i]], ScaleMode.ScaleToFit, true);
			
			if(DrawBox.Contains(Event.current.mousePosition))
			{
				itemDetailMapModes.containsMouse = true;
				itemDetailMapModes.tooltip = GameModeManager.getItem(supportedModes[i]).name;
			}

			DrawBox.x += (DrawBox.width + gap);
		}
	}
	
	public override void DrawVehicleInfo()
	{
		
		// With no vehicle selected, nothing at all is drawn.
		if(curVehicleData == null) return;
		
		Rect rect = vehicleInfoCustom.GetAlignedPos();
	  
		Texture2D background = GUIControl.TheSkin.box.normal.background;
		Color backgroundTint = new Color(0, 0, 0, vehicleInfoCustom.alpha);
		Color contentTint = new Color(1, 1, 1, vehicleInfoCustom.alpha);
		// The two stripe colours alternate row by row through curLine, which flips between 0 and 1
		// after each striped row.
		Color[] lineColors = new Color[] { new Color(0.2f, 0.2f, 0.2f, vehicleInfoCustom.alpha * 0.6f), new Color(0.1f, 0.1f, 0.1f, vehicleInfoCustom.alpha * 0.6f)	};
		int curLine = 0;
		int timeValue;
		string parseString = null;

		GUI.contentColor = Color.white;
		
		// The label (statStyle1) and the value (statStyle2) of a row share one rect. These offsets
		// push the label 5 px right and the value 5 px left.
		statStyle1.contentOffset = new Vector2(5, statStyle1.contentOffset.y);
		statStyle2.contentOffset = new Vector2(-5, statStyle2.contentOffset.y);
		
		// The title row is 5% of the screen height.
		Rect textRect = new Rect(rect.x, rect.y, rect.width,  Screen.height * 0.05f);
		
		
		GUI.color = backgroundTint;
		GUI.DrawTexture(textRect, background);
		
		GUI.color = contentTint;
		statStyle1.fontSize = (int)(15 * GUIControl.screenRatio.y);
		GUI.Label(textRect, curVehicleData.displayName, statStyle1);
		
		
		// With vehicle stats disabled only the title is shown. Returning here is possible because
		// the scroll view has not been begun yet.
		if(!FeatureManager.vehicleStats)
			return;
		
		textRect.y += textRect.height;
		textRect.height = 15 * GUIControl.screenRatio.y;
		
		curLine = 0;
		
		int spaceBetween = (int)(10 * GUIControl.screenRatio.y);
		
		statStyle1.fontSize = statStyle2.fontSize = (int)(10 * GUIControl.screenRatio.y);
		
		// Seat info
		
		int availablePassengerSeats = 0;
		
		// lines counts rows so the scroll content can be sized before drawing. A ground vehicle
		// has 7 base rows: armor, forward, offroad, reverse, turn, acceleration and seats.
		// Cooldown adds one.
		int lines = FeatureManager.operableCooldown ? 8 : 7;

		// A flying vehicle drops the offroad row and adds fly height, strafe and rotor, a net gain
		// of 2.
		if(curVehicleData.maxHeight > 0) 
			lines += 2;
		
		if(curVehicleData.seatInfo != null && curVehicleData.seatInfo.Length > 0)
		{
			// The seat block adds 4 rows: a blank stripe, the SEATS header, the seat-type row and
			// turret speed. Each weapon of the current seat adds one more.
			lines += 4;
			// This count only sizes the seat dropdown further down.
			availablePassengerSeats = curVehicleData.seatInfo.Length - curVehicleData.passengerCount;
			
			// curVehicleSeat must be a valid index into seatInfo.
			lines += curVehicleData.seatInfo[curVehicleSeat].weapons.Length;
						
			// An expanded weapon adds 15 rows: 8 stats, the TARGETING header and 6 spread stats.
			// Example: a ground vehicle with cooldown and a two-weapon seat with one weapon
			// expanded gives 8 + 4 + 2 + 15 = 29 rows.
			if(curVehicleWeapon > -1)
				lines += 15;
			// weapon info
		}
		
		Rect textRectMaskBox = textRect;
		
		// The visible height is capped at 22 rows, and also at maxLines when that is set (above
		// -1). In the 29-row example, 22 rows show and the rest scroll.
		if(maxLines > -1)
			textRectMaskBox.height *= Mathf.Min(Mathf.Min(lines, 22), maxLines);
		else
			textRectMaskBox.height *= Mathf.Min(lines, 22);
		
		// The content rect spans every row. Its y and textRect.y are reset to 0 because
		// coordinates inside the scroll view are relative to the content.
		Rect scrollViewBox = textRect;
		scrollViewBox.height *= lines;
		scrollViewBox.y = textRect.y = 0;
		
		// When the content overflows, rows are narrowed by 10 px to leave room for the vertical
		// scrollbar.
		if(scrollViewBox.height > textRectMaskBox.height) textRect.width -= 10;
		
		// statTextRect follows textRect's y but gets its own left indent in the seat and weapon
		// sections. Backgrounds use textRect and labels use statTextRect.
		Rect statTextRect = textRect;
		
		infoScroll = GUI.BeginScrollView(textRectMaskBox, infoScroll, scrollViewBox, GUIStyle.none, GUI.skin.verticalScrollbar);
		
		GUI.color = lineColors[curLine];
		curLine = (curLine + 1) % 2;
		GUI.DrawTexture(textRect, background);

		GUI.color = contentTint;
	
		GUI.Label(statTextRect, "ARMOR", statStyle1);
		GUI.Label(statTextRect, curVehicleData.health.ToString(), statStyle2);
	
		textRect.y += textRect.height;
		statTextRect.y += textRect.height;
		GUI.color = lineColors[curLine];
		curLine = (curLine + 1) % 2;
		GUI.DrawTexture(textRect, background);
		GUI.color = contentTint;
		GUI.Label(statTextRect, "FORWARD SPEED", statStyle1);
		
		if(curVehicleData.maxHeight > 0)
		{
			// Flying vehicles show the raw value in kt. Ground vehicles multiply by 1.60934 and
			// show km/h, e.g. 50 becomes 80.467, rounded to 80.
			timeValue = Mathf.RoundToInt(curVehicleData.forwardSpeed);
			GUI.Label(statTextRect, timeValue.ToString() + "kt", statStyle2);
		}
		else
		{
			timeValue = Mathf.RoundToInt(curVehicleData.forwardSpeed * 1.60934f);
			GUI.Label(statTextRect, timeValue.ToString() + "km/h", statStyle2);
		}
		
		// The offroad row appears only when maxHeight is exactly 0.
		if(curVehicleData.maxHeight == 0)
		{	
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			GUI.color = lineColors[curLine];
			curLine = (curLine + 1) % 2;
			GUI.DrawTexture(textRect, background);
			GUI.color = contentTint;
			GUI.Label(statTextRect, "OFFROAD SPEED", statStyle1);
			// Offroad speed is forward speed times offroadMultiplier times the same factor.
			// Example: 50 × 0.5 × 1.60934 = 40.2, shown as 40.
			timeValue = Mathf.RoundToInt(curVehicleData.forwardSpeed * curVehicleData.offroadMultiplier*1.60934f);
			GUI.Label(statTextRect, timeValue.ToString() + "km/h", statStyle2);
		}
		
		textRect.y += textRect.height;
		statTextRect.y += textRect.height;
		GUI.color = lineColors[curLine];
		curLine = (curLine + 1) % 2;
		GUI.DrawTexture(textRect, background);
		GUI.color = contentTint;
		GUI.Label(statTextRect, "REVERSE SPEED", statStyle1);
		
		if(curVehicleData.maxHeight > 0)
		{
			timeValue = Mathf.RoundToInt(curVehicleData.reverseSpeed);
			GUI.Label(statTextRect, timeValue.ToString() + "kt", statStyle2);
		}
		else
		{
			timeValue = Mathf.RoundToInt(curVehicleData.reverseSpeed * 1.60934f);
			GUI.Label(statTextRect, timeValue.ToString() + "km/h", statStyle2);
		}
		
		
		textRect.y += textRect.height;
		statTextRect.y += textRect.height;
		GUI.color = lineColors[curLine];
		curLine = (curLine + 1) % 2;
		GUI.DrawTexture(textRect, background);
		GUI.color = contentTint;
		GUI.Label(statTextRect, "TURN SPEED", statStyle1);
		GUI.Label(statTextRect, curVehicleData.turnSpeed.ToString(), statStyle2);
		
		textRect.y += textRect.height;
		statTextRect.y += textRect.height;
		GUI.color = lineColors[curLine];
		curLine = (curLine + 1) % 2;
		GUI.DrawTexture(textRect, background);
		GUI.color = contentTint;
		GUI.Label(statTextRect, "ACCELERATION", statStyle1);
		GUI.Label(statTextRect, curVehicleData.acceleration.ToString(), statStyle2);
		
		if(curVehicleData.maxHeight > 0)
		{
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			GUI.color = lineColors[curLine];
			curLine = (curLine + 1) % 2;
			GUI.DrawTexture(textRect, background);
			GUI.color = contentTint;
			GUI.Label(statTextRect, "FLY HEIGHT", statStyle1);
			GUI.Label(statTextRect, curVehicleData.maxHeight.ToString() + "m", statStyle2);
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			GUI.color = lineColors[curLine];
			curLine = (curLine + 1) % 2;
			GUI.DrawTexture(textRect, background);
			GUI.color = contentTint;
			GUI.Label(statTextRect, "STRAFE SPEED", statStyle1);
			timeValue = Mathf.RoundToInt(curVehicleData.strafeSpeed);
			GUI.Label(statTextRect, timeValue.ToString(), statStyle2);
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			GUI.color = lineColors[curLine];
			curLine = (curLine + 1) % 2;
			GUI.DrawTexture(textRect, background);
			GUI.color = contentTint;
			GUI.Label(statTextRect, "ROTOR POWER", statStyle1);
			GUI.Label(statTextRect, curVehicleData.rotorPower.ToString(), statStyle2);
		}
		
		textRect.y += textRect.height;
		statTextRect.y += textRect.height;
		GUI.color = lineColors[curLine];
		curLine = (curLine + 1) % 2;
		GUI.DrawTexture(textRect, background);
		GUI.color = contentTint;
		GUI.Label(statTextRect, "SEATS", statStyle1);
		
		// A vehicle without seatInfo shows 0 seats.
		if(curVehicleData.seatInfo != null)
			GUI.Label(statTextRect, curVehicleData.seatInfo.Length.ToString(), statStyle2);
		else
			GUI.Label(statTextRect, "0", statStyle2);
		
		if(FeatureManager.operableCooldown)
		{
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			GUI.color = lineColors[curLine];
		
			curLine = (curLine + 1) % 2;
			GUI.DrawTexture(textRect, background);
			GUI.color = contentTint;
			GUI.Label(statTextRect, "COOLDOWN", statStyle1);
			int cd = curVehicleData.cooldown;
			// Cooldown formatting examples: 3600 or more shows "1x/match", 150 shows "2m 30s", 120
			// shows "2m", and 45 shows "45s".
			if(cd >= 3600) parseString = "1x/match";
			else if(cd >= 60) parseString = (cd / 60).ToString() + "m" + ((cd % 60) == 0 ? string.Empty : " " + (cd % 60) + "s");
			else parseString = curVehicleData.cooldown + "s";
			GUI.Label(statTextRect, parseString, statStyle2);
		}
		
		// lineTag holds the content y of the seat-type row. Rows start at 0 and several come
		// before it, so a vehicle with seats always gives a positive value. 0 therefore means
		// there is no seat block, and the dropdown button is skipped.
		int lineTag = 0;
		
		if(curVehicleData.seatInfo != null && curVehicleData.seatInfo.Length > 0)
		{
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			GUI.color = lineColors[curLine];
			curLine = (curLine + 1) % 2;
		
			// This draws a blank striped separator. The next row is a darker SEATS header whose
			// alpha of 0.7 is fixed, not taken from the panel.
			GUI.DrawTexture(textRect, background);
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			
			GUI.color = new Color(0, 0, 0, 0.7f);
			GUI.DrawTexture(textRect, background);
			
			GUI.color = contentTint;
			statStyle1.fontStyle = FontStyle.Italic;
			statStyle1.alignment = TextAnchor.MiddleCenter;
			GUI.Label(statTextRect, "SEATS", statStyle1);
			statStyle1.fontStyle = FontStyle.Normal;
			statStyle1.alignment = TextAnchor.MiddleLeft;
			
			textRect.y += textRect.height;
			statTextRect.y += textRect.height;
			
			// Only the stripe is drawn here. The seat-type button goes on this row after the whole
			// list, by returning to lineTag.
			lineTag = (int)textRect.y;
			
			GUI.color = lineColors[curLine];
			curLine = (curLine + 1) % 2;
			GUI.DrawTexture(textRect, background);
			
			// Seat and weapon rows are indented by spaceBetween.
			statTextRect.xMin += spaceBetween;

			textRect.y += textRect.height;
			statTextRect.y = textRect.y;

			
			GUI.color = lineColors[curLine];
			curLine = (curLine + 1) % 2;
			GUI.DrawTexture(textRect, background);
			GUI.color = contentTint;
			GUI.Label(statTextRect, "TURRET SPEED", statStyle1);
			GUI.Label(statTextRect, curVehicleData.seatInfo[curVehicleSeat].turnSpeed.ToString(), statStyle2);
			
			// pmBox is the square +/- toggle at the left of each weapon row, inset by 2 px. Its y
			// is moved along with each row.
			Rect pmBox = new Rect(textRect.x + 2, textRect.y + 2, textRect.height - 2, textRect.height - 2);
			
			OperableGunData gData = null;
			
			for(int i = 0; i < curVehicleData.seatInfo[curVehicleSeat].weapons.Length; ++i)
			{
		
				gData = curVehicleData.seatInfo[curVehicleSeat].weapons[i];
				
				textRect.y += textRect.height;
				pmBox.y = statTextRect.y = textRect.y;
				
				GUI.color = lineColors[curLine];
				curLine = (curLine + 1) % 2;
				GUI.DrawTexture(textRect, background);
				
				GUI.color = contentTint;
				statStyle1.fontStyle = FontStyle.Bold;
				// Name choice: the weapon's own name if it is set; otherwise OperableGunNames
				// indexed by type. When the type is past the end of that table, the enum name is
				// used instead, so the index can never go out of range.
				if(gData.name != string.Empty)
					GUI.Label(statTextRect, gData.name.ToUpper(), statStyle1);
				else if((int)gData.type >= OperableData.OperableGunNames.Length)
					GUI.Label(statTextRect, gData.type.ToString().ToUpper(), statStyle1);
				else
					GUI.Label(statTextRect, OperableData.OperableGunNames[(int)gData.type].ToUpper(), statStyle1);
				statStyle1.fontStyle = FontStyle.Normal;
				
				// Only the weapon whose index is in curVehicleWeapon expands, so at most one is
				// open at a time. Clicking "-" or the row collapses it and ends drawing for this
				// call.
				if(curVehicleWeapon == i)
				{
					if(GUI.Button(pmBox, "-", GUIControl.TheSkin.customStyles[20]))
					{
						curVehicleWeapon = -1;
						return;
					}
					else if(!vehicleDropdownOpen && GUI.Button(textRect, string.Empty, GUIStyle.none))
					{
						curVehicleWeapon = -1;
						return;
					}
					
					// Stats get a further indent, which is removed after MIN SPREAD so the next
					// weapon's header lines up with the others.
					statTextRect.xMin += spaceBetween;
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "DAMAGE", statStyle1);
					GUI.Label(statTextRect, gData.damage.ToString(), statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "MIN DAMAGE", statStyle1);
					GUI.Label(statTextRect, gData.distantDamage.ToString(), statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "EFF RANGE", statStyle1);
					GUI.Label(statTextRect, gData.effectiveRange.ToString() + "m", statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "MAX RANGE", statStyle1);
					GUI.Label(statTextRect, gData.maxRange.ToString() + "m", statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "FIRE RATE", statStyle1);
					GUI.Label(statTextRect, gData.rate.ToString() + "/s", statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "RELOAD", statStyle1);
					GUI.Label(statTextRect, gData.reload.ToString() + "s", statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "CAPACITY", statStyle1);
					GUI.Label(statTextRect, gData.capacity.ToString(), statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "MAG COUNT", statStyle1);
					GUI.Label(statTextRect, gData.magCount.ToString(), statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					// The TARGETING header uses a fixed dark colour but still advances curLine.
					// The stripes after it keep alternating as if it were an ordinary row.
					GUI.color = new Color(0, 0, 0, 0.7f);
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
				
					GUI.color = contentTint;
					statStyle1.fontStyle = FontStyle.Italic;
					statStyle1.alignment = TextAnchor.MiddleCenter;
					// The header label uses the full-width textRect, not the indented one, so it
					// is centred across the whole row.
					GUI.Label(textRect, "TARGETING", statStyle1);
					statStyle1.fontStyle = FontStyle.Normal;
					statStyle1.alignment = TextAnchor.MiddleLeft;
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "MOVE SPREAD", statStyle1);
					GUI.Label(statTextRect, gData.moveSpread.ToString(), statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "FIRE SPREAD", statStyle1);
					GUI.Label(statTextRect, gData.fireSpread.ToString(), statStyle2);
					
					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "MOVE FIRE SPREAD", statStyle1);
					GUI.Label(statTextRect, gData.moveFireSpread.ToString(), statStyle2);

					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "RECOVERY RATE", statStyle1);
					GUI.Label(statTextRect, gData.recoveryRate.ToString(), statStyle2);

					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "SPREAD SENSITIVITY", statStyle1);
					GUI.Label(statTextRect, gData.spreadSensitivity.ToString(), statStyle2);

					textRect.y += textRect.height;
					pmBox.y = statTextRect.y = textRect.y;
					
					GUI.color = lineColors[curLine];
					curLine = (curLine + 1) % 2;
					GUI.DrawTexture(textRect, background);
					
					GUI.color = contentTint;
					GUI.Label(statTextRect, "MIN SPREAD", statStyle1);
					GUI.Label(statTextRect, gData.minSpread.ToString(), statStyle2);
					
					statTextRect.xMin -= spaceBetween;
					
					GUI.color = contentTint;
				}
				else
				{
					// On a collapsed weapon, "+" or a row click makes it the expanded weapon,
					// which also closes any other.
					if(GUI.Button(pmBox, "+", GUIControl.TheSkin.customStyles[20]))
					{
						curVehicleWeapon = i;
						return;
					}
					else if(!vehicleDropdownOpen && GUI.Button(textRect, string.Empty, GUIStyle.none))
					{
						curVehicleWeapon = i;
						return;
					}
				}
			}
		}
		
		// The list is finished, so the seat-type button is drawn back on the row saved in lineTag.
		textRect.y = lineTag;
		
		// The button takes the middle 60% of the panel width. For example, a width of 200 gives a
		// 120 px button starting 40 px in.
		textRect.width = rect.width * .6f;
		textRect.x += rect.width * 0.2f;
		
		if(!vehicleDropdownOpen && lineTag > 0)
		{ 
			// customStyles[20] is a shared style. Its alignment is set to left for this button and
			// put back to centre afterwards.
			GUIControl.TheSkin.customStyles[20].fontSize = (int)(10* GUIControl.screenRatio.y);
			GUIControl.TheSkin.customStyles[20].alignment = TextAnchor.MiddleLeft;
			
			if(GUI.Button(textRect, curVehicleData.seatInfo[curVehicleSeat].type.ToString().ToUpper(), GUIControl.TheSkin.customStyles[20]))
			{
				vehicleDropdownOpenPercent = 0;
				
				// The dropdown height is one row plus a 2 px gap per available seat. Example: 15
				// px rows and 3 seats gives 45 + 6 = 51.
				int h = (int)( textRect.height * availablePassengerSeats + availablePassengerSeats * 2);
				
				// The dropdown is drawn after the scroll view ends, so content y is turned into
				// outer coordinates. That is the mask box's y, plus lineTag, minus the current
				// scroll offset.
				vehicleDropdownScreenPos = new Rect(textRect.x + statStyle1.contentOffset.x, textRectMaskBox.y + lineTag - infoScroll.y, textRect.width, h);
				vehicleDropdownOpen = true;
			}
			
			GUIControl.TheSkin.customStyles[20].alignment = TextAnchor.MiddleCenter;
			
			GUI.DrawTexture(new Rect(textRect.xMax - textRect.height, textRect.y, textRect.height, textRect.height), GUIControl.DropdownBG, ScaleMode.ScaleToFit);
		}

		
		if(vehicleDropdownOpen)
		{
			// The scroll view ends before the dropdown so the dropdown escapes its clipping and
			// draws over the list. Passing false keeps the scroll wheel from scrolling the list
			// while the dropdown is open.
			GUI.EndScrollView(false);
			
			Rect dropRect = vehicleDropdownScreenPos;
			Rect internalRect = vehicleDropdownScreenPos;
		
			// The group height grows by 5 per second of frame time, so the dropdown is fully open
			// after 0.2 s. It uses the percent from before this call's increase, so the first call
			// after opening shows zero height.
			dropRect.height *= vehicleDropdownOpenPercent;
			
			// Group contents are positioned relative to the group. The background is drawn at full
			// height and clipped by the growing group, which gives the reveal animation.
			internalRect.x = internalRect.y = 0;
			
			vehicleDropdownOpenPercent += Time.deltaTime * 5;
			
			if(vehicleDropdownOpenPercent > 1) vehicleDropdownOpenPercent = 1;
		
			GUI.BeginGroup(dropRect);
			
			GUI.DrawTexture(internalRect, GUIControl.TheSkin.customStyles[20].normal.background);

			// Seat buttons are one row minus 2 px tall and stacked with 2 px gaps, matching the
			// height computed when the dropdown opened.
			Rect crumbButton = new Rect(2, 2, dropRect.width - 4, textRect.height);
			crumbButton.height -= 2;
			
			int lineIndex = 0;
			
			
			// The shared skin's button font and alignment are changed for the dropdown and set
			// back after the loop. A click sets them back and ends the group before returning.
			int oldSize = GUIControl.TheSkin.button.fontSize;
			GUIControl.TheSkin.button.fontSize = (int)(10* GUIControl.screenRatio.y);
			
			GUIControl.TheSkin.button.alignment = TextAnchor.MiddleLeft;
			
			// All seats are walked and passenger seats are skipped. lineIndex follows the seat
			// index, so the stripe colour is based on position in seatInfo, not on rows shown.
			for(int i = 0; i < curVehicleData.seatInfo.Length; ++i)
			{	
				if(curVehicleData.seatInfo[i].type == SeatType.Passenger)
					continue;
				
				lineIndex = i;
			
				GUI.backgroundColor = lineIndex % 2 != 0 ? new Color(0.08F,0.08F,0.08F,1) : new Color(0.1F,0.1F,0.1f,1);
				GUI.Box(crumbButton, string.Empty, GUIControl.TheSkin.box);
				GUI.backgroundColor = Color.white;
				if(GUI.Button(crumbButton, curVehicleData.seatInfo[i].type.ToString().ToUpper(), GUIControl.TheSkin.button))
				{
					// Choosing a seat expands its first weapon if it has any; otherwise no weapon
					// is expanded.
					curVehicleSeat = lineIndex;
					
					if(curVehicleData.seatInfo[i].weapons.Length > 0)
						curVehicleWeapon = 0;
					else
						curVehicleWeapon = -1;
					
					// The shared button style and the group are restored before the early return,
					// as on the normal exit.
					vehicleDropdownOpen = false;
					GUIControl.TheSkin.button.fontSize = oldSize;
					GUIControl.TheSkin.button.alignment = TextAnchor.MiddleCenter;
					GUI.EndGroup();
					return;
				}
				crumbButton.y += crumbButton.height + 2;
			}
		
			GUIControl.TheSkin.button.fontSize = oldSize;
			GUIControl.TheSkin.button.alignment = TextAnchor.MiddleCenter;
			GUI.EndGroup();
		}
		else
		{
			GUI.EndScrollView(true);
		}
		
		// GUI.color is reset so later GUI code does not inherit the last tint.
		GUI.color = Color.white;
	}
	
	public override void OnNewItemsReceived(InventoryItem[] items)
	{
		// A null or empty batch is ignored and the highlights are not refreshed.
		if(items == null || items.Length == 0)
			return;

		// Items are stored by id, so a later entry with the same id, even within one batch,
		// replaces the earlier one.
		for(int i = 0; i < items.Length; ++i)
			if(newItems.ContainsKey(items[i].id))
				newItems[items[i].id] = items[i];
			else
				newItems.Add(items[i].id, items[i]);
		// Highlights are refreshed once, after the whole batch has been merged.
		UpdateItemHighlights();	
	}
}
