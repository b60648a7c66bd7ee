/*
 * Draws a scrollable grid of item thumbnails, each backed by a rarity color, with count text under
 * it, a hover highlight, click-to-select and a tooltip taken from names. CalcRows must run before
 * Draw: it sets count and rows, and while count is 0 no cells are drawn. Init reserves a run of
 * ids so each cell can use myID + i as its id while Draw runs. textures, rarities and counts need
 * at least count entries; names may be shorter. In vertical mode cells fill columns top to bottom
 * and the content grows sideways; otherwise cells fill rows left to right and the content grows
 * downward.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class ItemListing : GUIControl {
	
	public Texture2D[] textures;
	public int[] rarities;
	public string[] counts;
	public string[] names;
	
	public int spacing;
	public int xCount;
	public int yCount;
	public bool vertical;
	public bool rightToLeft;
	
	public float darken = 0.75f;
	
	[System.NonSerialized]
	public int clicked;
	[System.NonSerialized]
	public int selected;
	
	public int maxItems = 30;
	
	//set in code only
	[System.NonSerialized]
	public int rows;
	
	public ScaleMode thumbScaleMode = ScaleMode.ScaleToFit;
	
	private int i;
	
	
	
	private GUIContent content;
	
	private Rect itemRect;
	private Rect scrollRect;
	private GUIStyle style;
	
	private GUIStyle countStyle;
	private Vector2 scrollPos;
	private int count;
	
	public override void Init(){
		base.Init();
		
		globalControlList.Add(this);
		
		// Draw gives each cell the id myID + i, so maxItems sets how many cell ids are reserved
		// here.
		NextID += maxItems - 1;
		
		
		content = new GUIContent();
		
		// Both counts are divisors in the size and row math, so they are kept at 1 or more.
		if(xCount < 1) xCount = 1;
		if(yCount < 1) yCount = 1;
		
		// The name defaults to "Button", but the cell style itself is built from defEmptyStyle.
		if(styleName == null || styleName == emptyString) styleName = "Button";
		
		style = new GUIStyle(defEmptyStyle);
		style.alignment = alignment;
		style.padding = new RectOffset(3,3,3,3);
		style.contentOffset = new Vector2(0, 0);
		style.wordWrap = wordWrap;
		
		style.richText = richText;
		style.fontStyle = fontStyle;
		
		// countStyle draws each item's count text centered under its thumbnail.
		countStyle = new GUIStyle(TheSkin.label);
		countStyle.alignment = TextAnchor.UpperCenter;
		
		if(font) countStyle.font = font;
		
		countStyle.fontSize = fontSize;
	}
	public override void Draw(){
		if(TheSkin == null) return;
		if(!activeSelf) return;
		
		UpdateAlignedPos();
		
		if(alignedPos.width == 0 || alignedPos.height == 0) return;
		
		drawnLastFrame = true;
				
		containsMouse = ContainsMouse();
	
	
		style.fontSize = fontSize;
		countStyle.fontSize = fontSize;
		
		//get the rects needed
		float itemSize;
		float offset = 0;
		// When more items exist than fit in the visible grid, 10 px are kept for the scrollbar.
		if(count > xCount * yCount) offset = 10;
		Rect r = alignedPos;
		if(vertical) {
			// Cells are square and sized to fill the height; a height of 200, offset 10, spacing 5
			// and yCount 3 give (200 - 10 - 10) / 3 = 60.
			itemSize = (alignedPos.height - offset - (spacing * (yCount - 1))) / yCount;
			itemRect = new Rect(0,0, itemSize, itemSize);
			scrollRect = new Rect(0, 0, alignedPos.width, alignedPos.height - offset);
			
			// The content width covers every column: 10 items with yCount 3 need ceil(10/3) = 4
			// columns, so 4 * 65 - 5 = 255 with 60 px cells and spacing 5.
			if(count > xCount * yCount) scrollRect.width = Mathf.Ceil(1.0f * count / yCount) * (itemSize + spacing) - spacing;
			
			// In vertical mode rows holds the number of columns, so the background only spans the
			// occupied columns.
			r.width = Mathf.Min(alignedPos.width, (rows * itemSize) + (rows -1) * spacing);//needed for proper tooltip display
		}
		else{
			itemSize = (alignedPos.width - offset - (spacing * (xCount - 1))) / xCount;
			itemRect = new Rect(0,0, itemSize, itemSize);
			scrollRect = new Rect(0, 0, alignedPos.width - offset, alignedPos.height);
			
			// 10 items with xCount 4 need ceil(2.5) = 3 rows, so the content height is 3 * (size +
			// spacing) - spacing.
			if(count > xCount * yCount) scrollRect.height = Mathf.Ceil(1.0f * count / xCount) * (itemSize + spacing) - spacing;
			
			
			r.height = Mathf.Min(alignedPos.height, (rows * itemSize) + (rows -1) * spacing);//needed for proper tooltip display
		}
		
		if(useBGTex && bgTex != null) {
			GUI.color = bgColor;
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a * alpha);
			GUI.DrawTexture(r, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}
		
		Rect test = itemRect;
		Rect imageRect;
		
		// Thumbnails are inset 2 px on each side, scaled by screen height.
		float offset2 = 2 * screenRatio.y;
		int i;
		int col;
		int row;
		Color highlight;
		int index = -1;
		// myID keeps the root id; id changes for each cell and is set back to myID after the loop.
		myID = id;
		
		// hot is taken before the scroll view begins, so it tests alignedPos in the control's own
		// coordinates.
		bool hot = alignedPos.Contains(Event.current.mousePosition);
		
		scrollPos = GUI.BeginScrollView(alignedPos, scrollPos, scrollRect, GUIStyle.none, TheSkin.verticalScrollbar);
		SetClipping(new Rect(0,0,alignedPos.width, alignedPos.height), scrollPos);
			
			
		GUI.color = GUI.contentColor = GUI.backgroundColor = Color.white;
		
		
		
		if(vertical) {
		
			for(i = 0; i < count; i++) {
				
				id = myID + i;
							
				// Cells run down a column first: i = 7 with yCount 3 lands in slot 1 of column 2.
				test.y = (i % yCount) * (itemRect.height + spacing);
				col = i / yCount;
				// For non-negative col this expression equals col, so x is col * (size + spacing).
				test.x = ((col / xCount) * xCount + col % xCount) * (itemRect.width + spacing);
				// Right-to-left mirrors each cell across the content width.
				if(rightToLeft) test.x = scrollRect.width - test.x - test.width;
			
				imageRect = new Rect(test.x + offset2, test.y + offset2, test.width - offset2 * 2, test.height - offset2 * 2);
				
				// Each rarity value is used as an index into itemQualityColors, so it has to be a
				// valid index there.
				highlight = itemQualityColors[rarities[i]] ;
				
				// index ends up as the hovered cell; it drives the hover highlight and, after the
				// loop, the tooltip.
				if(hot && test.Contains(Event.current.mousePosition)) index = i;
				
				// The selected cell always shows its full rarity background. Its button uses the
				// empty style and its result is ignored, so clicking it again does not call
				// action.
				if(selected == i) {
					if(Event.current.type == EventType.Repaint) {
						GUI.color = new Color(highlight.r, highlight.g, highlight.b, highlight.a * alpha);
						GUI.DrawTexture(test, TheSkin.box.normal.background);
						GUI.color = new Color(1, 1, 1, alpha);
						GUI.DrawTexture(imageRect, textures[i], ScaleMode.ScaleToFit, true);
						// test.y is recomputed at the start of each iteration, so it is not moved
						// back here.
						test.y += test.height;
						countStyle.Draw(test, counts[i], false, false, false, false);
						
						
					}
					GoodButton(test, emptyString, defEmptyStyle);
				}else{
					if(Event.current.type == EventType.Repaint) {
					if(index == i) {
						GUI.color = highlight;
						// The hover highlight uses full alpha when IsHot reports true, and 40%
						// otherwise.
						if(IsHot()) GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a * alpha);
						else GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a * (alpha * 0.4f));
							GUI.DrawTexture(test, TheSkin.box.normal.background);
						}
						GUI.color = new Color(1, 1, 1, alpha);
						
						GUI.DrawTexture(imageRect, textures[i], ScaleMode.ScaleToFit, true);
						test.y += test.height;
						countStyle.Draw(test, counts[i], false, false, false, false);
						test.y -= test.height;
					}
					GUI.color = new Color(highlight.r, highlight.g, highlight.b, highlight.a * alpha);
					// Clicking an unselected cell selects it and passes this control to action.
					if(GoodButton(test, " ", style)) {
						selected = i;
						if(action != null) action.Call(new object[] { this });
					}
				}
			}
			id = myID;
		}
		else {
			
			for(i = 0; i < count; i++) {
				
				id = myID + i;
				//set the position on the screen
				test.x = (i % xCount) * (itemRect.width + spacing);
				
				if(rightToLeft) test.x = scrollRect.width - test.x - test.width;
			
				row = i / xCount;
				test.y = ((row / yCount) * yCount + row % yCount) * (itemRect.height + spacing);
			
				imageRect = new Rect(test.x + offset2, test.y + offset2, test.width - offset2 * 2, test.height - offset2 * 2);
				//check if its hot
				if(hot && test.Contains(Event.current.mousePosition)) index = i;
				
				highlight = itemQualityColors[rarities[i]];
				
				if(selected == i) {
					if(Event.current.type == EventType.Repaint) {
						GUI.color = new Color(highlight.r, highlight.g, highlight.b, highlight.a * alpha);
						GUI.DrawTexture(test, TheSkin.box.normal.background);
						GUI.color = new Color(1, 1, 1, alpha);
						// The selected cell uses thumbScaleMode, while unselected cells below use
						// ScaleAndCrop and skip null textures.
						GUI.DrawTexture(imageRect, textures[i], thumbScaleMode, true);
						test.y += test.height;
						countStyle.Draw(test, counts[i], false, false, false, false);
						
						
					}
					GoodButton(test, emptyString, defEmptyStyle);
				}else{
					if(Event.current.type == EventType.Repaint) {
					if(index == i) {
						GUI.color = highlight;
						if(IsHot()) GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a * alpha);
						else GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a * (alpha * 0.4f));
							GUI.DrawTexture(test, TheSkin.box.normal.background);
					}
						GUI.color = new Color(1, 1, 1, alpha);
						if(textures[i] != null) GUI.DrawTexture(imageRect, textures[i], ScaleMode.ScaleAndCrop, true);
						test.y += test.height;
						countStyle.Draw(test, counts[i], false, false, false, false);
						test.y -= test.height;
					}
					
					GUI.color = new Color(highlight.r, highlight.g, highlight.b, highlight.a * alpha);
					
					if(GoodButton(test, " ", style)) {
						selected = i;
						if(action != null) action.Call(new object[] { this });
					}
				}
			}
			id = myID;
		}
		
		
		GUI.EndScrollView(true);
		
		
		//make the actual tooltip for the object
		if(index != -1 && names != null && names.Length > index){
			tooltip = names[index];
		}
		else{
			tooltip = emptyString;
		}
		useClip = false;
		
		
		DrawChildren();
	}
	public virtual void CalcRows() {
		
		// count comes from textures, so textures must be set before this is called.
		count = textures.Length;
		
		// This is a ceiling division: 10 items with yCount 3 give 9 / 3 + 1 = 4. With 0 items, -1
		// / 3 truncates to 0, so rows is 1.
		if(vertical) rows = (count - 1) / yCount + 1;
		else rows = (count - 1) / xCount + 1;
		
		
	}
}
