/*
 * Draws a horizontal, centred row of clickable tabs, each described by a Tab. Init reserves a
 * block of control ids, builds the tab style and fills contents. The Set methods reshape the tabs
 * list, and UpdateContents must run afterwards because Draw and UpdateTabs read contents, not
 * tabs, for the tab count. Each Draw redoes the layout in UpdateTabs and draws each tab as a
 * button under its own id. A click selects that tab and calls action, and the tooltip follows the
 * hovered tab.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the data for one tab. The NonSerialized fields are display state set at runtime and are
/// not saved with the control.
/// </summary>
[System.Serializable]
public class Tab
{
	public string text;
	public string tooltip;
	public Texture2D image;
	public bool enabled;
	
	[System.NonSerialized]
	public Color altColor;

	[System.NonSerialized]
	public bool useAltColor;

	[System.NonSerialized]
	public bool highlight;

	[System.NonSerialized]
	public bool showDropdown;
	
	public Tab()
	{
		tooltip = string.Empty;
		text = string.Empty;
		image = null;
		enabled=true;
		tooltip = string.Empty;

		altColor = Color.white;
		useAltColor = false;
	}
}

[System.Serializable]
public class TabbedArea : GUIControl
{
	public float tabWidthPercent;
	public int tabHeight;
	public int tabSpacing;

	public bool useText;
	public bool useImages;

	/// <summary>
	/// -1 means no tab is selected.
	/// </summary>
	public int selectedTab;
	public bool vertical;
	public bool useButtonStyle;

	public bool drawBackground;

	public int xOffset;
	public int yOffset;

	public bool useCustomStyle;
	

	public List<Tab> tabs;
	
	public Color disabledColor;

	/// <summary>
	/// Holds the index of the tab under the mouse during the last Draw, or -1.
	/// </summary>
	[System.NonSerialized]
	public int highlightedTab;

	//For NPC conversation window, designate a max number for tabs
	public int maxItems;

	public bool showDropdown;
	public bool clickOnSelected;

	/// <summary>
	/// UpdateTabs sets the size of a single tab here, and its x and y stay 0.
	/// </summary>
	[System.NonSerialized]
	public Rect tabPosition;

	//INSTANCE VARS	
	protected Rect tabArea;

	/// <summary>
	/// The length of this array, not tabs.Count, decides how many tabs are laid out and drawn.
	/// </summary>
	protected GUIContent[] contents;

	protected GUIStyle style;

	public TabbedArea()
	{
		tabWidthPercent = 0.6f;
		tabHeight = 30;
		tabSpacing = 5;
		useText = true;

		tabs = new List<Tab>(6);

		// Multiplying the colours channel by channel gives a darker grey with alpha still 1.
		disabledColor = Color.gray*Color.gray;
		
		maxItems = 10;
	}

	public override void Init()
	{
		base.Init();
		globalControlList.Add( this );

		//allow for our control to potentially gobble up maxItems id's
		NextID+=(maxItems-1); 
				
		if(useCustomStyle)
		{
			if(styleName==emptyString || styleName==null) styleName="Button";
	   		style = new GUIStyle(TheSkin.FindStyle(styleName));
	   	}
	   	
		else
	   		style = new GUIStyle(TheSkin.customStyles[3]);
	   			   	
	   	style.fontSize = fontSize;
	   	style.alignment = alignment;
	   	// These two steps replace the x and then the y of contentOffset, keeping the other value.
	   	style.contentOffset = new Vector2(xOffset, style.contentOffset.y);
	   	style.contentOffset = new Vector2(style.contentOffset.x, yOffset);
	   	style.margin.right = tabSpacing;
	   	style.margin.top = tabSpacing;
	   	style.wordWrap = wordWrap;
		style.richText = richText;
		style.fontStyle = fontStyle;

		UpdateContents();
	}
		
	public override void Draw()
	{
		if(!TheSkin) return;
		if(!activeSelf) return;

		UpdateAlignedPos();
		if(alignedPos.width==0 || alignedPos.height==0) return;
		drawnLastFrame = true;

		UpdateTabs();
		
		// This tooltip is overwritten from the hovered tab at the end of Draw.
		if( (selectedTab==-1) ||  (tabs.Count==0))
			tooltip = emptyString ;
		else if (selectedTab >= tabs.Count)
			LogMgr.Log( LogCategory.GUI, "count "+tabs.Count + " sel "+ selectedTab);
		else
			tooltip = tabs[selectedTab].tooltip;

		containsMouse = ContainsMouse( tabArea );

		GUI.backgroundColor = new Color(bgColor.r,bgColor.g,bgColor.b,bgColor.a*alpha);
		GUI.contentColor = new Color(contentColor.r,contentColor.g,contentColor.b,contentColor.a*alpha);					
		
		if(useBGTex && bgTex!=null)
		{
			GUI.color = new Color(bgColor.r,bgColor.g,bgColor.b,bgColor.a*alpha);
			GUI.DrawTexture(tabArea,bgTex,bgScaleMode,false);
			GUI.color = Color.white;
		}	
		
		style.fontSize = fontSize;

		Rect pos = tabPosition;

		highlightedTab = -1;
		if(vertical)			LogMgr.LogError(LogCategory.GUI, "fix vertical tabs!");
		else
		{	
			// Tab i sits (i - (n-1)/2) tab widths plus spacing from the centre. For 3 tabs 100
			// wide with spacing 5, the offsets are -105, 0 and 105.
			float centerTab = (contents.Length-1)/2.0f;
			float halfWidth = tabPosition.width/2;

			float offset;
			
			bool b;
			bool inEvent = (Event.current.type == EventType.Repaint);
			
			// Each tab draws under id myID+i so every button has its own control id, which is why
			// Init reserved maxItems-1 extra ids. id is restored after the loop.
			myID = id;

			for(int i=0;i<contents.Length;i++)
			{
				id = myID + i;
				offset = (i-centerTab)*(tabPosition.width+tabSpacing);
			
				Vector2 center = tabArea.center;

				pos = new Rect(center.x - halfWidth +offset, tabArea.y,tabPosition.width, tabPosition.height);
				
				active = selectedTab==i;

				if(pos.Contains(Event.current.mousePosition))
					highlightedTab = i;

				// A disabled tab is painted only on Repaint, through style.Draw. An invisible
				// button with an empty style still takes the click, but its result is ignored.
				if(!tabs[i].enabled)					
				{
					if(inEvent)
					{
						if(tabs[i].useAltColor)	GUI.contentColor = tabs[i].altColor;
						else if(active)  		GUI.contentColor = Color.white;
						else					GUI.contentColor = disabledColor;

						float al = GUI.contentColor.a * alpha;
						Color c = GUI.contentColor;
						c.a = al;
						GUI.contentColor = c;
						
						style.Draw(pos, contents[i], false, false, active, false);
						GUI.contentColor = contentColor;
						
						al = GUI.contentColor.a * alpha;
						c = GUI.contentColor;
						c.a = al;
						GUI.contentColor = c;
					}
					
					GoodButton(pos,emptyString,defEmptyStyle);
				}
				else
				{					
					if(tabs[i].useAltColor)	GUI.contentColor = tabs[i].altColor;
					
					b = GoodButton(pos,contents[i],style); 
				
					GUI.contentColor = contentColor;
					
					float al = GUI.contentColor.a * alpha;
					Color c = GUI.contentColor;
					c.a = al;
					GUI.contentColor = c;
					
					if(b)
					{
						// Clicking the tab that is already selected does nothing unless
						// clickOnSelected is set.
						if(selectedTab!=i || clickOnSelected)
						{
							selectedTab = i;
							tabs[i].highlight = false;
							if(action!=null) action.Call( new object[]{this} );
							
							GUIControl.SetGUIClicked();
						}
					}
											
					if(tabs[i].highlight)
					{					
						GUI.color = globalHighlightColor;
						GUI.Label(pos, emptyString, TheSkin.customStyles[31]);
						GUI.color = Color.white;
					}
					
					if(showDropdown && tabs[i].showDropdown)
					{				
						// The dropdown marker is a square the height of the tab, placed at its
						// right end.
						pos.xMin = pos.xMax - pos.height;
						pos.x -= 1;
						GUI.DrawTexture(pos, DropdownBG, ScaleMode.ScaleToFit, true);
					}
				}				
			}
			
			id = myID;
		}

		if( highlightedTab!=-1) 
			tooltip = tabs[highlightedTab].tooltip;
		else
			tooltip = emptyString;
			
		DrawChildren();
	}			
	
	protected virtual void UpdateTabs()
	{
		float tw;
		if(vertical)
		{
			// tw is the fraction of the width each tab gets, capped so all tabs fit. At the
			// default 0.6, 4 tabs get 0.25 each and 1 tab gets 0.6.
			tw = Mathf.Min( tabWidthPercent, 1.0f/(contents.Length) );
			tabPosition = new Rect( 0,0,alignedPos.width, tw*alignedPos.height );

			tabHeight = (int)alignedPos.width;
			tabArea = new Rect(alignedPos.x, alignedPos.y, tabHeight, tw*alignedPos.height*contents.Length);
		}
		else
		{
			tw = Mathf.Min( tabWidthPercent, 1.0f/(contents.Length) );
			tabPosition = new Rect( 0,0,tw*alignedPos.width,  alignedPos.height);
			
			// The strip is the sum of the tab widths plus the gaps between them, centred on the
			// control.
			tabArea = new Rect(0, alignedPos.y, tabPosition.width*contents.Length+tabSpacing*(contents.Length-1), alignedPos.height);
			tabArea.x = alignedPos.center.x-tabArea.width/2;
		}
	}

	//Set custom tab names
	public virtual void SetValues(string[] values)
	{
		// A null or empty array clears every text but keeps the tabs.
		if(values == null || values.Length==0) 
		{
			foreach(Tab tab in tabs)
				tab.text = emptyString;
			return;
		}

		//handle the case of us going beyond our # of tabs
		if(values.Length > tabs.Count)
		{
			// The list grows with null entries, which the loop below replaces with new Tabs.
			tabs.Capacity = values.Length;
			tabs.AddRange(new Tab[values.Length-tabs.Count]);
		}
				
		for(int i=0;i<values.Length;i++)
		{
			if(tabs[i]==null) tabs[i] = new Tab();
			tabs[i].text = values[i];				
		}

		//ditch all the Tab references after our values count
		if(values.Length < tabs.Count)  
		{
			// Tabs past the length of values are removed, so the tab count follows the last Set
			// call that resizes.
			for (int j = tabs.Count-1; j > values.Length-1; j--) tabs.RemoveAt(j);
		}
	}

	//Set custom tab images
	public virtual void SetImages(Texture2D[] images)
	{		
		if(images == null || images.Length==0) 
		{
			foreach(Tab tab in tabs)
				tab.image = null;
			return;
		}

		//handle the case of us going beyond our # of tabs
		if(images.Length > tabs.Count)
		{
			tabs.Capacity = images.Length;
			tabs.AddRange(new Tab[images.Length-tabs.Count]);
		}
				
		for(int i=0;i<images.Length;i++)
		{
			if(tabs[i]==null) tabs[i] = new Tab();
			tabs[i].image = images[i];				
		}

		//ditch all the Tab references after our images count
		if(images.Length < tabs.Count)  
		{
			for (int j = tabs.Count-1; j > images.Length-1; j--) tabs.RemoveAt(j);
		}
	}

	//Set individual tooltips for each tab
	public virtual void SetTooltips(string[] tips)
	{		
		if(tips == null || tips.Length==0) 
		{
			foreach(Tab tab in tabs)
				tab.tooltip = emptyString;
			return;
		}
			
		// This method never resizes the list, and tabs beyond tips get an empty tooltip.
		for(int i=0;i<tabs.Count;i++)
			if(i>=tips.Length)	tabs[i].tooltip = emptyString;
			else				tabs[i].tooltip = tips[i];				
	}

	//Clear the tooltips of all tabs
	public virtual void ResetTooltips()
	{		
		foreach(Tab tab in tabs)
			tab.tooltip = emptyString;
	}

	//Toggle our tabs on and off
	public virtual void SetEnabledStates(bool[] states)
	{
		if(states == null || states.Length==0) 
		{
			foreach(Tab tab in tabs)
				tab.enabled = true;
			return;
		}

		//handle the case of us going beyond our # of tabs
		if(states.Length > tabs.Count)
		{
			tabs.Capacity = states.Length;
			tabs.AddRange(new Tab[states.Length-tabs.Count]);
		}
				
		for(int i=0;i<states.Length;i++)
		{
			if(tabs[i]==null) tabs[i] = new Tab();
			tabs[i].enabled = states[i];				
		}

		//ditch all the Tab references after our states count
		if(states.Length < tabs.Count)  
		{
			for (int j = tabs.Count-1; j > states.Length-1; j--) tabs.RemoveAt(j);
		}
	}

	//Toggle the dropdown markers of our tabs on and off
	public virtual void SetShowDropdowns(bool[] states)
	{
		// states must not be longer than tabs, because this method does not grow the list.
		for(int i=0;i<states.Length;i++)
			tabs[i].showDropdown = states[i];
	}
	
	//Update our mix of texts/images
	public virtual void UpdateContents()
	{
		// Rebuilt from tabs, so changes from the Set methods show up only after this runs.
		contents = new GUIContent[tabs.Count];
		for (int i = 0;i<tabs.Count; i++) 
		{
			contents[i] = new GUIContent();
			contents[i].text = tabs[i].text;
			contents[i].image = tabs[i].image;
		}
	}

	public virtual Rect GetTabPosition( int tab )
	{
		// The rect steps by tab width from tabArea's left edge without adding tabSpacing: tab 2 at
		// width 100 starts 200 in.
		return new Rect( tabArea.x + tabPosition.width * tab, tabArea.y, tabPosition.width, tabPosition.height );
	}
}
