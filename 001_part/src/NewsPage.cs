/*
 * A paged news panel that downloads a JSON list of news items at Awake, keeps the active ones and
 * fetches each item's image in the background. Once parsing is done, OnUpdate runs an automatic
 * cycle: the current item fades in, holds for stayTime seconds, fades out, and then the paging
 * area moves to the next page. Paging by hand stops that cycle until Show runs again. The link
 * button opens a confirmation window before the current item's URL is opened. Init builds the
 * control tree and routes the paging, button and draw callbacks back into this class, and nothing
 * is drawn until it has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/* 
 * This is a NewsItemPage \o/
 * Meant for News, Events, Sponsor banners, etc.
 */

[System.Serializable]
public class NewsPage : INavigable
{    
    public Label title;
    public Label newsBox;
    public PagingArea newsArea;    
	public NewsItem[] items;
	public Button linkButton;
	public CustomControl newsItem;
	
	protected bool isInit;	
	protected bool isFadingItems;	
	protected float newsAlpha;	
	protected float lastStayTime;
	
	protected bool up;
	protected float lerpSrc, lerpDst;
	protected float minWidth = 760;
	protected float maxWidth = 1920;
	
	public bool newsFade;
	public float newsFadeSpeed = 1.0f;	
	public float stayTime = 5.0f;
	
	protected float newsPercent = 0.65f; //percent of screen width 65%	
	public Texture2D defaultBackground;
	
	protected string[] linkURLs;
	protected bool linkWindowOpen = false;
	
	protected NewsInfo[] newsInfo;
	
	public override void Awake()
	{
		// Only the URL is built here. Parsing and the start of the fade cycle happen later, when
		// the download finishes.
		base.StartCoroutine(this.Load(FeatureManager.textURL + "news_eng.txt"));
	}
	
	public override void OnStart()
	{
		//Failed loads, set this in OnStart
		title.text = (Language.getText("Friends","News")).ToUpper();
	}
	
	public override void OnUpdate()
	{
		//Handle alpha for title/background
		title.Alpha(this.alpha);
		newsBox.Alpha(this.alpha);
		//Handle news fading
		if(newsFade && !linkWindowOpen)
		{
			// There are two states. While fading, the up flag picks the direction. While holding,
			// only the hold timer runs. With newsFadeSpeed 1 and stayTime 5, each item takes 1 s
			// to fade in, holds for 5 s and takes 1 s to fade out.
			if(isFadingItems)
			{
				if(up)
				{
					newsAlpha += Time.deltaTime * newsFadeSpeed;
					if(newsAlpha >= 1)
					{
						newsAlpha = 1;
						isFadingItems = false;
						lastStayTime = Time.time;
						up = false;
						
						//pause for an amount of time
					}
				}
				else
				{
					newsAlpha -= Time.deltaTime * newsFadeSpeed;
					
					// At zero, isFadingItems stays true and up flips, so the next page fades in on
					// the following frames without waiting for a hold.
					if(newsAlpha <= 0)
					{
						newsAlpha = 0;
						newsArea.SetPage(newsArea.curPage + 1);
						up = true;
					}
				}
			}
			else
			{
				//Pause for a few seconds
				if(Time.time > lastStayTime + stayTime)
				{
					isFadingItems = true;
					// Fading starts from full opacity with up still false, so the item fades out
					// first.
					newsAlpha = 1;
				}
			}
		}
		// The link button is hidden while the confirmation window is open, and the check above
		// freezes the fade cycle for that time.
		linkButton.activeSelf = !this.linkWindowOpen;
	}
	
	public override void OnDraw()
	{
		if(!showGUI || !isInit) return;		  
        title.Draw();
        newsBox.Draw();
	}
	
	public override void Init()
	{
		defaultBackground = FeatureManager.splashImage; //in case no textures are loaded
						
	    title.Init();
	    newsBox.Init();	    
	    newsArea.Init();		
		linkButton.Init();
		this.newsItem.Init();
	
	    // newsItem goes inside newsArea, and both newsArea and linkButton go inside newsBox.
	    newsArea.AddChild(this.newsItem);
	    newsBox.AddChild(newsArea);
	    newsBox.AddChild(linkButton);
		
	    isInit = true;
	    showGUI = false;		
		
		newsArea.SetPageAction(OnPage);
		linkButton.SetAction(OnButton);
		// The paging area's child control draws through DrawNewsArea.
		this.newsItem.drawCall = new WindowManager.Callable(this.DrawNewsArea);
	}
	
