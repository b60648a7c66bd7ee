using UnityEngine;

/// <summary>
/// Clickable text and/or icon drawn with a skin style (styleName, "Button" by default). A click
/// runs the action with the button; a toggle button flips active first. active draws the pressed
/// look, disabled draws the button dimmed and ignores clicks, and highlight makes it pulse with
/// the global highlight colour. Children are laid out relative to the button.
/// </summary>
[System.Serializable]
public class Button : GUIControl
{
	public string text = "New Button";
	public Texture2D img;

	/// <summary>
	/// When set, a click flips active before the action runs, so the button keeps an on/off state.
	/// </summary>
	public bool toggle;

	[System.NonSerialized]
	public bool disabled;

	[System.NonSerialized]
	public bool highlight;

	protected GUIContent content;
	protected GUIStyle style;

	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);

		content = new GUIContent();

		if(styleName == null || styleName == emptyString)
			styleName = "Button";

		style = StyleFromSkin(styleName);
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

		content.text = text;
		content.image = img;
		content.tooltip = tooltip;

		GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
		// A disabled button keeps its layout but is drawn at a quarter of its brightness.
		Color c = disabled ? contentColor * (Color.gray * Color.gray) : contentColor;
		GUI.contentColor = new Color(c.r, c.g, c.b, contentColor.a * alpha);

		if(useBGTex && bgTex != null)
		{
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}

		// A disabled button still takes part in the hit test, so a click on it does not fall
		// through to a control beneath; GUI.enabled marks it as not clickable while it draws.
		bool wasEnabled = GUI.enabled;
		if(disabled)
			GUI.enabled = false;

		bool clicked = GoodButton(alignedPos, content, style);

		GUI.enabled = wasEnabled;

		if(highlight && Event.current.type == EventType.Repaint)
		{
			GUI.color = globalHighlightColor;
			GUI.Label(alignedPos, emptyString, TheSkin.customStyles[31]);
			GUI.color = Color.white;
		}

		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;

		if(clicked && !disabled)
		{
			if(toggle)
				active = !active;

			if(action != null)
				action.Call(new object[] { this });
		}

		DrawChildren();
	}

	/// <summary>
	/// Size of the text and icon in the button's style, with its horizontal padding.
	/// </summary>
	public override Vector2 GetContentSize()
	{
		content.text = text;
		content.image = img;
		style.fontSize = fontSize;
		return style.CalcSize(content) + new Vector2(style.padding.left + style.padding.right, 0);
	}
}
