using UnityEngine;

/// <summary>
/// Promotion tile: a background (bgTex tinted by bgTint), the item picture (itemTex), the title,
/// the coin and honor prices, a discount badge and the expiry text. The whole tile is one button;
/// a click runs the action with the tile, whose promoID, itemID, objectName and promoTag tell the
/// page which promotion was picked.
/// </summary>
[System.Serializable]
public class PromoItem : GUIControl
{
	public string itemTitle = string.Empty;
	public string coins = string.Empty;
	public string honors = string.Empty;
	public string discount = string.Empty;
	public string expiration = string.Empty;

	public Texture itemTex;
	public Color bgTint = Color.white;

	[System.NonSerialized]
	public PromoTags promoTag = PromoTags.None;

	[System.NonSerialized]
	public int promoID = -1;

	[System.NonSerialized]
	public int itemID = -1;

	[System.NonSerialized]
	public string objectName = string.Empty;

	protected GUIStyle titleStyle;
	protected GUIStyle textStyle;
	protected GUIStyle badgeStyle;
	protected GUIContent content;

	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);

		content = new GUIContent();

		titleStyle = new GUIStyle(TheSkin.label);
		if(font != null)
			titleStyle.font = font;
		titleStyle.alignment = TextAnchor.UpperCenter;
		titleStyle.wordWrap = true;
		titleStyle.fontStyle = fontStyle;
		titleStyle.richText = richText;
		titleStyle.padding = new RectOffset(4, 4, 4, 0);

		textStyle = new GUIStyle(titleStyle);
		textStyle.alignment = TextAnchor.MiddleLeft;
		textStyle.wordWrap = false;
		textStyle.fontStyle = FontStyle.Normal;
		textStyle.padding = new RectOffset(0, 0, 0, 0);

		badgeStyle = new GUIStyle(textStyle);
		badgeStyle.alignment = TextAnchor.MiddleCenter;
		badgeStyle.fontStyle = FontStyle.Bold;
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

		Rect r = alignedPos;
		float line = fontSize + 4 * screenRatio.y;

		// Background, brightened while the mouse is over the tile.
		if(bgTex != null)
		{
			Color tint = containsMouse ? Color.Lerp(bgTint, Color.white, 0.5f) : bgTint;
			GUI.color = new Color(tint.r, tint.g, tint.b, tint.a * alpha);
			GUI.DrawTexture(r, bgTex, bgScaleMode, alphaBlend);
		}

		// The picture fills the middle of the tile, between the title and the price row.
		if(itemTex != null)
		{
			GUI.color = new Color(1, 1, 1, alpha);
			Rect pic = new Rect(r.x + r.width * 0.1f, r.y + line * 2, r.width * 0.8f, r.height - line * 4);
			if(pic.height > 0)
				GUI.DrawTexture(pic, itemTex, ScaleMode.ScaleToFit, true);
		}

		GUI.color = Color.white;
		GUI.contentColor = new Color(contentColor.r, contentColor.g, contentColor.b, contentColor.a * alpha);

		titleStyle.fontSize = fontSize;
		textStyle.fontSize = fontSize;
		badgeStyle.fontSize = fontSize;

		// The tile is one button captioned with the title; the other texts are drawn over it.
		content.text = itemTitle;
		content.tooltip = tooltip;
		bool clicked = GoodButton(r, content, titleStyle);

		if(expiration != null && expiration != emptyString)
		{
			Rect exp = new Rect(r.x, r.y + line, r.width, line);
			badgeStyle.fontStyle = FontStyle.Normal;
			GUI.Label(exp, expiration, badgeStyle);
		}

		if(discount != null && discount != emptyString)
		{
			Rect badge = new Rect(r.xMax - line * 3, r.y + line * 2, line * 3, line);
			badgeStyle.fontStyle = FontStyle.Bold;
			GUI.color = new Color(0.8f, 0.1f, 0.1f, 0.9f * alpha);
			GUI.DrawTexture(badge, TheSkin.box.normal.background);
			GUI.color = Color.white;
			GUI.Label(badge, discount, badgeStyle);
		}

		// Price row: coin icon and price on the left half, honor icon and price on the right half.
		Rect price = new Rect(r.x + 4, r.yMax - line * 1.5f, line, line);
		if(coins != null && coins != emptyString)
		{
			GUI.color = new Color(1, 1, 1, alpha);
			if(CoinTex != null)
				GUI.DrawTexture(price, CoinTex, ScaleMode.ScaleToFit, true);
			GUI.Label(new Rect(price.xMax + 2, price.y, r.width * 0.5f - line - 6, line), coins, textStyle);
		}
		if(honors != null && honors != emptyString)
		{
			price.x = r.x + r.width * 0.5f;
			GUI.color = new Color(1, 1, 1, alpha);
			if(HonorTex != null)
				GUI.DrawTexture(price, HonorTex, ScaleMode.ScaleToFit, true);
			GUI.Label(new Rect(price.xMax + 2, price.y, r.width * 0.5f - line - 6, line), honors, textStyle);
		}

		GUI.color = Color.white;
		GUI.contentColor = Color.white;

		if(clicked && action != null)
			action.Call(new object[] { this });

		DrawChildren();
	}
}
