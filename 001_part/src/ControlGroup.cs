using UnityEngine;

/// <summary>
/// Invisible container: it lays out and draws its children, with an optional background texture
/// (useBGTex), and passes alpha down to them. Hiding the group (activeSelf false) hides the
/// children with it.
/// </summary>
[System.Serializable]
public class ControlGroup : GUIControl
{
	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);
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

		if(useBGTex && bgTex != null)
		{
			GUI.color = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}

		DrawChildren();
	}
}
