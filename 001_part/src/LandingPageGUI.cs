/*
 * Drives the lobby landing page: a character panel, a top bar and a right-hand promotions panel,
 * each held in a control group. Init initialises the controls, attaches them to their groups and
 * routes promo clicks and paging to this class. Show fetches the paged promo list and starts a
 * coroutine that re-reads the three featured promotions every refreshDelay seconds. On the same
 * interval, OnUpdate refreshes tile art and expiry countdowns, and it also handles drag-to-rotate
 * on the character. Promotion data comes from LandingPageViewController, and thumbnails that
 * arrive later are pushed in through the two OnPreviewLoaded overloads.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class LandingPageGUI : INavigable
{
	//moving substuff to separate classes.
	public LandingPageViewController controller;
	/// <summary>
	/// Used to switch the character preview on in Show and off in Hide, and to open a clicked
	/// promotion in the inventory view.
	/// </summary>
	public InventoryViewController invCtrl;
	
	//controls
	public Button characterButton;
	public Button backButton;
	public PromoArea promoArea;
	/// <summary>
	/// These three tiles are filled by GetFeaturedItems from the controller's featured1, featured2
	/// and featured4 promotions, in that order.
	/// </summary>
	public PromoItem featuredPromo;
	public PromoItem featuredBox;
	public PromoItem featuredBox2;
	public TitleBar promoTitle;
	public ProgressBar charLoad;


	//control groups
	public ControlGroup characterArea;
	public ControlGroup rightArea;
	public ControlGroup topArea;
	
	//test
	public Label dragTest;
	
	//textures
	public Texture coinTex;
	public Texture honorTex;
	public Texture xpTex;
	public Texture armorTex;
	public Texture storeTex;
	
	public Texture2D[] promoTextures;
	
	//layout parameters
	public float leftPercent = 0.4f;
	public float rightPercent = 0.6f;
	public float maxAspect = 1.45f;
	public int characterPixelWidth = 12;
	
	public Texture2D addItemTex;
	public Texture2D[] weaponTextures;
	public Texture2D[] gearTextures;
	public String[] gearSlotNames;
	public Texture2D promoBG;
	
	/// <summary>
	/// Set only by Init; until then OnDraw forces showGUI off and draws nothing.
	/// </summary>
	private bool isInit = false;
	/// <summary>
	/// Latches true on the first update after LobbyController reports a login; before that OnUpdate
	/// stops right after the skin check.
	/// </summary>
	private bool ready = false;
	private int curPromoPage = 0;
	private PromoItemType curPromoTypes;
	
	public enum PromoItemType
	{
		Item, Consumable, All
	}
	
	//------fancy shit
	private bool fadeIn;
	private bool fadeOut;
	private float fade;
	
	/// <summary>
	/// Seconds between each texture and expiry refresh in OnUpdate, and between passes of the
	/// UpdateInfo coroutine.
	/// </summary>
	public float refreshDelay = 0.5f;
	/// <summary>
	/// Time.time at which OnUpdate next refreshes tile visuals; Mathf.Infinity parks the refresh
	/// while the page is hidden.
	/// </summary>
	private float nextRefresh;
	/// <summary>
	/// The promotions currently shown in the featured tiles and the paged area, kept so OnUpdate
	/// can refresh their art and OnPromoButton can map a click back to its promotion.
	/// </summary>
	private Promotion curFPromo;
	private Promotion curFBox;
	private Promotion curFBox2;
	private Promotion[] curPromos;
	private bool useBestValue;
	/// <summary>
	/// Set by UpdateInfo when it starts, so Show does not launch a second refresh loop.
	/// </summary>
	private bool isRunningUI;
	/// <summary>
	/// True from the frame a drag on the character area begins until the left mouse button is
	/// released.
	/// </summary>
	private bool dragDown;
	private int lastGearTab = -1;
	/// <summary>
	/// Opacity of the full-screen black backdrop, eased toward 1 or 0 in OnUpdate.
	/// </summary>
	private float bgAlpha;
	
	/// <summary>
	/// Starts with the refresh parked and the right area on; linking controller.view here lets the
	/// controller call GetPromoItems after a value pack purchase.
	/// </summary>
	public override void OnStart()
	{
		fadeOut = true;
		nextRefresh = Mathf.Infinity;
		rightArea.activeSelf = true;

		controller.view = this;
	}
	
	public override void OnUpdate()
	{
		if (showGUI)
		{
			// OnDraw draws its backdrop from GUIControl.TheSkin, so without a skin the page is
			// hidden instead.
			if (GUIControl.TheSkin == null)
				showGUI = false;
		}
		
		// Nothing below runs until the player is logged in.
		if (!ready)
		{
			if (LobbyController.isLoggedIn)
				ready = true;
			return;
		}
	
		// Runs before the showGUI check, so group alpha is still applied on frames where the page
		// is hidden.
		SetFade(alpha);

		// Eases the backdrop at 3 units a second, so a full change from 0 to 1 takes about a third
		// of a second; it fades in only while the page is visible and no inventory screen is open.
		if (showGUI && NavMenuViewController.GetInventoryState() == InventoryState.None)
			bgAlpha = Mathf.MoveTowards(bgAlpha, 1, Time.deltaTime * 3);
		else
			bgAlpha = Mathf.MoveTowards(bgAlpha, 0, Time.deltaTime * 3);

		
		if (!showGUI)
			return;
			
		// The character area shows only while some inventory state is active; the landing state
		// None hides it.
		characterArea.activeSelf = NavMenuViewController.GetInventoryState() != InventoryState.None;

		//control button states/manipulate visuals
		if (Time.time > nextRefresh)
		{
			// Re-applies art and countdown text for each featured tile. A promotion's own image
			// becomes the background with no item icon; otherwise the generic promo background
			// carries the item's icon. An expiration of -1 means no end and leaves the text empty;
			// any other value is shown as time remaining from now.
			if (curFPromo != null)
			{
				if (curFPromo.image)
				{
					featuredPromo.bgTex = (Texture2D)curFPromo.image;
					featuredPromo.itemTex = null;
				}
				else
				{
					featuredPromo.bgTex = promoBG;
					featuredPromo.itemTex = curFPromo.item.image;
				}
				
				if (curFPromo.expiration == -1)
					featuredPromo.expiration = String.Empty;
				else
					featuredPromo.expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(curFPromo.expiration - Time.time);
			}

			if (curFBox != null)
			{
				if (curFBox.image)
				{
					featuredBox.bgTex = (Texture2D)curFBox.image;
					featuredBox.itemTex = null;
				}
				else
				{
					featuredBox.bgTex = promoBG;
					featuredBox.itemTex = curFBox.item.image;
				}
				
				if (curFBox.expiration == -1)
					featuredBox.expiration = String.Empty;
				else
					featuredBox.expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(curFBox.expiration - Time.time);
			}
			
			if (curFBox2 != null)
			{
				// Only this tile and the paged tiles get a tint: white over custom art, or a faint
				// orange at alpha 0.25 over the generic background.
				if (curFBox2.image)
				{
					featuredBox2.bgTex = (Texture2D)curFBox2.image;
					featuredBox2.itemTex = null;
					featuredBox2.bgTint = Color.white;
				}
				else
				{
					featuredBox2.bgTex = promoBG;
					featuredBox2.itemTex = curFBox2.item.image;
					featuredBox2.bgTint = new Color(1, 0.7f, 0.05f, 0.25f);
				}
				
				if (curFBox2.expiration == -1)
					featuredBox2.expiration = String.Empty;
				else
					featuredBox2.expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(curFBox2.expiration - Time.time);
			}
			
			// Paged tiles are matched to curPromos by index; a null entry leaves its tile showing
			// whatever it last had.
			if (curPromos != null && curPromos.Length > 0)
			{
				int offset = 0;
				for (int i = 0; i < curPromos.Length; i++)
				{
					if (curPromos[i] == null)
						continue;
					if (curPromos[i].image)
					{
						promoArea.promoItems[i + offset].bgTex = (Texture2D)curPromos[i].image;
						promoArea.promoItems[i + offset].itemTex = null;
						promoArea.promoItems[i + offset].bgTint = Color.white;
					}
					else
					{
						promoArea.promoItems[i + offset].bgTex = promoBG;
						promoArea.promoItems[i + offset].itemTex = curPromos[i].item.image;
						promoArea.promoItems[i + offset].bgTint = new Color(1, 0.7f, 0.05f, 0.25f);
					}
					
					if (curPromos[i].expiration == -1)
						promoArea.promoItems[i + offset].expiration = String.Empty;
					else
						promoArea.promoItems[i + offset].expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(curPromos[i].expiration - Time.time);
				}
			}
			
			// Schedules the next pass; Show and Hide also move this value.
			nextRefresh = Time.time + refreshDelay;
		}
		
		// A release ends a drag, and while dragging the character is rotated each frame. A new
		// drag starts only on a press over dragTest in the Inventory state.
		if (Input.GetMouseButtonUp(0))
			dragDown = false;
		
		else if (dragDown)
		{
			//this logic is called on the frame after the character begins rotating!
			if (NavMenuViewController.isCharacterVisible())
				CharacterGUI.theInstance.RotateCharacter();
		}
		else if (Input.GetMouseButtonDown(0) && characterArea.activeSelf && dragTest.containsMouse && NavMenuViewController.GetInventoryState() == InventoryState.Inventory)
		{
			// A press while any store, item or coin window is open ends this update without
			// starting a drag.
			if (WindowManager.IsWindowOpen() || WindowManager.IsItemWindowOpen() || WindowManager.IsCoinWindowOpen())
				return;

			dragDown = true;
		}
	}
	
	public override void OnDraw() 
	{
		if (!isInit)
		{
			showGUI = false;
			return;
		}
	
		if (!showGUI)
			return;

		
		// Tints the skin's box background black at bgAlpha to dim the whole screen behind the
		// page.
		GUI.color = new Color(0, 0, 0, bgAlpha);
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), GUIControl.TheSkin.box.normal.background);
		GUI.color = Color.white;
		

		
		// The back button is moved to the character button's position on every draw, so both
		// occupy the same spot.
		backButton.position = characterButton.position;
		
		
		topArea.Draw();
		
		
		
		characterArea.Draw();
		rightArea.Draw();
	}
	
	public override void Init()
	{
		// Each control is initialised and then attached as a child of the character or right
		// group. Clicks on all three featured tiles and on the paged area go to OnPromoButton, and
		// page changes go to OnPromoAreaPage.
		charLoad.Init();
		dragTest.Init();
		
		characterArea.Init();
		characterArea.AddChild(charLoad);
		
		promoArea.Init();
		promoArea.SetAction(OnPromoButton);
		promoArea.SetPageAction(OnPromoAreaPage);
		
		featuredPromo.Init();
		featuredBox.Init();
		featuredBox2.Init();
		featuredPromo.SetAction(OnPromoButton);
		featuredBox.SetAction(OnPromoButton);
		featuredBox2.SetAction(OnPromoButton);
		
		rightArea.Init();
		promoTitle.Init();
		
		rightArea.AddChild(featuredPromo);
		rightArea.AddChild(featuredBox);
		rightArea.AddChild(featuredBox2);
		rightArea.AddChild(promoArea);
		rightArea.AddChild(promoTitle);
		
		isInit = true;
		// The page stays hidden after Init until it is shown.
		showGUI = false;
	}
	
	public override void Enable() { enabled = true; }
	
	public override void Disable() { enabled = false; }
	
	public override bool IsOpen() { return showGUI; }
	
	public override void Show()
	{
		// The fade and the preview start on every Show, but the promo list depends on the
		// inventory state: it is fetched for the current page only in the landing state None, and
		// the right area is hidden otherwise.
		this.StartCoroutine(Fade(true));
		controller.OnShow();
		invCtrl.setPreviewRendering(true);
		
		promoTitle.text = controller.GetPromoAreaTitle();
		
		// The loop sets isRunningUI before its first wait, and nothing in this class clears it, so
		// only one UpdateInfo loop is ever started.
		if (!isRunningUI)
			this.StartCoroutine(UpdateInfo());
			
		if (NavMenuViewController.GetInventoryState() == InventoryState.None)
		{
			GetPromoItems(-1);
			// Delays the first visual refresh by refreshDelay after the fetch above.
			nextRefresh = Time.time + refreshDelay;
			rightArea.activeSelf = true;
		}
		else
			rightArea.activeSelf = false;
			
		// The top bar is hidden during a match.
		topArea.activeSelf = !NavMenuViewController.IsInMatch();
	}
	
	public override void Hide()
	{
		this.StartCoroutine(Fade(false));
		controller.OnHide();
		invCtrl.setPreviewRendering(false);
		// Parks the OnUpdate refresh until the next Show.
		nextRefresh = Mathf.Infinity;
	}
	
	public override void SetDefaultState()
	{
		characterButton.activeSelf = false;
		rightArea.activeSelf = true;
		topArea.activeSelf = true;
	}
	
	/// <summary>
	/// Every refreshDelay seconds, re-reads the featured promotions while the page is visible in
	/// the landing state None; it has no exit of its own because isRunningUI stays true.
	/// </summary>
	private IEnumerator UpdateInfo()
	{
		isRunningUI = true;
		while(isRunningUI)
		{
			if (showGUI && NavMenuViewController.GetInventoryState() == InventoryState.None)
				GetFeaturedItems();
			
			yield return new WaitForSeconds(refreshDelay);
		}
	}
	
	private void SetFade(float fade)
	{
		characterArea.Alpha(fade);
		rightArea.Alpha(fade);
		topArea.Alpha(fade);
	}
	
	/// <summary>
	/// Fills the paged promo tiles for a zero-based page; -1 keeps promoArea's current page. The
	/// controller returns up to itemsPerPage promotions for that window. The page count is a
	/// ceiling division: 7 promotions at 3 per page give 7/3 = 2, plus 1 for the remainder, so 3
	/// pages.
	/// </summary>
	public void GetPromoItems(int page) 
	{
		if (page == -1) page = promoArea.curPage;
		
		// With offset at 0, each tile index equals the promotion's position in the returned array.
		int offset = 0;
		
		Promotion promotion;
		
		curPromos = controller.GetPromoItems(page * promoArea.itemsPerPage + offset, promoArea.itemsPerPage - offset);
		
		promoArea.pageCount = controller.GetPromoCount() / promoArea.itemsPerPage;
		if (controller.GetPromoCount() % promoArea.itemsPerPage != 0)
			promoArea.pageCount++;

		int index;
		int i;
		for (i = 0; i < curPromos.Length; i++)
		{
			index = i + offset;
			promotion = curPromos[i];
		
			// A null slot hides its tile.
			if (promotion == null)
			{
				promoArea.promoItems[index].activeSelf = false;
				continue;
			}

			promoArea.promoItems[index].activeSelf = true;
			
			//for now, BEST VALUE item is grouped with the $$$ packages, but it's actually an IAP item, not an inventory item with .item
			if (promotion.tag.ToLower() == "featured3")	//item is actually the value pack reference to set infographic length
			{
				// The featured3 entry gets a fixed localised title, blank prices and the BestValue
				// tag, which OnPromoButton uses to open the coin purchase window.
				promoArea.promoItems[index].itemTitle = Language.getText("Store", "BEST VALUE PACKAGE");
				promoArea.promoItems[index].coins = String.Empty;
				promoArea.promoItems[index].honors = String.Empty;
				promoArea.promoItems[index].promoTag = PromoTags.BestValue;
			}
			else
			{
				// The "#,#" format groups thousands, so 1500 shows as "1,500", while a zero price
				// or honor cost gives an empty string rather than "0".
				promoArea.promoItems[index].itemTitle = promotion.item.title.ToUpper();
				promoArea.promoItems[index].coins = promotion.item.price.ToString("#,#");
				promoArea.promoItems[index].honors = promotion.item.honors.ToString("#,#");
				promoArea.promoItems[index].promoTag = PromoTags.Price;
			}
			
			promoArea.promoItems[index].promoID = promotion.id;
			promoArea.promoItems[index].itemID = promotion.item.id;
			promoArea.promoItems[index].objectName = promotion.item.objectName;
			
			// A discount fraction of 0.25 becomes "-25%"; zero discounts and the best-value entry
			// show no discount.
			if (promotion.discount == 0 || promotion.tag.ToLower() == "featured3")
				promoArea.promoItems[index].discount = String.Empty;
			else
				promoArea.promoItems[index].discount = String.Concat("-", Mathf.RoundToInt(promotion.discount * 100).ToString(), "%");
			
			if (promotion.expiration == -1)
				promoArea.promoItems[index].expiration = String.Empty;
			else
				promoArea.promoItems[index].expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(promotion.expiration - Time.time);
			
			if (promotion.image)
			{
				promoArea.promoItems[index].bgTex = (Texture2D)promotion.image;
				promoArea.promoItems[index].itemTex = null;
			}
			else
			{
				// A download is requested when the item has no thumbnail or only the generic item
				// image; the result comes back through OnPreviewLoaded.
				promoArea.promoItems[index].bgTex = promoBG;
				promoArea.promoItems[index].itemTex = promotion.item.image;
				
				if (!promotion.item.image || promotion.item.image == InventoryController.theInstance.genericItem.image)
					InventoryController.downloadThumb(promotion.item);
			}
		}
		
		// Hides tiles beyond the returned count: with 2 promotions on a 3-tile page, the third
		// tile is hidden.
		for (i = curPromos.Length + offset; i < promoArea.itemsPerPage; i++)
			promoArea.promoItems[i].activeSelf = false;
	}
	
	/// <summary>
	/// Receives a thumbnail for an item id. It stores the thumbnail on the first promotion whose
	/// item matches, then sets it on the first tile showing that item. Featured tiles are checked
	/// before the paged ones, so only one tile is updated per call.
	/// </summary>
	public override void OnPreviewLoaded(int id, Texture2D thumb)
	{
		//update promotion item list (the underlying data)
		Promotion promotion;
		int i;
		for (i = 0; i < PromoController.items.Length; i++)
		{
			promotion = PromoController.items[i];
			if (promotion != null && promotion.item != null && promotion.item.id == id)
			{
				promotion.item.image = thumb;
				break;
			}
		}
		
		//update each of the 3 featured promo box tiles currently on the landing page
		if (featuredPromo.itemID == id)
		{
			featuredPromo.itemTex = thumb;
		}
		else if (featuredBox.itemID == id)
		{
			featuredBox.itemTex = thumb;
		}
		else if (featuredBox2.itemID == id)
		{
			featuredBox2.itemTex = thumb;
		}
		
		//update each of the 3 promo item tiles currently on the landing page (if it's one of them...)
		else
		{
			for (i = 0; i < promoArea.promoItems.Length; i++)
			{
				if (promoArea.promoItems[i].itemID == id)
				{
					promoArea.promoItems[i].itemTex = thumb;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Works like the id overload, but matches on the item's objectName.
	/// </summary>
	public override void OnPreviewLoaded(String packageName, Texture2D thumb)
	{
		//update promotion item list (the underlying data)
		Promotion promotion;
		int i;
		for (i = 0; i < PromoController.items.Length; i++)
		{
			promotion = PromoController.items[i];
			if (promotion != null && promotion.item != null && promotion.item.objectName == packageName)
			{
				promotion.item.image = thumb;
				break;
			}
		}
		
		//update each of the 3 featured promo box tiles currently on the landing page
		if (featuredPromo.objectName == packageName)
		{
			featuredPromo.itemTex = thumb;
		}
		else if (featuredBox.objectName == packageName)
		{
			featuredBox.itemTex = thumb;
		}
		else if (featuredBox2.objectName == packageName)
		{
			featuredBox2.itemTex = thumb;
		}
		
		//update each of the 3 promo item tiles currently on the landing page (if it's one of them...)
		else
		{
			for (i = 0; i < promoArea.promoItems.Length; i++)
			{
				if (promoArea.promoItems[i].objectName == packageName)
				{
					promoArea.promoItems[i].itemTex = thumb;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Pulls the three featured promotions and copies title, prices, ids, discount, expiry and art
	/// into their tiles. Images follow the same rule as OnUpdate, and a missing or generic
	/// thumbnail triggers a download.
	/// </summary>
	private void GetFeaturedItems()
	{
		curFPromo = controller.GetFeaturedPromo();
		// A missing featured promotion hides its tile; the tile is shown again once it returns.
		featuredPromo.activeSelf = curFPromo != null;
		
		curFBox = controller.GetFeaturedBox();
		featuredBox.activeSelf = curFBox != null;
		
		curFBox2 = controller.GetFeaturedBox2();
		featuredBox2.activeSelf = curFBox2 != null;
		
		if (curFPromo != null)
		{
			featuredPromo.itemTitle = curFPromo.item.title.ToUpper();
			featuredPromo.coins = curFPromo.item.price.ToString("#,#");
			featuredPromo.honors = curFPromo.item.honors.ToString("#,#");
			
			featuredPromo.promoID = curFPromo.id;
			featuredPromo.itemID = curFPromo.item.id;
			featuredPromo.objectName = curFPromo.item.objectName;
			
			if (curFPromo.discount == 0)
				featuredPromo.discount = String.Empty;
			else
				featuredPromo.discount = String.Concat("-", Mathf.RoundToInt(curFPromo.discount * 100).ToString(), "%");
			
			if (curFPromo.expiration == -1)
				featuredPromo.expiration = String.Empty;
			else
				featuredPromo.expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(curFPromo.expiration - Time.time);
			featuredPromo.promoTag = PromoTags.Price;
			
			if (curFPromo.image)
			{
				featuredPromo.bgTex = (Texture2D)curFPromo.image;
				featuredPromo.itemTex = null;
			}
			else
			{
				featuredPromo.bgTex = promoBG;
				featuredPromo.itemTex = curFPromo.item.image;
				
				if (!curFPromo.item.image || curFPromo.item.image == InventoryController.theInstance.genericItem.image)
					InventoryController.downloadThumb(curFPromo.item);
			}
		}
		
		if (curFBox != null)
		{
			featuredBox.itemTitle = curFBox.item.title.ToUpper();
			featuredBox.coins = curFBox.item.price.ToString("#,#");
			// Unlike the other two featured tiles, this one always shows a blank honor price.
			featuredBox.honors = String.Empty;
			
			featuredBox.promoID = curFBox.id;
			featuredBox.itemID = curFBox.item.id;
			featuredBox.objectName = curFBox.item.objectName;
			
			if (curFBox.discount == 0)
				featuredBox.discount = String.Empty;
			else
				featuredBox.discount = String.Concat("-", Mathf.RoundToInt(curFBox.discount * 100).ToString(), "%");
			
			if (curFBox.expiration == -1)
				featuredBox.expiration = String.Empty;
			else
				featuredBox.expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(curFBox.expiration - Time.time);
			featuredBox.promoTag = PromoTags.Price;
			
			if (curFBox.image)
			{
				featuredBox.bgTex = (Texture2D)curFBox.image;
				featuredBox.itemTex = null;
			}
			else
			{
				featuredBox.bgTex = promoBG;
				featuredBox.itemTex = curFBox.item.image;
				
				if (!curFBox.item.image || curFBox.item.image == InventoryController.theInstance.genericItem.image)
					InventoryController.downloadThumb(curFBox.item);
			}
		}
		
		if (curFBox2 != null)
		{
			featuredBox2.itemTitle = curFBox2.item.title.ToUpper();
			featuredBox2.coins = curFBox2.item.price.ToString("#,#");
			featuredBox2.honors = curFBox2.item.honors.ToString("#,#");
			
			featuredBox2.promoID = curFBox2.id;
			featuredBox2.itemID = curFBox2.item.id;
			featuredBox2.objectName = curFBox2.item.objectName;
			
			if (curFBox2.discount == 0)
				featuredBox2.discount = String.Empty;
			else
				featuredBox2.discount = String.Concat("-", Mathf.RoundToInt(curFBox2.discount * 100).ToString(), "%");
			
			if (curFBox2.expiration == -1)
				featuredBox2.expiration = String.Empty;
			else
				featuredBox2.expiration = Language.getText("Store","Ends") + ": " + StoreManager.formatExpiration(curFBox2.expiration - Time.time);
			featuredBox2.promoTag = PromoTags.Price;
			
			if (curFBox2.image)
			{
				featuredBox2.bgTex = (Texture2D)curFBox2.image;
				featuredBox2.itemTex = null;
			}
			else
			{
				featuredBox2.bgTex = promoBG;
				featuredBox2.itemTex = curFBox2.item.image;
				
				if (!curFBox2.item.image || curFBox2.item.image == InventoryController.theInstance.genericItem.image)
					InventoryController.downloadThumb(curFBox2.item);
			}
		}
	}
	
	/// <summary>
	/// A page change reloads the tiles for the newly selected page.
	/// </summary>
	private void OnPromoAreaPage(PagingArea clicked)
	{
		LogMgr.Log(LogCategory.GUI, "paged a paging area! " + clicked.lastAction + " curpage " + clicked.curPage);
		GetPromoItems(clicked.curPage);
	}
	
	//i doubt we'll use this for landing page..
	private void OnPromoButton(PromoItem button)
	{
		// Resolves a clicked tile to its promotion. Featured tiles are matched by control id. The
		// best-value tile opens the coin window when the value pack is available. Other tiles are
		// matched by promoID against curPromos. With no match it logs and stops; a promotion
		// without an item is logged but is still opened in the inventory view by promotion id.
		Promotion promotion = null;
		if (button.id == featuredPromo.id)
			promotion = curFPromo;
		else if (button.id == featuredBox.id)
			promotion = curFBox;
		else if (button.id == featuredBox2.id)
			promotion = curFBox2;
		else 
		{
			if (button.promoTag == PromoTags.BestValue && controller.IsBestValueAvailable())	//best value item
			{
				
				// The chosen provider and price come back through OnBuyCoinsDialog.
				WindowManager.BuyCoinsWindow(OnBuyCoinsDialog);
				return;
			}

			for (int p = 0; p < curPromos.Length; p++)
			{
				if (curPromos[p] != null && curPromos[p].id == button.promoID)
				{
					LogMgr.LogWarning(LogCategory.GUI, "promo item id " + curPromos[p].id);
					promotion = curPromos[p];
					break;
				}
			}
		}
		
		if (promotion == null)
		{
			LogMgr.Log(LogCategory.GUI, "??");
			return;
		}
		
		if (promotion.item == null)
		{
			LogMgr.Log(LogCategory.GUI, "!?!");
		}
		
		invCtrl.view.NavigateTo(ItemType.Promotion, ItemWeaponType.NONE, promotion.id);
	}
	
	/// <summary>
	/// Passes the chosen provider and price index straight to the controller's coin purchase.
	/// </summary>
	public void OnBuyCoinsDialog(int provider, int selection)
	{
		controller.BuyCoins(provider, selection);
	}
	
	/// <summary>
	/// Shows or hides the loading bar. When shown, progress is read once per call, so a progress of
	/// 0.456 is displayed as "46%".
	/// </summary>
	public void SetCharacterLoadingVisible(bool b)
	{
		charLoad.activeSelf = b;
		if (charLoad.activeSelf)
		{
			charLoad.progress = controller.GetCharacterLoadProgress();
			charLoad.text = Mathf.RoundToInt(charLoad.progress * 100).ToString() + "%";
		}
	}
}
