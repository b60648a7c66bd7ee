using UnityEngine;

/// <summary>
/// Framed panel with a title bar and a content label (the message of a pop-up); buttons and other
/// controls added to it are laid out relative to the window. The window takes the mouse over its
/// whole area, so controls drawn before it and lying beneath it do not react to clicks on it.
/// </summary>
[System.Serializable]
public class Window : GUIControl
{
	public TitleBar title;
	public Label contentArea;

	protected GUIStyle style;

	/// <summary>
	/// The title bar and the content label become the window's first two children.
	/// </summary>
	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);

		if(styleName == null || styleName == emptyString)
			styleName = "Window";

		style = new GUIStyle(TheSkin.FindStyle(styleName));

		title.Init();
		contentArea.Init();

		AddChild(title);
		AddChild(contentArea);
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

		// Same hit test as a button's Layout pass: the window becomes the top control under the
		// mouse unless a control drawn after it (its own children) is higher.
		if(Event.current.type == EventType.Layout)
		{
			int d = Depth() * GUIUtility.GetControlID(id, FocusType.Passive);
			if(containsMouse && d > highestDepth)
			{
				highestDepth = d;
				highestID = id;
			}
			if(containsMouse && highestDepth == d)
			{
				topControl = id;
				theTopControl = this;
				activeTooltip = tooltip;
			}
		}

		GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
		GUI.contentColor = new Color(contentColor.r, contentColor.g, contentColor.b, contentColor.a * alpha);

		if(useBGTex && bgTex != null)
		{
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}
		else
			GUI.Box(alignedPos, emptyString, style);

		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;

		DrawChildren();
	}

	/// <summary>
	/// Screen rectangle of the content label, where callers lay out their own content (scrolling
	/// text) inside the window.
	/// </summary>
	public virtual Rect GetContentContainer()
	{
		return contentArea.GetAlignedPos();
	}
}
