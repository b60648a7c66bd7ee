using UnityEngine;
using Boo.Lang;

/// <summary>
/// Paged view: the children are drawn in a scroll view that shows one page of pageCount at a time
/// (side by side when horizontal, else stacked), page curPage. contentArea is the part of the
/// control the pages fill, in fractions of it (x, y, right, bottom). With more than one page,
/// arrows at the edges (or the Left and Right keys) turn the page, wrapping around; "pageup" (back)
/// or "pagedown" (forward) is then kept in lastAction and the page action runs with the area.
/// </summary>
[System.Serializable]
public class PagingArea : GUIControl
{
	public Rect contentArea = new Rect(0, 0, 1, 1);
	public bool horizontal = true;

	/// <summary>
	/// Side of the page arrows, scaled with the screen height like font sizes.
	/// </summary>
	public int arrowSize = 24;

	[System.NonSerialized]
	public int curPage;

	[System.NonSerialized]
	public int pageCount;

	[System.NonSerialized]
	public Rect contentContainer;

	[System.NonSerialized]
	public Vector2 scrollPos;

	protected ICallable pageAction;

	protected GUIStyle leftArrowStyle;
	protected GUIStyle rightArrowStyle;

	public override void Init()
	{
		base.Init();
		globalControlList.Add(this);

		// The two arrows use the area's id plus 1 and 2.
		NextID += 2;

		// The arrows look like the ones of Setting, from the same skin slots.
		leftArrowStyle = new GUIStyle(TheSkin.customStyles[12]);
		rightArrowStyle = new GUIStyle(TheSkin.customStyles[11]);

		curPage = 0;
		scrollPos = Vector2.zero;
	}

	public virtual void SetPageAction(ICallable _action)
	{
		pageAction = _action;
	}

	public virtual void SetPageAction(System.Delegate _action)
	{
		SetPageAction(_action == null ? null : new WindowManager.Callable(_action));
	}

	/// <summary>
	/// Turns to page p, wrapping past either end; with no pages it stays on page 0. The page action
	/// does not run.
	/// </summary>
	public virtual void SetPage(int p)
	{
		if(pageCount <= 0)
			curPage = 0;
		else
			curPage = ((p % pageCount) + pageCount) % pageCount;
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

		GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
		GUI.contentColor = new Color(contentColor.r, contentColor.g, contentColor.b, contentColor.a * alpha);

		if(useBGTex && bgTex != null)
		{
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
			GUI.color = Color.white;
		}

		Rect r = Rect.MinMaxRect(alignedPos.x + contentArea.x * alignedPos.width, alignedPos.y + contentArea.y * alignedPos.height,
								alignedPos.x + contentArea.width * alignedPos.width, alignedPos.y + contentArea.height * alignedPos.height);

		// One page is the size of the content rectangle; the view scrolls to the current page.
		Rect page = new Rect(0, 0, r.width, r.height);
		int pages = Mathf.Max(1, pageCount);
		if(horizontal)
		{
			contentContainer = new Rect(0, 0, page.width * pages, page.height);
			scrollPos = new Vector2(curPage * page.width, 0);
		}
		else
		{
			contentContainer = new Rect(0, 0, page.width, page.height * pages);
			scrollPos = new Vector2(0, curPage * page.height);
		}

		GUI.BeginScrollView(r, scrollPos, contentContainer, GUIStyle.none, GUIStyle.none);

		if(children != null)
		{
			childCount = children.Count;
			for(int i = 0; i < childCount; i++)
			{
				children[i].SetClipping(page, scrollPos);
				children[i].Draw();
			}
		}

		GUI.EndScrollView();

		if(pageCount > 1)
		{
			myID = id;

			float size = arrowSize * screenRatio.y;
			Rect left, right;
			if(horizontal)
			{
				left = new Rect(alignedPos.x, r.center.y - size / 2, size, size);
				right = new Rect(alignedPos.xMax - size, r.center.y - size / 2, size, size);
			}
			else
			{
				left = new Rect(r.center.x - size / 2, alignedPos.y, size, size);
				right = new Rect(r.center.x - size / 2, alignedPos.yMax - size, size, size);
			}

			GUI.color = new Color(1, 1, 1, alpha);

			id = myID + 1;
			bool back = GoodButton(left, emptyString, leftArrowStyle);

			id = myID + 2;
			bool forward = GoodButton(right, emptyString, rightArrowStyle);

			id = myID;
			GUI.color = Color.white;

			// The Left and Right keys turn the page like the arrows, once per key release, as in
			// PromoArea.
			if(Event.current.type == EventType.KeyUp)
			{
				if(Event.current.keyCode == KeyCode.LeftArrow)
					back = true;
				else if(Event.current.keyCode == KeyCode.RightArrow)
					forward = true;
			}

			if(back)
				TurnPage(-1, "pageup");
			else if(forward)
				TurnPage(1, "pagedown");
		}

		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;
	}

	protected virtual void TurnPage(int step, string act)
	{
		SetPage(curPage + step);
		lastAction = act;

		if(pageAction != null)
			pageAction.Call(new object[] { this });
	}
}
