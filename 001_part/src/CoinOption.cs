/*
 * Draws one clickable purchase row: a coin icon and amount, an optional box image, a cost label
 * and a tinted save label, and calls action when the row is clicked. Init registers the control
 * and builds style2 from the skin label, and Draw depends on content and style2 existing. Each
 * Draw works out the sub-rects from alignedPos. Painting happens only on Repaint events, while the
 * click is handled on every event after painting.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class CoinOption : GUIControl {
	public string amount;
	
	public Texture2D box;
	public string cost;
	
	public string save;
	
	public Color saveColor;
	
	public int xOffset;
	
	public string boxTooltip;
	
	protected GUIContent content;
	
	protected Rect miniPos;
	
	protected GUIStyle style;
	
	protected GUIStyle style2;
	
	public override void  Init (){
		base.Init();
		globalControlList.Add(this);
		
		// active starts false; in Draw it selects the stronger 0.7 background and black text.
		active = false;
		
		content = new GUIContent();
		
		style2 = new GUIStyle(TheSkin.label);
		// Draw sets this again each call, so a changed xOffset takes effect without another Init.
		style2.contentOffset = new Vector2(xOffset, 0);
		style2.alignment = TextAnchor.MiddleLeft;
		
		style2.fontSize = fontSize;
		style2.wordWrap = wordWrap;
		style2.richText = richText;
		style2.fontStyle = fontStyle;
		
		style2.padding = new RectOffset(0,0,0,0);
		
	}
	
	public override void  Draw (){
		if(TheSkin == null) return;
		if(!activeSelf) return;
		
		UpdateAlignedPos();
		if(alignedPos.width == 0 || alignedPos.height == 0) return;
		
		drawnLastFrame = true;
		
		containsMouse = ContainsMouse();
		
		content.text = amount;
		content.image = CoinTex;
		
		GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * this.alpha);
		GUI.contentColor = new Color(contentColor.r, contentColor.g, contentColor.b, contentColor.a * this.alpha);
		
		
		if(useBGTex) {
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, false);
			GUI.color = Color.white;
		}
		style2.contentOffset = new Vector2(xOffset, 0);
		
		// An invisible button covers the whole row; its result is acted on only after painting.
		bool clicked = GoodButton(alignedPos, emptyString, defEmptyStyle);
		
		Color clr;
		
		
		bool hot = IsHot();
		
		bool topmost = IsTopmost();
		
		
		// The inset scales with screen height; a ratio of 2 gives 6 px.
		int offset = (int)(3 * screenRatio.y);
		
		// The icon is a square at the left edge, inset on all sides; a 40 px row with offset 3
		// gives a 34x34 icon at (x+3, y+3).
		Rect iconPos = new Rect(alignedPos.x + offset, alignedPos.y + offset, alignedPos.height - offset * 2, alignedPos.height - offset * 2);
		Rect countPos = alignedPos;
		// The count area begins after a square as wide as the row is tall, where the icon sits.
		countPos.xMin += alignedPos.height;
		
		// The box image rect is a square the height of the count area, starting a quarter of the
		// way into it; the tooltip hit-test uses the same rect.
		miniPos = countPos;
		miniPos.xMin = miniPos.x + miniPos.width * 0.25f;
		miniPos.width = miniPos.height;
		
		//get the icon for tooltip purposes
		if(topmost && box != null && miniPos.Contains(Event.current.mousePosition)) activeTooltip = boxTooltip;
		
		
		if(Event.current.type == EventType.Repaint) {//we use the repaint because thats what the style will do
			
			style2.fontSize = fontSize;
			
			if(active) {
				GUI.color = new Color(1,1,1,0.7f * alpha);
				GUI.DrawTexture(alignedPos, TheSkin.box.normal.background);
				clr = Color.black;
			
			}
			else {
				// When not active, text is black if hovered or topmost, otherwise the style's
				// normal text color.
				clr = (hot ? Color.black : (topmost ? Color.black : style2.normal.textColor));
				
				if(topmost) {
					GUI.color = new Color(1, 1, 1, 0.4f * alpha);
					GUI.DrawTexture(alignedPos, TheSkin.box.normal.background);
				}
			}
			
			
			clr.a = clr.a * this.alpha;
			GUI.color = new Color(1,1,1, this.alpha);
			GUI.DrawTexture(iconPos, CoinTex, ScaleMode.ScaleToFit);
			GUI.color = clr;
			style2.Draw (countPos, amount, topmost, hot, active, false);
			
			GUI.color = new Color(1,1,1, this.alpha);
			if(box != null) GUI.DrawTexture(miniPos, box, ScaleMode.ScaleToFit);
			
			GUI.color = clr;
			
			// miniPos is reused for the cost label, which starts 40% into the count area, and the
			// save label later starts at 60%; a count area at x 40 and 200 wide puts them at 120
			// and 160.
			miniPos = countPos;
			miniPos.xMin = miniPos.x + miniPos.width * 0.4f;
			
			
			GUI.Label(miniPos, cost, style2);
			
			// The save text is tinted through contentColor, so GUI.color still holds clr from
			// above.
			GUI.contentColor = saveColor;
			float a = GUI.contentColor.a * this.alpha;
			GUI.contentColor = new Color(GUI.contentColor.r, GUI.contentColor.g, GUI.contentColor.b, a);
			
			miniPos.xMin = countPos.x + countPos.width * 0.6f;
			
			
			GUI.Label(miniPos, save, style2);
			
			
		}
		
		
		// The action receives this control as its only argument.
		if(clicked) {
			if(action != null) action.Call(new object[] { this });
			SetGUIClicked();
		}
		
		DrawChildren();
	}
}
