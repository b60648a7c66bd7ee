/*
 * Draws four immediate-mode Unity GUI controls built on GUIControl: a vertical unlock list joined
 * by arrows, a store grid showing item costs, a control whose drawing is handed to a callable, and
 * a scroll area for child controls. Every Init adds the control to GUIControl.globalControlList.
 * Every Draw returns early when there is no skin, the control is inactive, or it has zero size.
 * UnlockList and StoreView advance GUIControl.NextID by maxItems - 1 in Init, so each item can use
 * id = myID + i during Draw; they restore id once the loop ends. Both lists tint items with the
 * colour that GUIControl.itemQualityColors holds for the item's colour index, scaled by
 * grayscaleValue divided by that colour's grayscale.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class UnlockList : GUIControl{
	public Texture2D itemBGTex;
	public Texture2D downArrowTex;

	public Texture2D lockActive, lockInactive;
	public Color activeColor, inactiveColor, inactiveColor2;

	public int listCount;
	[NonSerialized]
	public Texture2D[] itemTextures;
	[NonSerialized]
	public int[]      itemStates;
	[NonSerialized]
	public int[]      itemColors;
	[NonSerialized]
	public string[]   itemNames;

	/// <summary>
	/// Row height as a fraction of the control height; for example, 0.2 of a 300 px control gives
	/// 60 px rows.
	/// </summary>
	public float itemHeight = 0.2f;
	public float nameHeight = 0.2f;
	public float grayscaleValue = 0.8f;
	public int spacing = 5;
	public int maxItems = 20;
	/// <summary>
	/// Gap between rows where the down arrow is drawn, multiplied by screenRatio.y in Draw.
	/// </summary>
	public int arrowSpacing = 10;

	/// <summary>
	/// Index of the highlighted item, set when an item is clicked.
	/// </summary>
	public int selected		= 0;

	private GUIContent content;
	private int i;

	private Rect baseItemRect;
	private Rect itemRect;
	private GUIStyle nameStyle;
	private GUIStyle btnStyle;
	private Vector2 scrollPos;

	public override void Init(){
		base.Init();
		GUIControl.globalControlList.Add(this);

		// Reserves maxItems - 1 IDs beyond this control's own, so that item i can use myID + i
		// without colliding with later controls.
		GUIControl.NextID += maxItems - 1;

		// The skin style is copied before its border is changed, so the shared skin style keeps
		// its own border.
		btnStyle = new GUIStyle(GUIControl.TheSkin.customStyles[8]);
		btnStyle.border = new RectOffset(3,3,3,3);
		nameStyle = new GUIStyle(GUIControl.TheSkin.label);
		nameStyle.wordWrap = wordWrap;
		nameStyle.richText = richText;
		nameStyle.clipping = TextClipping.Clip;
		nameStyle.padding = new RectOffset(5,6,3,0);

		content = new GUIContent();
	}

	public override void Draw(){
		if(GUIControl.TheSkin == null) return;
		if(!activeSelf) return;
		UpdateAlignedPos();
		if(alignedPos.width == 0 || alignedPos.height == 0) return; //saves us from doing a ton of calculations if we're not going to see it anyways ;p
		drawnLastFrame = true;

		GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a*alpha);

		if(useBGTex && bgTex != null){
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, false);
			GUI.color = Color.white;
		}

		nameStyle.alignment = alignment;
		nameStyle.fontSize = fontSize;
		nameStyle.fontStyle = fontStyle;

		// For example, an arrowSpacing of 10 at a screenRatio.y of 1.5 gives 15 px.
		int arrowScaled = (int)(arrowSpacing * GUIControl.screenRatio.y);

		// Rectangles inside the scroll view use local coordinates, so the item template starts at
		// 0,0.
		baseItemRect = alignedPos;
		baseItemRect.x = baseItemRect.y = 0;

		baseItemRect.height = baseItemRect.height * itemHeight;
		baseItemRect.width = baseItemRect.width - 10; //account for scrollbar

		var vertRect = baseItemRect;

		itemRect = baseItemRect;
		itemRect.width = itemRect.width - 2;
		itemRect.height = itemRect.height - spacing;

		itemRect.xMin+=2;
		itemRect.yMin+=2;

		// Total content height is the rows plus the gaps between them; for example, 60 * 4 + 15 *
		// 3 = 285 for four items.
		vertRect.height = baseItemRect.height * listCount + arrowScaled*(listCount-1);

		GUI.backgroundColor = Color.white;

		var oldSkin = GUI.skin;
		GUI.skin = GUIControl.TheSkin; //so our scrollbars will look good

		GUI.color = bgColor;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a*alpha);
		GUI.DrawTexture(alignedPos, GUIControl.TheSkin.box.normal.background);

		GUI.color = Color.white;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a*alpha);
		
		Color tempColor;
		// Tested before BeginScrollView, because the mouse position becomes local to the scroll
		// view once it begins.
		var self = alignedPos.Contains(Event.current.mousePosition);

		scrollPos = GUI.BeginScrollView(alignedPos, scrollPos, vertRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
		SetClipping(new Rect(0, 0, alignedPos.width, alignedPos.height), scrollPos);

		GUI.contentColor = Color.white;
		GUI.backgroundColor = Color.white;

		bool containsMouse;
		float grayscaleMod;

		Rect tempRect;
		tempRect = itemRect;
		tempRect.height = arrowScaled;

		// Keeps the control's base ID so each item's id can be derived from it and restored at the
		// end.
		myID = id;

		if(listCount != 0){
			for(i = 0; i < listCount; i++){
				//keep an ID for each item so they work independently of any other control
				id = myID + i;

				// For example, with 60 px rows, a 15 px arrow gap and spacing 5, item 2 starts at
				// 2 * 75 + 5 = 155.
				itemRect.y = i*(baseItemRect.height + arrowScaled) + spacing;

				// The arrow sits 2 px below the item's bottom edge, inside the arrow gap.
				tempRect.y = itemRect.yMax + 2;

				var temp = self;
				// The per-item hover test uses local coordinates, and it only runs when the mouse
				// is inside the whole control.
				if(self) temp = itemRect.Contains(Event.current.mousePosition);
				containsMouse = temp;

				grayscaleMod = GUIControl.itemQualityColors[itemColors[i]].grayscale;

				// Normalises brightness across quality colours; for example, 0.8 / 0.4 = 2 doubles
				// a dim colour's channels.
				grayscaleMod = grayscaleValue / grayscaleMod;

				// Only selected or hovered items are tinted; all others keep a white background.
				if(selected == i || containsMouse){
					if(itemStates[i] == 1)
						tempColor = activeColor;
					else
						tempColor = GUIControl.itemQualityColors[itemColors[i]] * grayscaleMod;
				}
				else tempColor = Color.white;
				tempColor.a = alpha;

				GUI.color = tempColor;
				GUI.DrawTexture(itemRect, itemBGTex, ScaleMode.StretchToFill, true);

				GUI.color = new Color(1f,1f,1f,alpha);
				if(itemTextures[i] != null)
					GUI.DrawTexture(new Rect(itemRect.x, itemRect.y + itemRect.height*0.15f, itemRect.width, itemRect.height*0.85f), itemTextures[i], bgScaleMode, true);
				// GUIStyle.Draw only renders during Repaint events, so the tinted button frame is
				// drawn only then.
				if(Event.current.type == EventType.Repaint){
					if(itemStates[i] == 1)
						GUI.color = activeColor;
					else
						GUI.color = GUIControl.itemQualityColors[itemColors[i]] * grayscaleMod; //set its color based on its quality

					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha); //apply transparency

					btnStyle.Draw( itemRect, GUIControl.emptyString, containsMouse, IsHot(), selected == i, false); //draw the initial button
				}

				if(itemStates[i] == 1){
					GUI.color = activeColor;

					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a*alpha);
					GUI.Label(itemRect, lockActive, GUIControl.TheSkin.button);
				}
				else if(itemStates[i] == 2){ //need to take care of inactive locked, as in !unlocked but !can unlock
					// Gray times gray gives a darker gray (0.25) for locks on items that cannot be
					// unlocked yet.
					GUI.color = (Color.gray * Color.gray);
					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a*alpha);

					GUI.Label(itemRect, lockActive, GUIControl.TheSkin.button);
				}

				// Dark text on a tinted highlight, white text on a plain background.
				if(selected != i && !containsMouse)
					GUI.color = Color.white;
				else
					GUI.color = Color.black;

				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);

				GUI.Label(itemRect, itemNames[i], nameStyle);

				// A translucent black overlay dims the whole state-2 item after its name is drawn.
				if(itemStates[i] == 2){
					GUI.color = new Color(0,0,0,0.4f);
					GUI.DrawTexture(itemRect, GUIControl.TheSkin.box.normal.background, ScaleMode.StretchToFill, true);
				}

				// An invisible button covering the item handles clicks. It selects the item and
				// passes this control as the only argument to action.
				if(GoodButton(itemRect, content, GUIControl.defEmptyStyle)){
					selected = i;
					if(action != null) action.Call(new object[]{ this });
				}

				//draw down arrows
				GUI.color = new Color(1f,1f,1f,alpha);
				// No arrow follows the last item.
				if(i < listCount - 1)
					GUI.DrawTexture(tempRect, downArrowTex, ScaleMode.ScaleToFit, true);
			}
		}

		id = myID;

		// Passing true lets the mouse wheel scroll the list.
		GUI.EndScrollView(true);

		// Cleared before DrawChildren, so children drawn after the scroll view ends are not
		// clipped by this list's flag.
		useClip = false;

		DrawChildren();
	}

	public virtual void ScrollToCurrent(){
		// Uses itemRect from the latest Draw, whose height excludes spacing and the 2 px inset;
		// for example, 3 * (60 - 5 - 2) = 159.
		scrollPos.y = selected * itemRect.height;
	}
}


[Serializable]
public class StoreView : GUIControl{
	public int xCount		= 2;
	public int yCount		= 5;

	public string[] itemNames;
	public string[] coinCosts;
	public string[] honorCosts;
	public Texture2D[] textures;
	public int[] colors;

	public Color itemBGColor;
	public Color selectedColor;

	public int costFontSize	= 8;
	public bool useOverlay	= false;
	public int spacing		= 2;
	public int border		= 2;
	public int maxItems = 50;
	public Texture2D itemBGTex;
	public float grayscaleValue = 0.8f;

	[NonSerialized]
	public int selected		= -1;

	private int count;
	private Rect itemRect;

	private Rect scrollRect;

	private Vector2 scrollPos;

	private GUIStyle btnStyle;
	private GUIStyle lblStyle;

	private GUIStyle emptyStyle;

	[NonSerialized]
	public int lastSelected;

	private GUIContent costContent;

	public override void Init(){
		base.Init();
		GUIControl.globalControlList.Add(this);

		GUIControl.NextID += maxItems - 1;

		if(itemNames == null)
			itemNames = new string[0];

		if(coinCosts == null)
			coinCosts = new string[0];

		if(honorCosts == null)
			honorCosts = new string[0];

		if(textures == null)
			textures = new Texture2D[0];

		btnStyle = new GUIStyle(GUIControl.TheSkin.customStyles[8]);
		btnStyle.border = new RectOffset(3,3,3,3);

		lblStyle = new GUIStyle(GUIControl.TheSkin.label);
		lblStyle.fontStyle = FontStyle.Normal;
		// The same label style is used for names and costs, and Draw reconfigures it before each
		// use.
		lblStyle.alignment = TextAnchor.LowerRight;
		lblStyle.padding = new RectOffset(3,3,1,1);
		lblStyle.clipping = TextClipping.Clip;

		emptyStyle = new GUIStyle(GUIControl.defEmptyStyle);
		
		costContent = new GUIContent();
	}

	public override void Draw(){
		if(GUIControl.TheSkin == null) return;
		if(!activeSelf) return;
		UpdateAlignedPos();
		if(alignedPos.width == 0 || alignedPos.height == 0) return; //saves us from doing a ton of calculations if we're not going to see it anyways ;p
		if(itemNames == null) return;
		drawnLastFrame = true;

		count = itemNames.Length;

		GUI.contentColor = GUI.backgroundColor = Color.white;

		var scrollWidth = 0f;
		// A 10 px scrollbar column is reserved only when there are more items than visible cells.
		if(count > xCount * yCount) scrollWidth = 10;

		// Insets by border on the left and top; the height loses border on both sides.
		var newRect 	= new Rect(alignedPos.x + border, alignedPos.y + border, alignedPos.width - border, alignedPos.height - border*2);
		// For example, (400 - 10 - 2 * 1) / 2 = 194 wide, and a 500 px height with 5 rows gives
		// (500 - 8) / 5 = 98.4 tall.
		var innerWidth 	= (newRect.width - scrollWidth - spacing * (xCount-1)) / xCount;
		var innerHeight	= (newRect.height - spacing * (yCount-1)) / yCount;

		itemRect = new Rect(0,0,innerWidth - border, innerHeight);

		scrollRect = new Rect(0,0,newRect.width - scrollWidth, newRect.height);

		var rem = 0;
		if(count > xCount * yCount){
			// Content height covers every row; for example, 13 items in 2 columns give 7 rows *
			// (98.4 + 2) = 702.8.
			scrollRect.height = Mathf.Ceil(1f*count/xCount) * (itemRect.height + spacing);
			rem = count % xCount;
		}

		var origFontSize = fontSize;

		var costFontSizeScale = (int)(GUIControl.screenRatio.y * costFontSize);//else it looks stretched and resampled

		Rect tempRect;
		tempRect 		= itemRect;

		// The cost strip is the bottom quarter of each cell; its width is set for each label.
		var coinRect 	= new Rect(0,0, 0, itemRect.height*0.25f);

		GUI.color = bgColor;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a*alpha);
		GUI.DrawTexture(alignedPos, GUIControl.TheSkin.box.normal.background);

		GUI.color = itemBGColor;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, GUI.color.a*alpha);

		// The item background leaves out the scrollbar column.
		GUI.DrawTexture(new Rect(newRect.x, newRect.y, scrollRect.width, newRect.height), GUIControl.TheSkin.box.normal.background);

		GUI.color = Color.white;
		GUI.skin = GUIControl.TheSkin;

		Vector2 costSize;

		lblStyle.fontSize = costFontSizeScale;
	
		Color tempColor;
		float grayscaleMod;

		myID = id;
		// Checked in outer coordinates, before the scroll view changes mouse coordinates to local
		// ones.
		var containsMouse = ContainsMouse(newRect);
		scrollPos = GUI.BeginScrollView(newRect, scrollPos, scrollRect, GUIStyle.none, GUIControl.TheSkin.verticalScrollbar);
		SetClipping(new Rect(0, 0, newRect.width, newRect.height), scrollPos);
		for(var i = 0; i < count; i++){
			id = myID + i;

			// Items fill the grid row by row; for example, item 5 with 2 columns sits in column 1.
			itemRect.x = (i % xCount) * (itemRect.width + spacing);

			rem = i / xCount;
			// For non-negative integers, (rem / yCount) * yCount + rem % yCount equals rem, so y
			// is row * (height + spacing); row 2 gives 200.8.
			itemRect.y = ((rem / yCount)*yCount + (rem % yCount))*(itemRect.height + spacing);

			coinRect.y = itemRect.yMax - coinRect.height;

			grayscaleMod = GUIControl.itemQualityColors[colors[i]].grayscale;

			grayscaleMod = grayscaleValue / grayscaleMod;

			tempRect = itemRect;
			// The icon fills the lower 85 percent of the cell, leaving the top for the name.
			tempRect.yMin += tempRect.height * 0.15f;

			// The selected cell is drawn only on Repaint, but its button still takes part in every
			// event. Clicking it again does not call action.
			if(selected == i){
				//selected styling
				if(Event.current.type == EventType.Repaint){
					tempColor = GUIControl.itemQualityColors[colors[i]] * grayscaleMod;
					tempColor.a = alpha; //apply transparency

					GUI.color = tempColor;
					GUI.DrawTexture(itemRect, itemBGTex, ScaleMode.StretchToFill, true);

					GUI.color = new Color(1f,1f,1f,alpha);
					if(textures[i] != null)
						GUI.DrawTexture(tempRect, textures[i], ScaleMode.ScaleToFit, true);

					GUI.color = tempColor;

					btnStyle.Draw( itemRect, GUIControl.emptyString, false, false, true, false);
					GUI.color = Color.black;

					lblStyle.fontSize = fontSize;
					lblStyle.alignment = TextAnchor.UpperLeft;
					lblStyle.padding.right = 6;
					lblStyle.Draw(itemRect, itemNames[i], false, false, false, false);
				}
				GoodButton(itemRect, GUIControl.emptyString, emptyStyle);
			}
			else{
				//unselected styling
				
				if(Event.current.type == EventType.Repaint){
					// Hovered cells take their quality colour; all other cells use a flat dark
					// gray.
					if(containsMouse && itemRect.Contains(Event.current.mousePosition)) //so we can highlight it when hovering
						tempColor = GUIControl.itemQualityColors[colors[i]] * grayscaleMod;
					else
						tempColor = new Color(0.4f,0.4f,0.4f,1);

					tempColor.a*=alpha;

					GUI.color = tempColor;

					GUI.DrawTexture(itemRect, itemBGTex, ScaleMode.StretchToFill, true);

					if(textures[i] != null){
						GUI.color = new Color(1f,1f,1f,alpha);
						GUI.DrawTexture(tempRect, textures[i], ScaleMode.ScaleToFit, true);
					}

					if(containsMouse && itemRect.Contains(Event.current.mousePosition))
						GUI.color = GUIControl.itemQualityColors[colors[i]];
					else
						GUI.color = Color.white;

					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);

					btnStyle.Draw( itemRect, GUIControl.emptyString, IsTopmost(), IsHot(), false, false);

					// The name is black on a hovered cell and white for colour index 0; otherwise
					// it is a brightened quality colour.
					if(containsMouse && itemRect.Contains(Event.current.mousePosition)) //so we can highlight it when hovering
						GUI.color = new Color(0,0,0,alpha);
					else if(colors[i] == 0)
						GUI.color = new Color(1,1,1,alpha);
					else
						GUI.color = GUIControl.itemQualityColors[colors[i]] * 1.2f * new Color(1f,1f,1f,alpha);

					lblStyle.fontSize = fontSize;
					lblStyle.alignment = TextAnchor.UpperLeft;
					lblStyle.padding.right = 6;
					lblStyle.Draw(itemRect, itemNames[i], false, false, false, false);
				}
	
				tempColor = GUIControl.itemQualityColors[colors[i]];
				GUI.color = new Color(tempColor.r * grayscaleMod, tempColor.g * grayscaleMod, tempColor.b * grayscaleMod, alpha);
				if(GoodButton(itemRect, GUIControl.emptyString, emptyStyle)){
					// The old selection is stored before being replaced, and action then sees both
					// values.
					lastSelected = selected;
					selected = i;
					if(action != null) action.Call(new object[]{ this });
				}
			}
			

			// Costs are laid out from the cell's right edge leftwards: honor text, honor icon,
			// coin text, coin icon.
			coinRect.x = itemRect.xMax;
			
			lblStyle.fontSize = costFontSizeScale;
			lblStyle.alignment = TextAnchor.LowerRight;
			lblStyle.padding.right = 3;//not sure why here we have to do this but otherwise it clips off the rightmost part of the letters

			GUI.color = Color.white;
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
			// Entries equal to emptyString are skipped, so items can show either cost, both, or
			// neither.
			if(honorCosts[i] != GUIControl.emptyString){
				costContent.text = honorCosts[i];
				costSize = lblStyle.CalcSize(costContent);
				coinRect.width = costSize.x;

				coinRect.x -= coinRect.width;
				GUI.Label(coinRect, honorCosts[i], lblStyle);
				// The icon is square, as wide as the strip is tall.
				coinRect.width = coinRect.height;

				coinRect.x -= coinRect.width;
				GUI.DrawTexture(coinRect, HonorTex);
			}

			if(coinCosts[i] != GUIControl.emptyString){
				costContent.text = coinCosts[i];
				costSize = lblStyle.CalcSize(costContent);
				coinRect.width = costSize.x;

				coinRect.x -= coinRect.width;
				GUI.Label(coinRect, coinCosts[i], lblStyle);
				coinRect.width = coinRect.height;

				coinRect.x -= coinRect.width;
				GUI.DrawTexture(coinRect, CoinTex);
			}

			//set all colors back to white so everything else isn't wonky
			GUI.color = Color.white;
			GUI.contentColor = Color.white;
		}

		id = myID;
		useClip = false;
		GUI.EndScrollView(true);

		DrawChildren();
	}

	public virtual void ScrollToCurrent(){
		// Integer division gives the selected item's row, and Max maps -1 to row 0; for example,
		// selected 7 with 2 columns scrolls to 3 * (98.4 + 2) = 301.2.
		scrollPos.y = (Mathf.Max(selected, 0) / xCount) * (itemRect.height + spacing);
	}
}

[Serializable]
public class CustomControl : GUIControl{
	public ICallable drawCall;

	public override void Init(){
		base.Init();
		GUIControl.globalControlList.Add(this);
	}

	public override void Draw(){
		if(GUIControl.TheSkin == null) return;
		if(!activeSelf) return;
		UpdateAlignedPos();
		if(alignedPos.width == 0 || alignedPos.height == 0) return; //saves us from doing a ton of calculations if we're not going to see it anyways ;p

		// Cleared before drawCall runs, so the topmost check below only fires if containsMouse is
		// set to true during that call.
		containsMouse = false;
		drawnLastFrame = true;

		if(drawCall != null) drawCall.Call(new object[0]);

		//see if we need to catch the mouse/setup info
		if(Event.current.type == EventType.Layout){
			var depth = Depth();
			var viewID = GUIUtility.GetControlID (id, FocusType.Passive);
			// Ranks controls by Depth() multiplied by a control ID taken during Layout; the
			// highest product under the mouse wins.
			var newDepth = depth * viewID;
			if(containsMouse && newDepth > GUIControl.highestDepth){
				GUIControl.highestDepth = newDepth;
				GUIControl.highestID = id;
			}

			// The equality test makes this control topmost and publishes its tooltip when its
			// product matches the highest seen so far.
			if(GUIControl.highestDepth == newDepth && containsMouse){
				GUIControl.topControl = id;
				GUIControl.theTopControl = this;
				GUIControl.activeTooltip = tooltip;
			}
		}
		DrawChildren();
	}
}

[Serializable]
public class ScrollArea : GUIControl{
	public bool	horizontal	= true;
	public bool	vertical	= true;
	public bool	useWheel	= true;

	public bool alwaysShowHorizontal = false;
	public bool alwaysShowVertical = false;

	/// <summary>
	/// The default (1, 2) makes the content as wide as the view and twice as tall.
	/// </summary>
	public Vector2 scrollPercent	= new Vector2(1,2);

	private Rect contentRect;

	private Rect contentContainer;

	private Vector2 scroll;

	public override void Init(){
		base.Init();
		GUIControl.globalControlList.Add(this);
	}

	public override void Draw(){
		if(GUIControl.TheSkin == null) return;
		if(!activeSelf) return;
		UpdateAlignedPos();
		if(alignedPos.width == 0 || alignedPos.height == 0) return; //saves us from doing a ton of calculations if we're not going to see it anyways ;p

		containsMouse = false;

		if(Event.current.type == EventType.Layout){
			var depth = Depth();
			var viewID = GUIUtility.GetControlID (id, FocusType.Passive);
			var newDepth = depth * viewID;
			if(containsMouse && newDepth > GUIControl.highestDepth){
				GUIControl.highestDepth = newDepth;
				GUIControl.highestID = id;
			}

			if(GUIControl.highestDepth == newDepth && containsMouse){
				GUIControl.topControl = id;
				GUIControl.theTopControl = this;
				GUIControl.activeTooltip = tooltip;
			}
		}

		// For example, a 200x100 view with the default percentages gives a 200x200 content area.
		contentContainer = new Rect(0, 0, alignedPos.width * scrollPercent.x, alignedPos.height * scrollPercent.y);

		scroll = GUI.BeginScrollView(alignedPos, scroll, contentContainer, GUIControl.TheSkin.horizontalScrollbar, GUIControl.TheSkin.verticalScrollbar);

		childCount = children.Count;
		for(var i = 0; i < childCount; i++){
			// Each child is clipped to a viewport-sized rect in local coordinates, offset by the
			// current scroll, before it draws.
			children[i].SetClipping(new Rect(0, 0, alignedPos.width, alignedPos.height), scroll);
			children[i].Draw();
		}

		// useWheel decides whether the mouse wheel scrolls the area.
		GUI.EndScrollView(useWheel);
	}
}
