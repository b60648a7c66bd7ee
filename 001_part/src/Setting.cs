/*
 * Draws a selector that cycles through the values strings, with a left arrow, a right arrow and
 * the current value as a clickable label between them. Init reserves three ids (root, left, right)
 * and builds the label style and the two arrow styles from the skin. Every change wraps selected
 * around the values array and then calls action with this control. Clicks in Draw also record
 * prevSelected, while MoveLeft and MoveRight call SetGUIClicked instead. values must not be empty,
 * because each change takes a remainder by its length.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class Setting : GUIControl {
	
	
	public string[] values;
	
	[NonSerialized]
	public int selected;
	
	[NonSerialized]
	public int prevSelected;
	
	
	
	private GUIStyle style;
	
	
	private GUIStyle lArrowStyle;
	
	private GUIStyle rArrowStyle;
	
	
	public override void Init() {
		base.Init();
		globalControlList.Add(this);
		
		// The arrows use myID + 1 and myID + 2, and the label keeps myID.
		NextID += 3;
		
		style = new GUIStyle(TheSkin.label);
		if(font != null) style.font = font;
		
		style.fontSize = fontSize;
		style.alignment = alignment;
		style.wordWrap = wordWrap;
		
		style.richText = richText;
		style.fontStyle = fontStyle;
		
		
		lArrowStyle = new GUIStyle(TheSkin.customStyles[12]);
		rArrowStyle = new GUIStyle(TheSkin.customStyles[11]);
	}
	
	public override void Draw () {
		if(TheSkin == null) return;
		if(!activeSelf) return;
		
		UpdateAlignedPos();
		
		if(alignedPos.width == 0 || alignedPos.height == 0) return;
		
		drawnLastFrame = true;
				
		
		
		if(useBGTex && bgTex != null) {
			GUI.color = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}
		
		// If values shrank, selected is pulled back to the last valid entry.
		if(selected >= values.Length) selected = values.Length - 1;//failsafe for hot loading
		
		style.fontSize = fontSize;
		
		var lPos = alignedPos;
		var rPos = alignedPos;
		var centerPos = alignedPos;
		// Each arrow is 72% of the height wide; a 50 px control gives 36 px arrows, and the label
		// gets the width left between them.
		int arrowWidth = (int)(alignedPos.height * 0.72f);
		lPos.width = arrowWidth;
		rPos.xMin = rPos.xMax - arrowWidth;
		centerPos.xMin += arrowWidth;
		centerPos.xMax -= arrowWidth;
		
		myID = id;//the root is set...
		
		
		bool hot;
	
		//draw the buttons in the proper order
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, this.alpha);
		
		// Each button gets its own id before GoodButton is called, so the three buttons are told
		// apart.
		id = myID + 1;
		
		hot = lPos.Contains(Event.current.mousePosition);
			// A hovered arrow is tinted white, otherwise 75% gray, and the control's alpha is
			// applied afterwards.
			if(hot) GUI.color = Color.white;
			else GUI.color = new Color(0.75f, 0.75f, 0.75f, 1);
			
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		
			if(GoodButton(lPos, emptyString, lArrowStyle)) {
				prevSelected = selected;
				
				// Adding Length - 1 instead of subtracting 1 keeps the operand non-negative: with
				// 3 values, 0 wraps to 2.
				selected = (selected + values.Length - 1) % values.Length;
				
				
				if(action != null) action.Call(new object[] { this });
			}
		
		
		
		id = myID + 2;
		hot = rPos.Contains(Event.current.mousePosition);
			if(hot) GUI.color = Color.white;
			else GUI.color = new Color(0.75f, 0.75f, 0.75f, 1);
		
			
		
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		
			if(GoodButton(rPos, emptyString, rArrowStyle)) {
				prevSelected = selected;
				
				// With 3 values, 2 wraps to 0.
				selected = (selected + 1) % values.Length;
				
				
				if(action != null) action.Call(new object[] { this });
			}
		
		
		
		id = myID;//now set the root
		
		hot = centerPos.Contains(Event.current.mousePosition);
			if(hot) GUI.color = Color.white;
			else GUI.color = new Color(0.75f, 0.75f, 0.75f, 1);
		
			
		
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		
		
			// Clicking the value label advances the selection, the same as the right arrow.
			if(GoodButton(centerPos, values[selected], style)) {
				prevSelected = selected;
				
				selected = (selected + 1) % values.Length;
				
				
				if(action != null) action.Call(new object[] { this });
			}
		
		// Colors are reset so controls drawn after this one are not tinted.
		GUI.color  = Color.white;
		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;
		
		
		DrawChildren();
	}
	
	public virtual void MoveLeft() {
		
		selected = selected = (selected + values.Length - 1) % values.Length;
		
		
		if(action != null) action.Call(new object[] { this });
		SetGUIClicked();
	}
	
	public virtual void MoveRight() {
		selected = (selected + 1) % values.Length;
		
		
		if(action != null) action.Call(new object[] { this });
		SetGUIClicked();
	}
}
