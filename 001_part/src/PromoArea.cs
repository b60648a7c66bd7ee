/*
 * Runs a paged carousel of promo items inside a scroll view, turned by two arrow buttons or the
 * arrow keys, and wraps past either end. Init adds every item as a child before the two arrows, so
 * the arrows are the last two children. Draw depends on that order to draw only the items inside
 * the scroll view and the arrows outside it. SetupItems lays the items out in a grid and runs on
 * every Draw as well as at Init. A page turn sets scrollPos from curPage and calls pageAction.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]

public class PromoArea : PagingArea
{
	public int itemsPerPage;
	public int itemsPerRow;

	public PromoItem[] promoItems;
	public float spacing;
	public float margin;

	public Button leftArrowButton;
	public Button rightArrowButton;

	/// <summary>
	/// Wraps a delegate as an ICallable so a method can serve as a button action. Call passes its
	/// first argument to the handler as the clicked Button.
	/// </summary>
	private class ArrowCallable : ICallable
	{
		private readonly System.Action<Button> handler;

		public ArrowCallable(System.Action<Button> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler((Button)args[0]);
			return null;
		}
	}

	public PromoArea()
	{
		itemsPerPage = 1;
		itemsPerRow = 1;
	}

	public override void Init()
	{
		base.Init();

		globalControlList.Add( this );

		for (int i=0; i<promoItems.Length; i++)
		{
			//CALL INIT
			promoItems[i].Init();
			//ADD CHILDREN
			AddChild( promoItems[i] );
		}
			
		leftArrowButton.Init();
		rightArrowButton.Init();
			
	   	leftArrowButton.SetAction( new ArrowCallable(OnArrowHit) );	
	   	rightArrowButton.SetAction( new ArrowCallable(OnArrowHit) );
	    
	   	AddChild( leftArrowButton );
	   	AddChild( rightArrowButton );

	   	leftArrowButton.activeSelf=true;
	   	rightArrowButton.activeSelf=true;
		
		SetupItems();
	}

	public override void Draw()
	{
		if(!TheSkin) return;
		if(!activeSelf) return;

		UpdateAlignedPos();

		if(alignedPos.width==0 || alignedPos.height==0) return;
		drawnLastFrame = true;		
		containsMouse = ContainsMouse();

		Rect r;
		GUI.backgroundColor = new Color(bgColor.r,bgColor.g,bgColor.b,bgColor.a*alpha);
		GUI.contentColor = new Color(contentColor.r,contentColor.g,contentColor.b,contentColor.a*alpha);

		if(useBGTex && bgTex!=null)
		{
			GUI.color = GUI.backgroundColor;
			GUI.DrawTexture(alignedPos,bgTex,bgScaleMode,alphaBlend);
			GUI.color = new Color(1,1,1,alpha);
		}	

		// contentArea holds fractional left, top, right and bottom edges. For example, (0.1, 0,
		// 0.9, 1) on a 500-wide area gives a 400-wide view that starts 50 in.
		r = Rect.MinMaxRect(alignedPos.x+contentArea.x*alignedPos.width, alignedPos.y+contentArea.y*alignedPos.height, 
								alignedPos.x+contentArea.width*alignedPos.width, alignedPos.y+contentArea.height*alignedPos.height);

		Rect irect = new Rect(0,0,r.width,r.height);
		// The content spans pageCount views side by side. Its width is then reset from
		// position.width after SetupItems.
		contentContainer = new Rect(0, 0, pageCount*irect.width, irect.height);
		
		SetupItems();
			
		contentContainer.width = position.width*pageCount;
		
		GUI.BeginScrollView( r, scrollPos, contentContainer,GUIStyle.none,GUIStyle.none );

		if(children!=null)
		{
			//dedicated time to move our "paged" items.
			
			childCount = children.Count;
			// The loop stops two short of the count so that the arrow buttons, added last in Init,
			// are left out of the scroll view.
			for (int i = 0; i < childCount-2; i++)
			{		
				children[i].SetClipping( irect, scrollPos );
				children[i].Draw();
			}
		}

		GUI.EndScrollView();
		
		leftArrowButton.Draw();
		rightArrowButton.Draw();

		GUI.backgroundColor = new Color(bgColor.r,bgColor.g,bgColor.b,bgColor.a*alpha);
		GUI.contentColor = new Color(contentColor.r,contentColor.g,contentColor.b,contentColor.a*alpha);

		// Releasing an arrow key turns the page exactly as clicking the matching button does.
		if (Event.current.type == EventType.KeyUp) {
			if (Event.current.keyCode == KeyCode.LeftArrow) {
				OnArrowHit(leftArrowButton);

			} else if (Event.current.keyCode == KeyCode.RightArrow) {
				OnArrowHit(rightArrowButton);

			}
	    }
	}

	//always apply arbitrary action
	public override void SetAction( ICallable _action)
	{
		base.SetAction(_action);
		// Only the first itemsPerPage promo items receive the action.
		for(int i=0;i<itemsPerPage;i++)
			promoItems[i].SetAction( _action );
	}

	protected virtual void SetupItems()
	{
		// This is integer division, so itemsPerPage 5 with itemsPerRow 2 gives 2 rows, and the
		// fifth item is never placed.
		int nRows = itemsPerPage/itemsPerRow;

		float offset = spacing;

		float cellWidth = 1.0f/(itemsPerRow);
		float cellHeight = 1.0f;

		Rect anchor = new Rect(0,0,cellWidth,cellHeight);
		int idx;

		for(int j=0; j<itemsPerRow; j++)
		{
			for(int i=0; i<nRows; i++)
			{	
				// Items are indexed row by row. screenAnchor.width is set to the cell's right
				// edge, so with itemsPerRow 2 column 1 spans 0.5 to 1.0.
				idx = i*itemsPerRow+j;
    			
				promoItems[idx].screenAnchor = anchor;
				promoItems[idx].screenAnchor.x = j*cellWidth;
				
				promoItems[idx].screenAnchor.width = (j+1)*cellWidth;
				
				promoItems[idx].position.x = offset;
				promoItems[idx].position.width = -offset;
			}
		}
	}

    protected virtual void OnArrowHit(Button b)
    {
	
    	// Buttons are told apart by id, which lets both arrows share one handler.
    	if(b.id==leftArrowButton.id)
    	{	
    		curPage-=1;
			// Stepping back from the first page wraps to the last.
			if (curPage < 0) curPage = pageCount-1;

			// The scroll offset is curPage times the pixel size of the visible content area.
			if(horizontal)	scrollPos.x = curPage*(contentArea.width-contentArea.x)*alignedPos.width;
			else			scrollPos.y = curPage*(contentArea.height-contentArea.y)*alignedPos.height;
					
			lastAction = "pageup";
			if(pageAction!=null) pageAction.Call(new object[]{this});
		}
		
    	else if(b.id==rightArrowButton.id)
    	{	
    		// The modulo wraps forward, so with pageCount 3 page 2 goes to page 0.
    		curPage = (curPage+1) % pageCount;	
			if(horizontal)	scrollPos.x = curPage*(contentArea.width-contentArea.x)*alignedPos.width;
			else			scrollPos.y = curPage*(contentArea.height-contentArea.y)*alignedPos.height;
							
			lastAction = "pagedown"; 
			if(pageAction!=null) pageAction.Call(new object[]{this});

		}
    }
}