	#region Actions
	public override bool IsOpen()
	{
		return showGUI;
	}
	
	public override void Show()
	{
		this.StartCoroutine(Fade(true));
		newsFade = true;
		isFadingItems = false;		
						
		// The hold timer restarts here, so the current item stays for a full stayTime before the
		// first fade.
		lastStayTime = Time.time;
	}
	
	public override void Hide()
	{
		this.StartCoroutine(Fade(false));
        newsFade = false;        
        isFadingItems = false;
	}
    
    //Turn article off if paging manually
	public override void OnPage(PagingArea news)
	{
		newsFade = false;
		isFadingItems = false;
        newsAlpha = 1;       
        // An infinite stay time means the hold never ends, even if newsFade is turned on again.
        // Only Show puts a real time back.
        lastStayTime = Mathf.Infinity;     
        
        int page;
        if(news.lastAction == "pageup")
        {
        	page = (news.curPage + 1) % (news.pageCount);
        }
        else
        {
        	// Adding pageCount before the modulo keeps the result non-negative. For example, with
        	// curPage 0 and 4 pages, the result is 3.
        	page = (news.curPage + news.pageCount - 1) % (news.pageCount);
        }
	}
	
	public override void OnButton(GUIControl button)
	{
		if(button.id == linkButton.id && !linkWindowOpen)
		{
			if(!WindowManager.AnyWindowOpen)
			{
				if(newsInfo != null)
				{
					// The confirmation is offered only when the current item has a non-empty url.
					if(newsInfo[newsArea.curPage].url != string.Empty)
					{
						
						linkWindowOpen = true;
						WindowManager.MakeWindow(new WindowData("Open External URL", "This will take you to the Rocketeer website. Are you sure?", "CANCEL", "CONFIRM"), OnLinkResponse);	
					}
				}
			}
		}
	}
	
	public override void OnLinkResponse(int button)
	{
		// Any button result other than -1 opens the URL. In the web player it goes through the
		// page's openURL script function.
		if(button != -1)
		{
			// ok pressed
			
			if(Application.isWebPlayer)
				Application.ExternalCall("openURL", newsInfo[newsArea.curPage].url);
			else
				Application.OpenURL(newsInfo[newsArea.curPage].url);					
			
		}
		linkWindowOpen = false;
	}
	
	//custom control that draws the pagearea of news.	
	public override void DrawNewsArea()
	{		
		if(newsInfo == null || newsInfo.Length == 0) return;
		
		Rect r = this.newsItem.GetAlignedPos();
		// The item is placed at its page offset, one rect width per page.
		r.x = r.width * newsArea.curPage;
		
		NewsInfo newsItem = newsInfo[newsArea.curPage];

		// The shared label style is changed below, so its settings are saved first and put back at
		// the end.
		int fontsize = GUIControl.TheSkin.label.fontSize;		
		TextAnchor anchor = GUIControl.TheSkin.label.alignment;
		int contentOffset = (int)GUIControl.TheSkin.label.contentOffset.x;
		bool wrap = GUIControl.TheSkin.label.wordWrap;

		GUIControl.TheSkin.label.fontSize = (int)(18 * GUIControl.screenRatio.y);				
				
		// The image fills the top 75% of the rect. It fades with both the cycle alpha and the
		// control's own alpha.
		GUI.color = new Color(1,1,1,(this.newsAlpha) * this.newsItem.alpha);
		GUI.DrawTexture(new Rect(r.x, r.y, r.width, r.height * .75f), newsItem.image, ScaleMode.ScaleAndCrop);
		
		// The title bar is dark and about two-thirds opaque (172 of 255). It follows only the
		// control's alpha, not the cycle alpha.
		GUI.color = new Color32(18,18,18,(byte)(172 * this.newsItem.alpha));
		GUIControl.TheSkin.label.alignment = TextAnchor.MiddleLeft;
		
		int hoffset = 5;
		Vector2 offset = GUIControl.TheSkin.label.contentOffset;
		offset.x = hoffset;
		GUIControl.TheSkin.label.contentOffset = offset;
		GUI.DrawTexture(new Rect(r.x, r.y, r.width, r.height * .07f), GUIControl.TheSkin.box.normal.background);
		GUI.color = new Color(1,1,1,(this.newsAlpha) * this.newsItem.alpha);
		GUI.Label(new Rect(r.x, r.y, r.width, r.height * .07f), newsItem.title, GUIControl.TheSkin.label);
		GUI.backgroundColor = Color.white;
		
		offset = GUIControl.TheSkin.label.contentOffset;
		offset.x = contentOffset;
		GUIControl.TheSkin.label.contentOffset = offset;
		GUIControl.TheSkin.label.alignment = TextAnchor.UpperLeft;
		GUIControl.TheSkin.label.fontSize = (int)(12 * GUIControl.screenRatio.y);
		GUIControl.TheSkin.label.wordWrap = true;
		// The body fills the bottom 25% with word-wrapped text. Its font is scaled like the
		// title's: a vertical ratio of 1.5 gives 18 for the body and 27 for the title.
		GUI.Label(new Rect(r.x, r.y + r.height * .75f, r.width, r.height * .25f), newsItem.body, GUIControl.TheSkin.label);
		
		GUIControl.TheSkin.label.fontSize = fontsize;
		GUIControl.TheSkin.label.alignment = anchor;
		GUIControl.TheSkin.label.wordWrap = wrap;
	}
	#endregion
	#region News Loading

