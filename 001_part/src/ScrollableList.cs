using UnityEngine;

/// <summary>
/// Scrolling list of text rows, one per entry of items. Each row shows its name tinted by the item
/// quality colour colors[i] and, right-aligned, extraText[i] (such as an expiry time). Rows with
/// equippedStates[i] == 1 are marked as equipped, and highlight[i] makes a row pulse. Clicking a
/// row selects it (selected, -1 for none) and runs the action with the list. colors, extraText,
/// highlight and equippedStates may be null; when set they hold one entry per row.
/// </summary>
[System.Serializable]
public class ScrollableList : GUIControl
{
	[System.NonSerialized]
	public string[] items;

	[System.NonSerialized]
	public int selected = -1;

	/// <summary>
	/// First row whose equippedStates entry is 1, or -1; worked out as the list draws.
	/// </summary>
	[System.NonSerialized]
	public int equipped = -1;

	[System.NonSerialized]
	public int[] colors;

	[System.NonSerialized]
	public string[] extraText;

	[System.NonSerialized]
	public bool[] highlight;

	[System.NonSerialized]
	public int[] equippedStates;

	/// <summary>
	/// Height of a row as a fraction of the list's height.
	/// </summary>
	public float itemHeight = 0.1f;
	public int spacing = 2;

	/// <summary>
	/// Control ids reserved for the rows; longer lists share ids with the following controls.
	/// </summary>
	public int maxItems = 100;

	/// <summary>
	/// Marker drawn at the left of equipped rows; without one their names are drawn bold.
	/// </summary>
	public Texture2D equippedTex;

	protected Vector2 scrollPos;
	protected GUIStyle nameStyle;
	protected GUIStyle extraStyle;
	protected float rowHeight;

	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);

		NextID += maxItems - 1;

		nameStyle = new GUIStyle(TheSkin.label);
		if(font != null)
			nameStyle.font = font;
		nameStyle.alignment = TextAnchor.MiddleLeft;
		nameStyle.wordWrap = false;
		nameStyle.richText = richText;
		nameStyle.clipping = TextClipping.Clip;
		nameStyle.padding = new RectOffset(5, 5, 0, 0);

		extraStyle = new GUIStyle(nameStyle);
		extraStyle.alignment = TextAnchor.MiddleRight;

		scrollPos = Vector2.zero;
	}

	/// <summary>
	/// The part of the list's height that its rows take up, 0 to 1, so a background can be fitted
	/// to a short list.
	/// </summary>
	public virtual float GetActualHeight()
	{
		int count = (items == null) ? 0 : items.Length;

		if(alignedPos.height <= 0)
			return Mathf.Clamp01(count * itemHeight);

		float rows = count * (itemHeight * alignedPos.height + spacing);
		return Mathf.Clamp01(rows / alignedPos.height);
	}

	/// <summary>
	/// Scrolls so that the selected row is at the top.
	/// </summary>
	public virtual void ScrollToCurrent()
	{
		scrollPos.y = Mathf.Max(0, selected) * (rowHeight + spacing);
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
		containsMouse = ContainsMouse();

		int count = (items == null) ? 0 : items.Length;

		equipped = -1;
		if(equippedStates != null)
		{
			for(int e = 0; e < equippedStates.Length && e < count; e++)
			{
				if(equippedStates[e] == 1)
				{
					equipped = e;
					break;
				}
			}
		}

		if(useBGTex && bgTex != null)
		{
			GUI.color = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}

		rowHeight = Mathf.Max(1, itemHeight * alignedPos.height);

		// A scroll bar appears only when the rows are taller than the list.
		float contentHeight = count * (rowHeight + spacing);
		float barWidth = contentHeight > alignedPos.height ? 10 : 0;
		Rect view = new Rect(0, 0, alignedPos.width - barWidth, Mathf.Max(contentHeight, alignedPos.height));

		nameStyle.fontSize = fontSize;
		extraStyle.fontSize = fontSize;

		// Hover counts only while the mouse is over the list itself, taken before the scroll view
		// moves the mouse into its own coordinates.
		bool over = containsMouse;

		GUISkin oldSkin = GUI.skin;
		GUI.skin = TheSkin;
		scrollPos = GUI.BeginScrollView(alignedPos, scrollPos, view, GUIStyle.none, TheSkin.verticalScrollbar);
		SetClipping(new Rect(0, 0, alignedPos.width, alignedPos.height), scrollPos);

		myID = id;

		for(int i = 0; i < count; i++)
		{
			id = myID + i;

			Rect row = new Rect(0, i * (rowHeight + spacing), view.width, rowHeight);
			bool hot = over && row.Contains(Event.current.mousePosition);

			Color quality = (colors != null && i < colors.Length && colors[i] >= 0 && colors[i] < itemQualityColors.Length) ? itemQualityColors[colors[i]] : Color.white;

			// The selected row gets a light backdrop, a hovered one half as strong.
			if(selected == i || hot)
			{
				GUI.color = new Color(1, 1, 1, ((selected == i) ? 0.35f : 0.175f) * alpha);
				GUI.DrawTexture(row, TheSkin.box.normal.background);
			}

			bool isEquipped = equippedStates != null && i < equippedStates.Length && equippedStates[i] == 1;
			Rect nameRect = row;
			if(isEquipped && equippedTex != null)
			{
				GUI.color = new Color(1, 1, 1, alpha);
				GUI.DrawTexture(new Rect(row.x, row.y, row.height, row.height), equippedTex, ScaleMode.ScaleToFit, true);
				nameRect.xMin += row.height;
			}
			nameStyle.fontStyle = (isEquipped && equippedTex == null) ? FontStyle.Bold : fontStyle;

			GUI.color = new Color(quality.r, quality.g, quality.b, quality.a * alpha);
			GUI.contentColor = Color.white;

			// The row is one button captioned with the item's name.
			if(GoodButton(nameRect, items[i] ?? emptyString, nameStyle))
			{
				selected = i;
				if(action != null)
					action.Call(new object[] { this });
			}

			if(extraText != null && i < extraText.Length && !string.IsNullOrEmpty(extraText[i]))
			{
				GUI.color = new Color(1, 1, 1, alpha);
				GUI.Label(row, extraText[i], extraStyle);
			}

			if(highlight != null && i < highlight.Length && highlight[i] && Event.current.type == EventType.Repaint)
			{
				GUI.color = globalHighlightColor;
				GUI.Label(row, emptyString, TheSkin.customStyles[31]);
			}

			GUI.color = Color.white;
		}

		id = myID;

		GUI.EndScrollView(true);
		GUI.skin = oldSkin;
		useClip = false;

		DrawChildren();
	}
}
