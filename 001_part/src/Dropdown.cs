using UnityEngine;

/// <summary>
/// Drop-down list: a box showing the selected label, which opens a list of labels below it. Picking
/// a row sets selected, closes the list and runs the action with the dropdown. The list unrolls
/// and rolls up over openTime seconds; while it rolls up, open stays true and closing is set. A
/// press outside the box and the list closes it. title, when set, is drawn above the box.
/// highlight[i] makes row i pulse with the global highlight colour.
/// </summary>
[System.Serializable]
public class Dropdown : GUIControl
{
	public string title = string.Empty;
	public string[] labels;
	public int listCount;

	[System.NonSerialized]
	public int selected;

	[System.NonSerialized]
	public bool open;

	[System.NonSerialized]
	public bool closing;

	[System.NonSerialized]
	public bool[] highlight;

	/// <summary>
	/// Seconds the mouse must rest on an opener (such as an inventory tab) before the page pops the
	/// list out.
	/// </summary>
	public float hoverTime = 0.3f;

	/// <summary>
	/// Height of the gap above the box that still counts as over the dropdown, so the mouse can
	/// travel from the control that popped the list out (an inventory tab) down to it.
	/// </summary>
	[System.NonSerialized]
	public float hoverHeight;

	/// <summary>
	/// Seconds the list takes to unroll or roll up.
	/// </summary>
	public float openTime = 0.15f;

	/// <summary>
	/// Control ids reserved for the rows, as many as the longest list.
	/// </summary>
	public int maxItems = 30;

	protected GUIStyle boxStyle;
	protected GUIStyle itemStyle;
	protected GUIStyle titleStyle;
	protected GUIContent content;

	// How far the list was unrolled (0 to 1) when it last started opening or closing, and when.
	protected float percentAtChange;
	protected float changeTime;

