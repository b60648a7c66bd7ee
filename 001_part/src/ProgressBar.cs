/*
 * Draws a fill texture cut to a progress fraction, with an optional background texture and centred
 * caption. The fill grows left to right or upward from the bottom. Init must run before Draw
 * because it builds the caption style from the skin's label style and the control's text settings.
 */
using UnityEngine;

[System.Serializable]
public class ProgressBar : GUIControl
{
	public Texture2D tex;
	public float progress;
	public bool horizontal;
	public string text;
	public Color textColor;
	
	protected GUIStyle style;
	
	public ProgressBar()
	{
		horizontal = true;  
		textColor = Color.white;
	}

	//IO
	public override void Init()
	{
		//CALL BASE
		base.Init();

		style = new GUIStyle(TheSkin.label);
		style.alignment = TextAnchor.MiddleCenter;
		style.normal.textColor = textColor;
		style.fontSize = fontSize;
		style.wordWrap = wordWrap;
		style.richText = richText;
		style.fontStyle = fontStyle;
	}

	//DRAW
	public override void Draw()
	{
		if(!TheSkin || !tex) return;
		if(!activeSelf) return;

		UpdateAlignedPos();
		if(alignedPos.width==0 || alignedPos.height==0) return;
		drawnLastFrame = true;

		containsMouse = ContainsMouse();

		GUI.backgroundColor = new Color(bgColor.r,bgColor.g,bgColor.b,bgColor.a*alpha);
		GUI.contentColor = new Color(contentColor.r,contentColor.g,contentColor.b,contentColor.a*alpha);
		
		// The clamped value is stored back into progress, so values outside 0 to 1 stay corrected.
		progress = Mathf.Clamp01( progress );
		Rect r = alignedPos;
		// The texture coordinates shrink by the same fraction as the rect, so the texture is cut
		// off rather than squashed.
		Rect rTex = new Rect(0,0,1,1);

		if(horizontal)
		{
			r.width *= progress;
			rTex.width = progress;
		}
		else
		{
			// The vertical fill is pinned to the bottom edge: with height 100 and progress 0.25 it
			// starts 75 down and is 25 tall.
			r.y += r.height*(1-progress);
			r.height *= progress;
			rTex.height = progress;
		}

		if(useBGTex)
		{
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
		}

		GUI.color = GUI.contentColor;					
		GUI.DrawTextureWithTexCoords( r, tex, rTex );
		GUI.color = Color.white; 

		if(text!=emptyString)	
		{				
			GUI.contentColor = new Color(textColor.r, textColor.g, textColor.b, textColor.a * alpha);
			
			// fontSize is copied in on every draw so changes made after Init still apply.
			style.fontSize = fontSize;
			GUI.Label(alignedPos,text,style);
		}

		DrawChildren();
	}
}
