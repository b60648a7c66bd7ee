/*
 * Shows a title bar and a body label over an optional background texture. Init registers the item
 * and adds both parts as children, and Draw paints the background before drawing the children on
 * top.
 */
using UnityEngine;

[System.Serializable]
public class NewsItem : GUIControl
{
	public TitleBar title;
	public Label body;

	public Texture2D background;
	public Rect bgRect;
	public float bgAlpha;

	public NewsItem()
	{
		bgRect = new Rect(0,0,1,0.7f);
		bgAlpha = 1.0f;
	}
	
	//IO
	public override void Init()
	{
		//CALL BASE
		base.Init();

		globalControlList.Add( this );

		//CALL INIT
		title.Init();
		body.Init();

		//ADD CHILDREN
		AddChild( title );
		AddChild( body );
	}

	//DRAW
	public override void Draw()
	{
		if(!TheSkin) return;
		if(!activeSelf) return;

		UpdateAlignedPos();
		if(alignedPos.width==0 || alignedPos.height==0) return;
		drawnLastFrame = true;

		containsMouse = ContainsMouse();

		GUI.backgroundColor = new Color(bgColor.r,bgColor.g,bgColor.b,bgColor.a*alpha);
		GUI.contentColor = new Color(contentColor.r,contentColor.g,contentColor.b,contentColor.a*alpha);

		if(background)
		{
			// bgRect width and height scale the drawn area from its top-left corner, so the
			// default 1 by 0.7 on a 200 by 100 area gives a 200 by 70 image.
			Rect r = new Rect( alignedPos.x, alignedPos.y, alignedPos.width*bgRect.width, alignedPos.height*bgRect.height );
			float al = bgAlpha;
			Color c = GUI.color;
			c.a = al;
			GUI.color = c;

			GUI.DrawTexture(r, background, ScaleMode.ScaleAndCrop);
			
			// Alpha goes back to 1 so the children are drawn opaque.
			int aL = 1;
			c = GUI.color;
			c.a = aL;
			GUI.color = c;
		}

		DrawChildren();
	}
}