	public override IEnumerator Load(string url)
    {
        WWW w = new WWW(url);
        yield return w;

		// If the download fails, the error is logged and newsInfo stays null, so the news area
		// draws nothing.
		if(!string.IsNullOrEmpty(w.error))
		{
			LogMgr.LogError(LogCategory.GUI, "<color=red>Error getting news items</color>: " + w.error);
			yield break;
		}			

		Parse(w.text);                
    }

    public override void Parse(string json)
    {
        var data = MiniJSON2.Json.Deserialize(json) as Dictionary<string, object>;
		
		string version = data["version"] as string;
		string language = data["language"] as string;
		List<object> jsonData = data["newsitems"] as List<object>;
		
		Dictionary<string, object> jsonItem;
		string imageURL = null;
		
		linkURLs = new string[jsonData.Count];
		List<NewsInfo> files = new List<NewsInfo>();
		NewsInfo item = null;

		for(int i = 0; i < jsonData.Count; ++i)
		{
			jsonItem = jsonData[i] as Dictionary<string, object>;
			// Items without an active key are skipped. Only a boolean false also skips an item;
			// any other value counts as active.
			if(!jsonItem.ContainsKey("active") || Equals(jsonItem["active"], false))
			{
				continue;
			}
			item = new NewsInfo();
			// Active items must carry id, title, body, url and image keys.
			item.id = int.Parse(jsonItem["id"].ToString());
			item.title = jsonItem["title"].ToString();
			item.body = jsonItem["body"].ToString();
			item.image = defaultBackground;
			item.url = jsonItem["url"].ToString();
			files.Add(item);
			
			imageURL = jsonItem["image"].ToString();
			if(!string.IsNullOrEmpty(imageURL))
			{
				if(!imageURL.Contains("http://") && !imageURL.Contains("HTTP://") && !imageURL.Contains("https://"))
					imageURL = "http://" + imageURL;

				if(DynamicAssetController.IsSecurePath())
					imageURL = DynamicAssetController.GetSecureURL(imageURL);
												
				// The coroutine stops at its download before newsInfo is assigned below, so the
				// array exists by the time it resumes.
				StartCoroutine(this.LoadImage(item.id, imageURL));			
			}
		}
        newsInfo = files.ToArray();       
        newsArea.pageCount = newsInfo.Length;

        newsAlpha = 0;
        // These flags make the first parsed item fade in from zero right away.
        isFadingItems = true;
        up = true;
    }

	public override IEnumerator LoadImage(int index, string url)
	{		
		WWW w = new WWW(url);
		
		yield return w;	
		
		if(!string.IsNullOrEmpty(w.error))
			LogMgr.LogError(LogCategory.GUI, "<color=red>Error getting news background</color>: " + w.error); 
		else
		{
			if(w.texture)
			{	
				for(int i = 0; i < newsInfo.Length; ++i)
				{
					// Items are matched by their id rather than by array position. Every item with
					// that id gets the texture.
					if(newsInfo[i].id != index) continue;
					newsInfo[i].image = w.texture;
				}
			}
		}
	}
	
	#endregion
}