	// Set while the rows are hit-tested, so they rank above controls drawn after the dropdown.
	protected bool drawingList;

	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);

		// Row i uses the id after the box's id plus i.
		NextID += maxItems;

		content = new GUIContent();

		if(styleName == null || styleName == emptyString)
			styleName = "Button";

		boxStyle = new GUIStyle(TheSkin.FindStyle(styleName));
		if(font != null)
			boxStyle.font = font;
		boxStyle.wordWrap = wordWrap;
		boxStyle.richText = richText;
		boxStyle.clipping = TextClipping.Clip;

		itemStyle = new GUIStyle(boxStyle);

		titleStyle = new GUIStyle(TheSkin.label);
		if(font != null)
			titleStyle.font = font;
		titleStyle.alignment = TextAnchor.LowerLeft;

		open = false;
		closing = false;
		percentAtChange = 0;

		if(labels != null && listCount == 0)
			listCount = labels.Length;
		if(highlight == null || highlight.Length != listCount)
			highlight = new bool[listCount];
	}

	/// <summary>
	/// Replaces the rows. The selection is kept while it is still in the list, else it goes back
	/// to the first row; the highlights are cleared.
	/// </summary>
	public virtual void SetInfo(string[] info)
	{
		labels = info;
		listCount = (info == null) ? 0 : info.Length;
		highlight = new bool[listCount];

		if(selected >= listCount)
			selected = 0;
	}

	public virtual void SetOpen(bool o)
	{
		SetOpen(o, false);
	}

	/// <summary>
	/// Opens or closes the list; immediate skips the unroll or roll-up.
	/// </summary>
	public virtual void SetOpen(bool o, bool immediate)
	{
		float p = GetOpenPercent();

		if(o)
		{
			open = true;
			closing = false;
			percentAtChange = immediate ? 1 : p;
			changeTime = Time.time;
		}
		else if(open)
		{
			if(immediate)
			{
				open = false;
				closing = false;
				percentAtChange = 0;
			}
			else if(!closing)
			{
				closing = true;
				percentAtChange = p;
				changeTime = Time.time;
			}
		}
	}

	/// <summary>
	/// How far the list is unrolled, 0 to 1.
	/// </summary>
	public virtual float GetOpenPercent()
	{
		if(!open)
			return 0;

		float t = (openTime <= 0) ? 1 : (Time.time - changeTime) / openTime;

		return closing ? Mathf.Clamp01(percentAtChange - t) : Mathf.Clamp01(percentAtChange + t);
	}

	public override int Depth()
	{
		return base.Depth() + (drawingList ? 1000 : 0);
	}

	public override void Draw()
	{
		if(TheSkin == null)
			return;
		if(!activeSelf)
			return;

		UpdateAlignedPos();

		if(alignedPos.width == 0 || alignedPos.height == 0)
			return;

		drawnLastFrame = true;

		float percent = GetOpenPercent();

		// A finished roll-up closes the list.
		if(open && closing && percent <= 0)
		{
			open = false;
			closing = false;
		}

		// The list hangs below the box, or above it when it would leave the screen.
		Rect listRect = new Rect(alignedPos.x, alignedPos.yMax, alignedPos.width, alignedPos.height * listCount);
		if(listRect.yMax > Screen.height && alignedPos.y - listRect.height >= 0)
			listRect.y = alignedPos.y - listRect.height;

		bool showList = open && listCount > 0 && percent > 0;

		Rect hoverGap = new Rect(alignedPos.x, alignedPos.y - hoverHeight, alignedPos.width, hoverHeight);
		containsMouse = ContainsMouse() || (showList && ContainsMouse(listRect)) || (hoverHeight > 0 && ContainsMouse(hoverGap));

		// A press anywhere else rolls the list up.
		if(open && !closing && Event.current.type == EventType.MouseDown && !containsMouse)
			SetOpen(false);

		GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
		GUI.contentColor = new Color(contentColor.r, contentColor.g, contentColor.b, contentColor.a * alpha);

		if(title != null && title != emptyString)
		{
			titleStyle.fontSize = fontSize;
			Rect titleRect = new Rect(alignedPos.x, alignedPos.y - alignedPos.height, alignedPos.width, alignedPos.height);
			GUI.Label(titleRect, title, titleStyle);
		}

		if(useBGTex && bgTex != null)
		{
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}

		myID = id;

		content.text = (labels != null && selected >= 0 && selected < listCount && selected < labels.Length) ? labels[selected] : title;
		content.tooltip = tooltip;
		boxStyle.fontSize = fontSize;
		boxStyle.alignment = alignment;

		if(GoodButton(alignedPos, content, boxStyle))
			SetOpen(!open || closing);

		// The arrow marker is a square the height of the box at its right edge.
		if(DropdownBG != null)
		{
			Rect arrow = new Rect(alignedPos.xMax - alignedPos.height, alignedPos.y, alignedPos.height, alignedPos.height);
			GUI.color = new Color(1, 1, 1, alpha);
			GUI.DrawTexture(arrow, DropdownBG, ScaleMode.ScaleToFit, true);
			GUI.color = Color.white;
		}

		if(showList)
		{
			drawingList = true;

			itemStyle.fontSize = fontSize;
			itemStyle.alignment = alignment;

			float rowHeight = alignedPos.height;
			float shown = listRect.height * percent;

			for(int i = 0; i < listCount; i++)
			{
				// Rows beyond the unrolled part are not drawn yet.
				if(i * rowHeight >= shown)
					break;

				id = myID + 1 + i;

				Rect row = new Rect(listRect.x, listRect.y + i * rowHeight, listRect.width, rowHeight);
				string label = (labels != null && i < labels.Length && labels[i] != null) ? labels[i] : emptyString;

				active = (i == selected);

				if(GoodButton(row, label, itemStyle))
				{
					selected = i;
					SetOpen(false);

					if(action != null)
						action.Call(new object[] { this });
				}

				if(highlight != null && i < highlight.Length && highlight[i] && Event.current.type == EventType.Repaint)
				{
					GUI.color = globalHighlightColor;
					GUI.Label(row, emptyString, TheSkin.customStyles[31]);
					GUI.color = Color.white;
				}
			}

			active = false;
			id = myID;
			drawingList = false;
		}

		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;

		DrawChildren();
	}
}
