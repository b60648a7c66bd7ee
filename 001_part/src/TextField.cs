using UnityEngine;

/// <summary>
/// One-line text entry. text holds what was typed, cut to maxLength when that is above 0. desc is
/// the field's caption, shown in the field while it is empty and not focused. controlName names
/// the field for keyboard focus (GUIControl.FocusControl, GUI.GetNameOfFocusedControl). A field
/// that is not editable shows its text without taking input. Return or Enter in the focused field
/// runs the action with the field.
/// </summary>
[System.Serializable]
public class TextField : GUIControl
{
	public string text = string.Empty;
	public string desc = string.Empty;
	public string controlName;
	public int maxLength;
	public bool editable = true;

	protected GUIStyle style;
	protected GUIStyle descStyle;

	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);

		if(styleName == null || styleName == emptyString)
			styleName = "TextField";

		// Every field needs a name of its own to be focused.
		if(controlName == null || controlName == emptyString)
			controlName = "TextField" + id;

		style = StyleFromSkin(styleName);

		// The caption is drawn over the empty field in the field's own font, without a background.
		descStyle = new GUIStyle(style);
		descStyle.normal.background = null;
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

		if(text == null)
			text = emptyString;

		bool focused = GUI.GetNameOfFocusedControl() == controlName;

		// Checked before the field draws, so the action sees the text as it was submitted.
		if(focused && editable && action != null && Event.current.type == EventType.KeyDown &&
			(Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter))
			action.Call(new object[] { this });

		GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
		GUI.contentColor = new Color(contentColor.r, contentColor.g, contentColor.b, contentColor.a * alpha);

		if(useBGTex && bgTex != null)
		{
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}

		style.fontSize = fontSize;

		if(editable)
		{
			GUI.SetNextControlName(controlName);
			string typed = GUI.TextField(alignedPos, text, style);

			if(maxLength > 0 && typed.Length > maxLength)
				typed = typed.Substring(0, maxLength);

			text = typed;
		}
		else
			GUI.Label(alignedPos, text, style);

		if(text == emptyString && !focused && !string.IsNullOrEmpty(desc))
		{
			descStyle.fontSize = fontSize;
			// Half opacity sets the caption apart from typed text.
			GUI.contentColor = new Color(1, 1, 1, 0.5f * alpha);
			GUI.Label(alignedPos, desc, descStyle);
		}

		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;

		DrawChildren();
	}
}
