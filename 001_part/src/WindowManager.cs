/*
 * Runs one manager that drives a set of modal IMGUI windows: a message dialog with one or two
 * buttons, one item window reused for buying, selling, unlocking, upgrading and opening boxes, a
 * coin-package window, a terms-of-service window, a reward window and a controls overlay. Static
 * entry points refuse to open a window when a conflicting one is already open; otherwise they fill
 * the controls, set that window's open flag, reset alpha to 0 and clear fadeOut. OnUpdate fades
 * alpha toward 1 while nothing is closing; when fadeOut is set it fades alpha to 0 and then clears
 * one open flag, picked in a fixed priority order. OnDraw routes mouse and key events to the
 * window on top and draws every open window as a stacked layer. Button presses reach the handlers
 * through Callable wrappers, and results go back to callers through the stored ICallable
 * callbacks; OnStart must run Init before any window opens, because Init builds the control tree
 * those handlers rely on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WindowManager : MonoBehaviour
{
	[System.NonSerialized]
	protected static WindowManager instance;
	
	// This class controls the relatively generic pop-up dialogs, such as item purchasing and microtransactions sequence.
	
	public WindowManViewController controller;
	
	public Window window;
	
	public Button leftButton;
	public Button centerButton;
	public Button rightButton;
	

	public Window itemWindow;
	
	public TabbedArea method;
	public Label methodUnderline;
	public Label quanLabel;
	public TextField customQuantity;
	public CustomControl quantityField;
	public Label selectionFrame;
	public Button duration1;
	public Button duration2;
	public Button coins;
	public Button honor;
	public Label coinsIcon;
	public Label honorIcon;
	public Label durLabel;
	public Label selectCurrencyLabel;
	
	public Label durationLabel;
	public Label durationTotal;
	public Label currencyLabel;
	public Label priceLabel;
	public Label priceTotal;
	public Label priceUnderline;
	public Label tierLabel;
	public Label tierInfo;
	
	public Button cancelButton;
	public Button confirmButton;
	public Button openAllButton;
	
	public Label luckLabel;
	public Label winText;
	public CustomControl dummyWinning;
	public ItemListing itemWinnings;
	public Label boxBackground;
	
	public int boxCount;

	public Window coinWindow;
	
	public Label bankLabel;
	public Label coinsLabel;
	
	public Dropdown providerChoice;
	public Label flagIcon;
	public TabbedArea providers;
	public TabbedArea flags;
	
	public Button coinCancel;
	public Button coinBuy;
	
	public CoinOption[] options;
	public Button choice;
	
	public Label boxLabel;
	public Label cost;
	public Label save;


	public Window tosWindow;
	public Button acceptButton;
	public Button closeButton;
	public Label scrollDummy;
	
	public Window rewardWindow;
	public Button rewardCloseButton;
	public CustomControl rewardContent;
	
	public string okText = "OK";
	public string cancelText = "Cancel";
	public string closeText = "Close";
	
	public int tosSize = 10;
	
	public string[] amounts;
	public string[] costs;
	public string[] savings;
	
	public Color savingColor;
	
	protected bool isWindowOpen = false;
	protected bool isItemWindowOpen = false;
	protected bool isCoinsWindowOpen = false;
	protected bool isTosWindowOpen = false;
	protected bool isCreditCardWindowOpen = false;
	
	protected bool controlsOpen = false;
	
	protected bool isRewardWindowOpen = false;
	
	protected bool showAcceptButton = false;
	
	// for coin window stuff
	public int provider = 0;
	public int coinSelection;
	
	protected Boo.Lang.ICallable theCallback = null;
	protected Boo.Lang.ICallable itemWindowCallback = null;
	protected Boo.Lang.ICallable coinWindowCallback = null;
	protected Boo.Lang.ICallable tosWindowCallback = null;
	
	protected WindowData curData;
	
	protected ItemReference itemRef;
	
	protected Hashtable extraInfo;
	
	protected int arenaID;
	
	protected string quantityText;
	protected string quanString;
	protected int goodQuantity;
	protected int maxQuantity;
	
	protected int bsud; // buy/sell/details
	
	protected int baseCoinCost;
	protected int baseHonorCost;
	protected int baseItemExpiration;
	
	protected int purchaseMethod;
	
	protected float upgradeCheckDelay = 0.5f;	// how often to ping for upgrade
	protected float nextUpgradeCheck = 0.0f;
	
	protected float nextPositionAdjustTime;
	
	protected int buyTab = 0, rentTab = 0;
	
	protected ItemReference[] wonItems;
	
	protected List<Window> openWindows = new List<Window>();
	
	[System.NonSerialized]
	public static int defaultPayOption = 0; // 0 == coins, 1 == honor
	[System.NonSerialized]
	public static int defaultSelectedItem = 0;
	
	[System.NonSerialized]
	public static float alpha;
	
	public Vector2 baseControlTexSize;
	
	public Texture2D controlsTex;
	
	private bool fadeOut = false;
	
	private bool fadeBoth = false;
	
	private string tosText;
	private string tosPart1;
	private string tosPart2;
	
	private Vector2 tosScroll;
	private GUIStyle tosStyle;
	
	[System.NonSerialized]
	public static bool AnyWindowOpen = false;
	
	private int coinsWon = 0, honorsWon = 0, xpWon = 0;
	private string tooltip1, tooltip2;
	
	private int rewardType;
	private string rewardString;
	private string rewardInfo;
	private string rewardAwarded;
	private string rewardCoins;
	private string rewardHonors;
	private string rewardXP;
	private ItemReference rewardItem;
	
	private GUIStyle rewardStyle;
	
	private string luckString;
	private string guaranteeString;
	
	private GUIStyle quantityStyle;
	
	public Texture2D[] providerIcons;

	/// <summary>
	/// Adapts a C# delegate to the ICallable interface the GUI controls use for actions and draw
	/// calls. Call pads or trims the argument array to the target's parameter count. Missing
	/// trailing arguments stay null, and extra arguments are dropped, so a parameterless method
	/// such as CheckDrawCHX can serve as a draw call whatever the control passes to it.
	/// </summary>
	public class Callable : Boo.Lang.ICallable
	{
		private readonly System.Delegate target;
		
		public Callable(System.Delegate target)
		{
			this.target = target;
		}
		
		public object Call(object[] args)
		{
			// The target's parameter list sets both how many arguments are copied and which types
			// they are converted to. For example, a two-element argument array passed to the
			// one-parameter OnItemButton is trimmed to its first element.
			System.Reflection.ParameterInfo[] ps = target.Method.GetParameters();
			int count = ps.Length;
			object[] used = new object[count];
			if(args != null)
				System.Array.Copy(args, used, System.Math.Min(count, args.Length));
			// A simple value of another type is converted as the script runtime did, so a bool
			// flag passed for an int option arrives as 1 or 0.
			for(int i = 0; i < count; i++)
				if(used[i] is System.IConvertible && ps[i].ParameterType.IsPrimitive && !ps[i].ParameterType.IsInstanceOfType(used[i]))
					used[i] = System.Convert.ChangeType(used[i], ps[i].ParameterType);
			// DynamicInvoke wraps any exception thrown inside the target in a
			// TargetInvocationException, so callers of Call see that wrapper type rather than the
			// original exception.
			return target.DynamicInvoke(used);
		}
	}

	/// <summary>
	/// Color is a struct, so the parameter is a copy; only that copy's alpha changes.
	/// DrawRewardInfo uses this to fade tinted text along with the window.
	/// </summary>
	private static Color WithAlpha(Color c, float a)
	{
		c.a = a;
		return c;
	}

	/// <summary>
	/// The first manager to wake becomes the static instance, and any later one destroys its own
	/// GameObject, so the static API works against a single object. Apart from IsRewardWindowOpen,
	/// the static methods use instance without checking it, so they must not be called before this
	/// has run.
	/// </summary>
	public virtual void Awake () 
	{
		if (instance) 
		{
			LogMgr.Log (LogCategory.Important,"too many WindowManagers!");
			Destroy(this.gameObject);
		} 
		else 
		{
			instance=this;
			theCallback = null;
		}
	}

	/// <summary>
	/// Init builds and wires the control hierarchy. SetupLocalization then swaps the serialized
	/// English button texts for uppercase translated strings.
	/// </summary>
	public virtual void OnStart()
	{
		Init();
		
		SetupLocalization();
	}

	/// <summary>
	/// Runs once per frame. It caches the combined open state in the static AnyWindowOpen, which
	/// OnDraw and ShowControls read instead of recomputing it.
	/// </summary>
	public virtual void OnUpdate()
	{
		AnyWindowOpen = IsAnyWindowOpen();
		
		if(isItemWindowOpen)
		{
			// For an upgrade window (bsud 3) CheckUpgrade is polled once every upgradeCheckDelay
			// seconds; at 0.5 that is about twice a second. This refreshes the tier and price, and
			// re-shows the confirm button after an upgrade request.
			switch (bsud)
			{
				case 3:
					if(Time.time > nextUpgradeCheck)
					{
						nextUpgradeCheck = Time.time + upgradeCheckDelay;
					
						CheckUpgrade();
					}
					break;
				default: // do nothing
					break;
			}
		}
		
		// While the coin window is open, every option copies xOffset and baseFontSize from option
		// 0 every half second, reusing upgradeCheckDelay as the interval. This keeps all the
		// packages aligned to the first one.
		if(isCoinsWindowOpen && Time.time > nextPositionAdjustTime)
		{
			for (int i = 1; i < options.Length; i++)
			{
				options[i].xOffset = options[0].xOffset;
				options[i].baseFontSize = options[0].baseFontSize;
			}
			
			nextPositionAdjustTime = Time.time + upgradeCheckDelay;
		}		
				
		
		if(AnyWindowOpen)
		{
			// Alpha drops by 3 per second, so a full fade-out takes about a third of a second.
			// When alpha reaches zero, only the first open window in the order message, reward,
			// coins, item, terms, controls is closed. Any window still open underneath starts
			// fading back in on the next frame.
			if(fadeOut)
			{
				alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime * 3);
				
				if (alpha == 0)
				{
					SetFadeOut(false);
					
					if(isWindowOpen)
					{
						isWindowOpen = false;
						
						// The message dialog may have been sitting over the item or coin window.
						// Snapping alpha back to 1 makes the window underneath reappear at once
						// instead of fading in again.
						if(isItemWindowOpen || isCoinsWindowOpen)
							alpha = 1;
						
						// fadeBoth chains a second fade-out, so the window under the message
						// closes too; OnConfirmBSU sets it after a confirmation dialog.
						if(fadeBoth)
						{
							fadeBoth = false;
							 
							SetFadeOut(true);
						} 
					}
					else if(isRewardWindowOpen)
					{
						isRewardWindowOpen = false;
						
						if(isItemWindowOpen)
							alpha = 1;
					}
					else if(isCoinsWindowOpen)
					{
						isCoinsWindowOpen = false;
						
						if(isItemWindowOpen)
							alpha = 1;
					}
					else if(isItemWindowOpen)
						isItemWindowOpen = false;
					else if(isTosWindowOpen)
					{
						isTosWindowOpen = false;
					}
					else if (controlsOpen)
						controlsOpen = false;
				}
			}
			else
			{
				// Without a pending fade-out, alpha climbs toward 1 at the same rate. Because
				// every window opens with alpha 0, this produces the fade-in.
				alpha = Mathf.MoveTowards(alpha, 1, Time.deltaTime * 3);
			}
		}
	}

	/// <summary>
	/// IMGUI callback that can run several times per frame, once for each event type. It does
	/// nothing until the skin exists and some window is open.
	/// </summary>
	public virtual void OnDraw()
	{
		if(!GUIControl.TheSkin)
			return;
		
		if(!AnyWindowOpen)
			return;
		
		
		GUI.enabled = true;
				
		// A mouse press outside the window on top dismisses that window as if it had been
		// cancelled (a null button). The event is consumed so that controls underneath do not
		// react to the same click. Only the first open window in the chain is tested, starting
		// with the message dialog; the controls overlay closes on any press.
		bool release = Event.current.type == EventType.MouseDown;
		bool keyDown = Event.current.type == EventType.KeyDown;
		
		KeyCode kc = Event.current.keyCode;
		
		if(release)
		{

			if(isWindowOpen)
			{
				if(!window.containsMouse)
				{
					GUIControl.UseCurrentEvent ();
					OnButton(null);
				}
			}
			else if(isRewardWindowOpen)
			{
				if(!rewardWindow.containsMouse)
				{
					GUIControl.UseCurrentEvent ();
					OnRewardButton();
				}
			}
			else if(isCoinsWindowOpen)
			{
				if(!coinWindow.containsMouse)
				{
					GUIControl.UseCurrentEvent ();
					OnCoinButton(null);
				}
			}
			else if(isItemWindowOpen)
			{
				if(!itemWindow.containsMouse)
				{
					GUIControl.UseCurrentEvent ();// should eat the press
					OnItemButton(null);
				}
			}
			else if(isTosWindowOpen)
			{
				if(!tosWindow.containsMouse)
				{
					GUIControl.UseCurrentEvent ();
					OnTosButton(null);
				}
			}
			else if (controlsOpen)
			{
				GUIControl.UseCurrentEvent ();
				closeControls();
			}
		}
		else if (keyDown)
		{
			// Escape cancels the window on top. Here the reward window is checked before the
			// message dialog, the reverse of the mouse order, and the controls overlay is not
			// handled by Escape at all.
			if (kc == KeyCode.Escape) 
			{
				if(isRewardWindowOpen)
					OnRewardButton();
				else if(isWindowOpen)
					OnButton(null);
				else if(isCoinsWindowOpen)
					OnCoinButton(null);
				else if(isItemWindowOpen)
					OnItemButton(null);
				else if(isTosWindowOpen)
					OnTosButton(null);
			}
			else if(kc == KeyCode.Return || kc == KeyCode.KeypadEnter)
			{
				// enter or kp enter
				
				if(isWindowOpen)
				{
					// Enter confirms only a single-button dialog. With two buttons the center
					// button is hidden, so Enter has no effect.
					if(centerButton.activeSelf)
					{
						GUIControl.UseCurrentEvent ();
						OnButton(null);
					}
				}
			}
		}
		else
		{
			// On layout and repaint passes, while the field that DrawQuantityField names "cquan"
			// has focus, the typed text is cleaned on every pass: non-digits are removed,
			// unparsable or empty text becomes 1, and the result is clamped to 1..maxQuantity. For
			// example, "12a" with maxQuantity 5 becomes "12", then 12, then shows as "5".
			// int.TryParse also fails on overflow, so a very long digit string resets to 1.
			string s = GUI.GetNameOfFocusedControl();
			
			if(s == "cquan")
			{
				// numeric format
				quantityText = System.Text.RegularExpressions.Regex.Replace(quantityText, "[^0-9]", string.Empty);
				quanString = quantityText;
				if(!int.TryParse (quanString, out goodQuantity))
					goodQuantity = 1;
				
				goodQuantity = Mathf.Clamp(goodQuantity, 1, maxQuantity);
				
				quantityText = goodQuantity.ToString ();
				
				// The shown duration scales with the quantity. For example, two copies of an item
				// with a 3600-second expiration format as 7200 seconds.
				if(durationLabel.activeSelf)
					durationTotal.text = InventoryViewController.instance.formatExpirationLong(baseItemExpiration * goodQuantity);
				
				// The custom "#,#" format writes 12000 as "12,000" (using the culture's group
				// separator) and writes 0 as an empty string; a cost of -1 shows as "-1".
				if(purchaseMethod == 0)
				{
					currencyLabel.tex = GUIControl.CoinTex;
					priceTotal.text = (goodQuantity * baseCoinCost).ToString ("#,#");
				}
				else
				{
					currencyLabel.tex = GUIControl.HonorTex;
					priceTotal.text = (goodQuantity * baseHonorCost).ToString ("#,#");
				}
			}
		}
		
		// Each open window draws a full-screen dimming box in skin custom style 14. Its opacity is
		// half of the current alpha, so the dimming fades in and out with the window.
		GUI.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.5f * alpha);
		
		if(isItemWindowOpen)
		{
			// When another window is over the item window, the item window is drawn at full
			// opacity and fixed dimming, so only the window on top fades.
			if(isWindowOpen || isRewardWindowOpen || isCoinsWindowOpen)
			{
				GUI.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.5f);
				itemWindow.Alpha (1);
			}
			else
			{
				GUI.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.5f * alpha);
				itemWindow.Alpha (alpha);
			}
			
			GUI.Box(new Rect(0,0,Screen.width, Screen.height), "", GUIControl.TheSkin.customStyles [14]);
			itemWindow.Draw ();
		}
		
		if(isCoinsWindowOpen)
		{
			if(isWindowOpen)
			{
				GUI.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.5f);
				coinWindow.Alpha (1);
			}
			else
			{
				GUI.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.5f * alpha);
				coinWindow.Alpha(alpha);
			}
			GUI.Box(new Rect(0,0,Screen.width, Screen.height), "", GUIControl.TheSkin.customStyles [14]);
			coinWindow.Draw ();
		}
		
		// A message over the coin or item window darkens only that window's rectangle rather than
		// the whole screen, because the window below already drew a full-screen dim.
		if(isWindowOpen)
		{
			if(isCoinsWindowOpen)
			{
				GUI.backgroundColor = new Color(0.3f, 0.3f, 0.3f, 0.6f * alpha);
				GUI.Box (coinWindow.GetAlignedPos (), "", GUIControl.TheSkin.customStyles [14]);				
			}
			else if(isItemWindowOpen)
			{
				GUI.backgroundColor = new Color(0.3f, 0.3f, 0.3f, 0.6f * alpha);
				GUI.Box (itemWindow.GetAlignedPos (), "", GUIControl.TheSkin.customStyles [14]);					
			}
			else
			{
				GUI.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.5f * alpha);
				GUI.Box(new Rect(0,0,Screen.width, Screen.height), "", GUIControl.TheSkin.customStyles [14]);
			}
			window.Alpha (alpha);
			window.Draw ();
		}
		
		
		// The terms text is drawn with GUILayout inside the window's content container, resized to
		// scrollDummy's size and inset 5 pixels at top and bottom. The text is split into two
		// labels when it loads, and the negative space pulls the second label up against the
		// first. The previous skin is put back afterwards, so later controls are not drawn with
		// TheSkin.
		if(isTosWindowOpen)
		{
			tosWindow.Alpha (alpha);
			tosWindow.Draw ();
			
			Rect r = tosWindow.GetContentContainer();
			Rect dum = scrollDummy.GetAlignedPos();
			
			r.size = dum.size;
			
			r.yMin += 5;
			r.yMax -= 5;
			
			tosStyle.fontSize = (int)(tosSize * GUIControl.screenRatio.y);
			GUISkin old = GUI.skin;
			GUI.skin = GUIControl.TheSkin;
			
			GUILayout.BeginArea(r);
				tosScroll = GUILayout.BeginScrollView(tosScroll);
					GUILayout.Label(tosPart1,tosStyle);
					GUILayout.Space(-5);
					GUILayout.Label(tosPart2,tosStyle);
				GUILayout.EndScrollView();
			GUILayout.EndArea();
			GUI.skin = old;
			
		}
		
		if(controlsOpen)
		{
			// The controls image is drawn at twice its base size scaled by the horizontal screen
			// ratio, centered horizontally, with its top at 5% of the screen height. For example,
			// a base size of 200x100 at ratio 1.5 gives printSize 300x150 and a 600x300 rectangle
			// starting 300 pixels left of center.
			Vector2 printSize = baseControlTexSize * GUIControl.screenRatio.x;
			Rect r = new Rect(GUIControl.halfScreen.x - printSize.x, GUIControl.halfScreen.y * 0.1f, printSize.x * 2, printSize.y * 2);
			
			GUI.color = new Color(0.7f, 0.7f, 0.7f, alpha * 0.7f);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), GUIControl.TheSkin.box.normal.background);
			GUI.color = new Color(0.32f, 0.32f, 0.32f, alpha);
			GUI.DrawTexture (r, GUIControl.TheSkin.box.normal.background);
			GUI.color = new Color(1,1,1,alpha);
			GUI.DrawTexture(r, controlsTex);
			
			GUI.color = Color.white;
		}
		
		// The reward window is drawn last, so it sits above every other layer, and it forces the
		// cursor visible on each pass.
		if(isRewardWindowOpen)
		{
			if(isItemWindowOpen)
			{
				GUI.backgroundColor = new Color(0.3f, 0.3f, 0.3f, 0.6f * alpha);
				GUI.Box (itemWindow.GetAlignedPos (), "", GUIControl.TheSkin.customStyles [14]);	
			}
			
			GUI.backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.5f * alpha);
			GUI.Box(new Rect(0,0,Screen.width, Screen.height), "", GUIControl.TheSkin.customStyles [14]);
			rewardWindow.Alpha (alpha);
			rewardWindow.Draw ();
			GameControllerScript.cursorVisible = true;
		}
	}
	
	/// <summary>
	/// The current field values serve as lookup keys in the language tables, and the translated,
	/// uppercased results replace them. tooltip2 keeps its "^0" placeholder and is not uppercased
	/// here; makeCoinsWindow fills in the pack title and uppercases it later.
	/// </summary>
	void SetupLocalization()
	{
		okText = Language.getText("General", okText).ToUpper();
		cancelText = Language.getText("General", cancelText).ToUpper();
		closeText = Language.getText("General", closeText).ToUpper();
		
		rewardAwarded = Language.getText("Achievements", "Awarded").ToUpper() + ":";
		
		tierLabel.text = Language.getText("Character", "Tier").ToUpper() + ":";
		
		rewardCloseButton.text = closeText;
		
		tooltip1 = Language.getText("Store", "This option includes a special value box!").ToUpper();
		tooltip2 = Language.getText("Store", "This special offer includes a ^0!");
		
		luckString = Language.getText("Store", "Click Open to try your luck!").ToUpper();
		guaranteeString = Language.getText("Store", "Click Open to get your reward!").ToUpper();
		
		winText.text = Language.getText("Store", "You won:").ToUpper();
		
		priceLabel.text = Language.getText("Store", "Total:").ToUpper();
		
		coinCancel.text = cancelText;
		coinBuy.text = 	Language.getText("Store", "Buy").ToUpper();
		
		acceptButton.text = Language.getText("Mail", "Accept").ToUpper();
		closeButton.text = closeText;
		
		tosWindow.title.text = Language.getText("Login", "Terms of service").ToUpper();
	}
	
	/// <summary>
	/// Every control is initialized while GUIControl.NextID is advanced by 5000, and the old value
	/// is restored at the end. The handlers tell controls apart only by comparing id values, so
	/// these ids must not clash.
	/// </summary>
	private void Init()
	{
		int old = GUIControl.NextID;
		GUIControl.NextID += 5000;
		
		itemWindow.Init ();
		
		method.Init ();
		
		methodUnderline.Init ();
		
		
		method.AddChild (methodUnderline);
		
		quanLabel.Init ();
		
		quantityField.Init ();
		
		selectionFrame.Init ();
		
		duration1.Init ();
		duration2.Init ();
		coins.Init ();
		honor.Init ();
		coinsIcon.Init ();
		honorIcon.Init ();
		durLabel.Init ();
		selectCurrencyLabel.Init ();
		
		durationLabel.Init ();
		durationTotal.Init ();
		
		currencyLabel.Init ();
		
		priceLabel.Init ();
		priceTotal.Init ();
		priceUnderline.Init();
		
		tierLabel.Init();
		tierInfo.Init();
		
		cancelButton.Init ();
		confirmButton.Init ();
		openAllButton.Init();
		
		luckLabel.Init ();
		
		winText.Init();
		
		dummyWinning.Init ();
		// dummyWinning is an empty placeholder whose draw call paints the won coin, honor and XP
		// amounts inside its rectangle.
		dummyWinning.drawCall = new WindowManager.Callable(CheckDrawCHX);
		
		itemWinnings.Init ();
		itemWinnings.SetAction (new Callable(OnClickedWinnings));
		
		itemWindow.AddChild (method);
		
		itemWindow.AddChild (quanLabel);
		itemWindow.AddChild (quantityField);
		
		// selectionFrame holds the currency and duration choices plus the tier and duration rows;
		// the sell and box layouts hide the frame as a whole.
		itemWindow.AddChild (selectionFrame);
		selectionFrame.AddChild (selectCurrencyLabel);
		selectionFrame.AddChild (durLabel);
		selectionFrame.AddChild (duration1);
		selectionFrame.AddChild (duration2);
		selectionFrame.AddChild (coins);
		selectionFrame.AddChild (honor);
		coins.AddChild (coinsIcon);
		honor.AddChild (honorIcon);
		
		selectionFrame.AddChild (durationLabel);
		selectionFrame.AddChild (durationTotal);
		
		itemWindow.AddChild (priceLabel);
		itemWindow.AddChild (priceUnderline);
		
		selectionFrame.AddChild (tierLabel);
		selectionFrame.AddChild (tierInfo);
		
		itemWindow.AddChild (priceTotal);
		
		priceTotal.AddChild (currencyLabel);
		
		itemWindow.AddChild (cancelButton);
		itemWindow.AddChild (confirmButton);
		itemWindow.AddChild (openAllButton);
		
		
		
		itemWindow.AddChild (luckLabel);
		itemWindow.AddChild(winText);
		
		itemWindow.AddChild(dummyWinning);
		itemWindow.AddChild(itemWinnings);
		
		// Every item-window control routes to OnItemButton, which works out which control was
		// pressed by comparing its id.
		method.SetAction (new Callable(OnItemButton));
		
		quantityField.SetAction(new Callable(OnItemButton));
		quantityField.drawCall = new WindowManager.Callable(DrawQuantityField);
		
		duration1.SetAction (new Callable(OnItemButton));
		duration2.SetAction (new Callable(OnItemButton));
		coins.SetAction (new Callable(OnItemButton));
		honor.SetAction (new Callable(OnItemButton));
		
		cancelButton.SetAction (new Callable(OnItemButton));
		confirmButton.SetAction (new Callable(OnItemButton));
		openAllButton.SetAction(new Callable(OnItemButton));
		
		coinWindow.Init ();

		bankLabel.Init ();
		coinsLabel.Init ();
		
		providerChoice.Init ();
		
		flagIcon.Init ();
		
		coinCancel.Init ();
		coinBuy.Init ();
		
		coinWindow.AddChild (coinCancel);
		coinWindow.AddChild (coinBuy);

		coinWindow.AddChild (bankLabel);
		coinWindow.AddChild (coinsLabel);
		
		coinCancel.SetAction (new Callable(OnCoinButton));
		coinBuy.SetAction (new Callable(OnCoinButton));
		
		providerChoice.SetAction(new Callable(OnCoinButton));
		
		// Each coin package option reports clicks to OnOption. The options array must hold at
		// least one element, because option 0 is marked active right after this loop.
		for (int i = 0; i < options.Length; i++)
		{
			options[i].Init ();
			
			coinWindow.AddChild (options[i]);
			
			options[i].SetAction(new Callable(OnOption));
		}
		
		options[0].active = true;
		
		coinWindow.AddChild(providerChoice);
		coinWindow.AddChild (flagIcon);
		
		tosWindow.Init ();
		
		acceptButton.Init();
		closeButton.Init();
		
		scrollDummy.Init ();
		
		tosWindow.AddChild (scrollDummy);
		
		tosWindow.AddChild (acceptButton);
		tosWindow.AddChild (closeButton);
		
		acceptButton.SetAction(new Callable(OnTosButton));
		closeButton.SetAction(new Callable(OnTosButton));
		
		// The terms text loads through a coroutine, so tosPart1 and tosPart2 stay null until
		// onTOSConentLoaded receives the content.
		StartCoroutine(controller.LoadToSContent(new Callable(onTOSConentLoaded)));
		
		window.Init ();
		
		leftButton.Init();
		centerButton.Init();
		rightButton.Init();
		
		window.AddChild (leftButton);
		window.AddChild (centerButton);
		window.AddChild (rightButton);
		
		leftButton.SetAction (new Callable(OnButton));
		centerButton.SetAction (new Callable(OnButton));
		rightButton.SetAction (new Callable(OnButton));
		
		rewardWindow.Init();
		rewardCloseButton.Init();
		rewardCloseButton.SetAction(new Callable(OnRewardButton));
		rewardContent.Init();
		rewardContent.drawCall = new WindowManager.Callable(DrawRewardInfo);
		rewardWindow.AddChild(rewardCloseButton);
		rewardWindow.AddChild(rewardContent);
		
		rewardStyle = new GUIStyle(GUIControl.TheSkin.label);
		
		window.activeSelf = true;
		
		itemWindow.activeSelf = true;
		
		// All three message buttons start hidden; each makeWindow overload shows either the center
		// button or the left and right pair.
		leftButton.activeSelf = centerButton.activeSelf = rightButton.activeSelf = false;
		
		GUIControl.NextID = old;
		
		tosStyle = new GUIStyle(GUIControl.TheSkin.label);
		tosStyle.wordWrap = true;
		tosStyle.padding = new RectOffset(4,4,4,4);
		tosStyle.alignment = TextAnchor.UpperLeft;
		
		// quantityStyle copies the skin style named by the quantity control, so the raw TextField
		// in DrawQuantityField matches that control's font and alignment.
		quantityStyle = new GUIStyle(GUIControl.TheSkin.FindStyle(quantityField.styleName));
		quantityStyle.alignment = quantityField.alignment;
		
		// A coinSelection of -1 means no package is chosen; makeCoinsWindow turns -1 into 0 before
		// indexing. A rewardType of -1 means no reward is being shown.
		coinSelection = -1;
		
		rewardType = -1;
		
		window.Alpha (1);
		itemWindow.Alpha(1);
		coinWindow.Alpha(1);
		tosWindow.Alpha (1);
		
	}
	
	
	/// <summary>
	/// Maps the message buttons to integers for the callback: left gives -1, center gives 0 and
	/// right gives 1. A null button, from Escape or a click outside, passes curData.cancelValue.
	/// The callback and data are cleared afterwards, so a later dismissal cannot call the same
	/// callback again.
	/// </summary>
	private void OnButton(GUIControl button)
	{
		SetFadeOut(true);
		
		if (button == null)
		{
			if (theCallback != null)
				theCallback.Call(new object[] {curData.cancelValue});
		}
		else
		{
			if (button.id == leftButton.id) 
			{
				if (theCallback != null)
					theCallback.Call(new object[] {-1});
			}
			else if (button.id == centerButton.id) 
			{
				if (theCallback != null)
					theCallback.Call(new object[] {0});
			}
			else if (button.id == rightButton.id) 
			{
				if (theCallback != null)
					theCallback.Call(new object[] {1});
			}	
		}
			
		theCallback = null;
		curData = null;
	}
	
	/// <summary>
	/// Single handler for every item-window control. A null button or Cancel only fades the window
	/// without calling the callback. Confirm validates the quantity and acts according to bsud. Any
	/// other id changes the currency, tab or rental duration, or opens all boxes.
	/// </summary>
	private void OnItemButton(GUIControl button)
	{
		if(button == null)
			SetFadeOut (true);
		
		else if (button.id == cancelButton.id) 
		{
			SetFadeOut(true);
		}
		else if (button.id == confirmButton.id)
		{
			string title = null;
			string message = null;
			
			bool buyTime = method.selectedTab == buyTab;
			bool coinsCharged = coins.active;
			
			// The quantity is parsed again here because the cleaning in OnDraw runs only while the
			// field has focus. For example, "0" clamps to 1 and "abc" becomes 1; the cleaned value
			// is written back to the field.
			quanString = quantityText;
			if(int.TryParse (quanString, out goodQuantity))
				goodQuantity = Mathf.Clamp(goodQuantity, 1, maxQuantity);
			else
				goodQuantity = 1;
			
			quantityText = goodQuantity.ToString ();
			
			switch(bsud)
			{
				// If the player cannot afford a buy, a coin purchase also opens the buy-coins
				// window, and an OK message explains the shortfall while the item window stays
				// open. An affordable buy passes (item, false, -1, quantity, coins flag) for the
				// buy tab, or (item, true, duration2 flag, quantity, coins flag) for a rental.
				case 0: //buy
					if(!CanAfford())
					{
						if(purchaseMethod == 0)
							NavMenuViewController.openBuyCoinsWindow();
						
						string c = coins.active ? "coins" : "honor";
						
						title = controller.GetCantAffordTitle();
						message = controller.GetCantAffordText(c);
						
						OKWindow(title, message, null);
					}
					else
					{
						SetFadeOut(true);
						if(itemWindowCallback != null)
						{
							if(buyTime)
								itemWindowCallback.Call(new object[] {itemRef, false, -1, goodQuantity, coinsCharged});
							else
								itemWindowCallback.Call(new object[] {itemRef, true, duration2.active, goodQuantity, coinsCharged});
						}
					}
					break;
				// Selling has no affordability check and passes (item, quantity) to the callback.
				case 1: // sell
					SetFadeOut(true);
						
					if(itemWindowCallback != null)
						itemWindowCallback.Call(new object[] {itemRef, goodQuantity});
					break;
				// An unaffordable unlock opens the coin purchase and shows the same message as a
				// buy. When affordable, the callback arguments depend on arenaID: an arena unlock,
				// where itemRef is null, passes the arena id, and an item unlock passes the item.
				case 2: // unlock
					if(!CanAfford())
					{
						StoreManager.theInstance.purchaseCoins();
						
						string c = coins.active ? "coins" : "honor";
						
						title = controller.GetCantAffordTitle();
						message = controller.GetCantAffordText(c);
						
						OKWindow(title, message, null);
					}
					else
					{
						SetFadeOut(true);
						
						if(itemWindowCallback != null)
						{
							//this is to keep backwards compatibility with ArenaProgression
							if(itemRef == null && arenaID != -1)
								itemWindowCallback.Call(new object[] {arenaID, coins.active});
							else if(itemRef != null && arenaID == -1)
								itemWindowCallback.Call(new object[] {itemRef, coins.active});
						}
					}
					break;
				// Upgrading keeps the window open. Confirm is hidden until CheckUpgrade, polled
				// from OnUpdate at least half a second later, rebuilds the layout and shows it
				// again.
				case 3: // upgrade
					if(!CanAfford())
					{
						StoreManager.theInstance.purchaseCoins();
						
						string c = coins.active ? "coins" : "honor";
						
						title = controller.GetCantAffordTitle();
						message = controller.GetCantAffordText(c);
						
						OKWindow(title, message, null);
					}
					else
					{
						confirmButton.activeSelf = false;
						itemWindowCallback.Call(new object[] {itemRef, coins.active});
						
						nextUpgradeCheck = Time.time + upgradeCheckDelay;
					}
					break;
				// Opening one box first clears the previous results. Endless-supply boxes keep the
				// window open with both open buttons hidden until fillWinnings shows the winnings
				// and re-enables them; any other box fades the window out. A false second argument
				// means a single opening, while Open All passes true.
				case 4: // box
					wonItems = null;
					itemWinnings.activeSelf = false;
					winText.activeSelf = false;
					luckLabel.activeSelf = false;
					dummyWinning.activeSelf = false;
					if(itemRef.type == ItemType.EndlessSupply)
					{
						confirmButton.activeSelf = false;
						openAllButton.activeSelf = false;
					}
					else
					{
						SetFadeOut(true);		
					}
				
					if(itemWindowCallback != null)
						itemWindowCallback.Call(new object[] {itemRef, false});
				
					
					break;
				// Any other bsud value asks for confirmation; OnConfirmBSU then receives -1 from
				// the left button or 1 from the right.
				default:
					OKCancelWindow(title, message, OnConfirmBSU);
					break;
			}
			
			
		}
		else
		{
			// Choosing coins or honor also stores the choice as the static default for later
			// windows, then shows the total for the current quantity in that currency.
			if(button.id == coins.id)
			{
				SetDefaultPayOption(0);
				
				coins.active = true;
				honor.active = false;
				
				priceTotal.text = (goodQuantity * baseCoinCost).ToString ("#,#");
				currencyLabel.tex = GUIControl.CoinTex;
			}
			else if(button.id == honor.id)
			{
				SetDefaultPayOption(1);
				
				coins.active = false;
				honor.active = true;
				
				priceTotal.text = (goodQuantity * baseHonorCost).ToString ("#,#");
				currencyLabel.tex = GUIControl.HonorTex;
			}
			else if (button.id == method.id)
			{
				// Switching tabs relabels confirm with the tab text. The buy tab reads base costs
				// from the "coins" and "honor" entries, where a missing entry or zero becomes -1,
				// meaning that currency is not offered; both toggles show only when both
				// currencies have prices.
				int tab = method.selectedTab;
				
				confirmButton.text = method.tabs[tab].text;
				
				SetPurchaseMethod(defaultPayOption);
				
				if(tab == buyTab)
				{
					baseCoinCost = -1;
					if(extraInfo.ContainsKey("coins"))
						baseCoinCost = int.Parse(extraInfo["coins"].ToString());
					if(baseCoinCost == 0)
						baseCoinCost = -1;
					
					baseHonorCost = -1;
					if(extraInfo.ContainsKey("honor"))
						baseHonorCost = int.Parse(extraInfo["honor"].ToString());
					if(baseHonorCost == 0)
						baseHonorCost = -1;
					
					if(purchaseMethod == 0)
					{
						coins.active = true;
						honor.active = false;
						
						priceTotal.text = (goodQuantity * baseCoinCost).ToString ("#,#");
						currencyLabel.tex = GUIControl.CoinTex;
					}
					else
					{
						coins.active = false;
						honor.active = true;
						
						priceTotal.text = (goodQuantity * baseHonorCost).ToString ("#,#");
						currencyLabel.tex = GUIControl.HonorTex;
					}
					
					coins.text = baseCoinCost.ToString ("#,#");
					honor.text = baseHonorCost.ToString ("#,#");
					
					
					// The quantity controls appear only when more than one copy can be bought.
					quanLabel.activeSelf = quantityField.activeSelf = maxQuantity > 1;
					
					duration1.activeSelf = false;
					duration2.activeSelf = false;
					durLabel.activeSelf = false;
					
					durationLabel.activeSelf = itemRef.type == ItemType.Inventory;
					
					if(baseCoinCost > 0 && baseHonorCost > 0)
					{
						coins.activeSelf = true;
						honor.activeSelf = true;
					}
					else
					{
						coins.activeSelf = false;
						honor.activeSelf = false;
						
						if(purchaseMethod == 0)
							currencyLabel.tex = GUIControl.CoinTex;
						else
							currencyLabel.tex = GUIControl.HonorTex;
					}
				}
				else
				{
					// setup rent/buy window
					
					duration1.activeSelf = true;
					duration2.activeSelf = true;
					durLabel.activeSelf = true;
					
					quanLabel.activeSelf = itemRef.type == ItemType.Inventory;
					quantityField.activeSelf = quanLabel.activeSelf;
					
					// The rental branch takes the two duration captions from the controller, so
					// GetRentalDurations must return at least two entries.
					string[] durs = controller.GetRentalDurations(itemRef.itemID);
					
					duration1.text = durs[0];
					duration2.text = durs[1];
					
					// Exactly one duration must be selected: if both or neither are active, the
					// first is chosen.
					if(duration1.active && duration2.active || !duration1.active && !duration2.active)
					{
						duration1.active = true;
						duration2.active = false;
					}
					
					string durKey = duration1.active ? "1" : "2";
					
					// The lookup key is built from the active duration, for example "rc" + "1"
					// gives "rc1". The OnItemButton call below then reloads both currency costs
					// for that duration.
					priceTotal.text = int.Parse(extraInfo["rc" + durKey].ToString()).ToString("#,#");
					currencyLabel.tex = GUIControl.CoinTex;
					
					coins.activeSelf = true;
					honor.activeSelf = true;
					
					if(duration1.active)
						OnItemButton(duration1);
					else
						OnItemButton(duration2);
				}
				
				// After either branch, if any currency is unpriced both toggles hide and the icon
				// follows purchaseMethod. For example, coins 500 with no honor price hides both
				// toggles and shows the coin icon when purchaseMethod is 0.
				if(baseCoinCost <= -1 || baseHonorCost <= -1)
				{
					coins.activeSelf = false;
					honor.activeSelf = false;
				
					if(purchaseMethod == 0)
						currencyLabel.tex = GUIControl.CoinTex;
					else
						currencyLabel.tex = GUIControl.HonorTex;
				}
				
			}
			else if(button.id == duration1.id)
			{
				// A rental total is the base cost alone, not multiplied by quantity. The first
				// duration reads "rc1" for coins and "rh1" for honor, and a zero price becomes -1;
				// the second duration does the same with the "2" keys.
				duration1.active = true;
				duration2.active = false;
				
				baseCoinCost = int.Parse(extraInfo["rc1"].ToString());
				if(baseCoinCost == 0)
					baseCoinCost = -1;
				
				baseHonorCost = int.Parse(extraInfo["rh1"].ToString());
				if(baseHonorCost == 0)
					baseHonorCost = -1;
				
				if(purchaseMethod == 0)
				{
					
					priceTotal.text = (baseCoinCost).ToString ("#,#");
					currencyLabel.tex = GUIControl.CoinTex;
				}
				else
				{
					
					priceTotal.text = (baseHonorCost).ToString ("#,#");
					currencyLabel.tex = GUIControl.HonorTex;
				}
				
				coins.text = baseCoinCost.ToString ("#,#");
				honor.text = baseHonorCost.ToString ("#,#");
			}
			else if(button.id == duration2.id)
			{
				duration1.active = false;
				duration2.active = true;
				
				baseCoinCost = int.Parse(extraInfo["rc2"].ToString());
				if(baseCoinCost == 0)
					baseCoinCost = -1;
				
				baseHonorCost = int.Parse(extraInfo["rh2"].ToString());
				if(baseHonorCost == 0)
					baseHonorCost = -1;
				
				if(purchaseMethod == 0)
				{
					
					priceTotal.text = (baseCoinCost).ToString ("#,#");
					currencyLabel.tex = GUIControl.CoinTex;
				}
				else
				{
					
					priceTotal.text = (baseHonorCost).ToString ("#,#");
					currencyLabel.tex = GUIControl.HonorTex;
				}
				
				coins.text = baseCoinCost.ToString ("#,#");
				honor.text = baseHonorCost.ToString ("#,#");
			}
			else if(button.id == openAllButton.id)
			{
				// Open All sets boxCount to 0, so fillWinnings takes its else branch: both open
				// buttons hide and Cancel reads Close.
				confirmButton.activeSelf = false;
				openAllButton.activeSelf = false;
				
				wonItems = null;
				itemWinnings.activeSelf = false;
				
				boxCount = 0;
				
				if(itemWindowCallback != null)
					itemWindowCallback.Call(new object[] {itemRef, true});
			}
		}
	}
	
	/// <summary>
	/// Receives the OKCancelWindow result: -1 from the left button, 1 from the right, or the
	/// default cancelValue when dismissed. fadeBoth makes the item window fade once the message has
	/// gone. A confirmed rental passes duration1's flag and a fixed quantity of 1.
	/// </summary>
	private void OnConfirmBSU(int result)
	{
		SetFadeOut(true);
		fadeBoth = true;
		
		if(result == -1)
			return;
		
		if(result == 1)
		{
			SetFadeOut(true);
			fadeBoth = true;
			
			if(itemWindowCallback == null)
				return;
			
			switch(bsud)
			{
				case 0: //buy
					bool buyTime = method.selectedTab == buyTab;
					bool coinsCharged = coins.active;
					if(buyTime)
						itemWindowCallback.Call(new object[] {itemRef, false, -1, goodQuantity, coinsCharged});
					else
						itemWindowCallback.Call(new object[] {itemRef, true, duration1.active, 1, coinsCharged});
				
					break;
				case 1: // sell
					itemWindowCallback.Call(new object[] {itemRef, goodQuantity});
					break;
				case 2:	// unlock
					bool useCoins = coins.active;
					itemWindowCallback.Call(new object[] {itemRef, useCoins});
					break;
				default:
					break;
			}
		
		}
	}
	
	/// <summary>
	/// Both Cancel and a click outside fade the coin window without reporting anything.
	/// </summary>
	private void OnCoinButton(GUIControl button)
	{
		if(button == null)
			SetFadeOut (true);
		else if (button.id == coinCancel.id) 
		{
			SetFadeOut(true);
		}
		else if (button.id == coinBuy.id)
		{
			SetFadeOut(true);
			// The selection is reported as the provider id plus an index into options, not as a
			// coin amount.
			coinWindowCallback.Call(new object[] {provider, coinSelection});
		}
		else if(button.id == providerChoice.id)
		{
			OnProvider (null);
		}
	}
	
	/// <summary>
	/// Accept closes the terms window at once, with no fade, by zeroing alpha and clearing its
	/// flag, and then reports 1. Close and outside clicks only fade out and never call the
	/// callback.
	/// </summary>
	private void OnTosButton(GUIControl button)
	{
		if(button == null)
			SetFadeOut(true);
		else if (button.id == acceptButton.id) 
		{
			alpha = 0;
			isTosWindowOpen = false;
			if(tosWindowCallback != null)
				tosWindowCallback.Call(new object[] {1});
			
		}
		else if(button.id == closeButton.id)
			SetFadeOut(true);
	}
	
	/// <summary>
	/// Clears the reward strings to empty, because DrawRewardInfo decides which rows to draw by
	/// comparing each string with string.Empty.
	/// </summary>
	private void OnRewardButton()
	{
		rewardCoins = string.Empty;
		rewardHonors = string.Empty;
		rewardXP = string.Empty;
		rewardInfo = string.Empty;
		rewardType = -1;
		SetFadeOut(true);
	}
	
	/// <summary>
	/// A click on the option that is already selected is ignored. Otherwise the active flag moves
	/// to the clicked option, and its index is found by matching ids.
	/// </summary>
	private void OnOption(CoinOption c)
	{
		if(c.id == options[coinSelection].id)
			return;
		
		c.active = true;
		options[coinSelection].active = false;
		
		for(int i = 0; i < options.Length; i++)
		{
			if(options[i].id == c.id)
				coinSelection = i;
		}
	}
	
	/// <summary>
	/// The dropdown index maps to a provider id, and that id also indexes providerIcons. The
	/// package options are then rebuilt for that provider, with unused option slots hidden.
	/// </summary>
	private void OnProvider(GUIControl c)
	{
		provider = controller.GetProviderIDs()[providerChoice.selected];
		flagIcon.tex = providerIcons[provider];
		
		// set options
		
		int[] amounts = controller.GetCoinAmounts(provider);
		string[] costs = controller.GetCoinDisplayPrice(provider);
		string[] savers = controller.GetCoinSavings(provider);
		
		Texture2D[] boxes = controller.GetBoxThumbnails(provider);
		
		
		int used = amounts.Length;
		for(int i = 0; i < used; i++)
		{
			options[i].activeSelf = true;
			
			options[i].amount = amounts[i].ToString();
			options[i].cost = costs[i];
			options[i].save = savers[i];
			
			if(boxes.Length > i)
				options[i].box = boxes[i];
			
			options[i].active = false;
		}

		for(int i = used; i < options.Length; i++)
		{
			options[i].activeSelf = false;
		}
		
		
		// When the best-value pack is available it becomes the selection; otherwise its option is
		// hidden. The selection is kept across providers only while it stays below the new package
		// count, and otherwise resets to 0.
		if(controller.IsBestValueAvailable())
		{
			for(int i = 0; i < used; i++)
			{
				if(amounts[i] == RewardController.valuePackCoins)
					coinSelection = i;
			}
		}
		else
		{
			// handle the case where the values won't be shown
			
			for(int i = 0; i < used; i++)
			{
				if(amounts[i] == RewardController.valuePackCoins)
					options[i].activeSelf = false;
			}
		}
		
		if(coinSelection >= used)
			coinSelection = 0;
		
		options[coinSelection].active = true;
		
		LogMgr.Log (LogCategory.Important, "provider now " + provider + " " + controller.GetProviderName(provider));
	}

	/// <summary>
	/// These queries cover the message dialog only; the item, coin, terms and reward windows have
	/// their own flags.
	/// </summary>
	public static bool IsWindowOpen()
	{
		return instance.isWindowOpen;
	}
	
	public static bool IsItemWindowOpen()
	{
		return instance.isItemWindowOpen;
	}
	
	public static bool IsCoinWindowOpen()
	{
		return instance.isCoinsWindowOpen;
	}
	
	public static bool IsTosWindowOpen()
	{
		return instance.isTosWindowOpen;
	}
	
	public static bool IsRewardWindowOpen()
	{
		if(instance)
			return instance.isRewardWindowOpen;
		return false;
	}
	
	/// <summary>
	/// Short-circuit check over the message, item, coin, terms, controls and reward flags.
	/// </summary>
	public static bool IsAnyWindowOpen()
	{
		bool b = IsWindowOpen();
		
		if(!b)
			b = IsItemWindowOpen();
		
		if(!b)
			b = IsCoinWindowOpen();
		
		if(!b)
			b = IsTosWindowOpen();
		
		if(!b)
			b = instance.controlsOpen;
		
		if(!b)
			b = instance.isRewardWindowOpen;
		
		return b;
	}
	
	/// <summary>
	/// Shows a single centered OK button. If a message is already open this returns false and the
	/// new message is dropped, not queued. The callback receives 0 from OK, or the cancelValue of a
	/// fresh WindowData when dismissed.
	/// </summary>
	public static bool OKWindow(string title, string message, System.Delegate callback)
	{
		if(instance.isWindowOpen)
			return false;
		
		instance.makeWindow(title, message, callback == null ? null : new Callable(callback), false);
		return true;
	}
	
	/// <summary>
	/// Shows the left Cancel and right OK buttons, whose callback values are -1 and 1.
	/// </summary>
	public static bool OKCancelWindow(string title, string message, System.Delegate callback)
	{
		if(instance.isWindowOpen)
			return false;
		
		instance.makeWindow(title, message, callback == null ? null : new Callable(callback), true);
		return true;
	}
	
	/// <summary>
	/// Every item-type window shares one item window, so they refuse while an item, message or coin
	/// window is open. The number passed to makeWindow becomes bsud: 0 buy, 1 sell, 2 unlock, 3
	/// upgrade; boxWindow uses 4.
	/// </summary>
	public static bool BuyWindow(ItemReference item, System.Delegate callback)
	{
		if(instance.isItemWindowOpen || instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		instance.makeWindow(item, 0, callback == null ? null : new Callable(callback));
		return true;
	}
	
	public static bool SellWindow(ItemReference item, System.Delegate callback)
	{
		if(instance.isItemWindowOpen || instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		instance.makeWindow(item, 1, callback == null ? null : new Callable(callback));
		
		return true;
	}
	
	public static bool UnlockWindow(ItemReference item, System.Delegate callback)
	{
		if(instance.isItemWindowOpen || instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		instance.makeWindow(item, 2, callback == null ? null : new Callable(callback));
		
		return true;
	}
	
	/// <summary>
	/// Arena variant: unlockArenaWindow leaves itemRef null and stores the arena id.
	/// </summary>
	public static bool UnlockWindow(int arenaID, System.Delegate callback)
	{
		if(instance.isItemWindowOpen || instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		instance.unlockArenaWindow(arenaID, callback == null ? null : new Callable(callback));
		
		return true;
	}
	
	public static bool ItemDetailsWindow(ItemReference item, System.Delegate callback)
	{
		if(instance.isItemWindowOpen || instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		instance.makeWindow (item, 3, callback == null ? null : new Callable(callback));
		return true;
	}
	
	/// <summary>
	/// The coin window is not blocked by an open item window, so it can stack over one; OnDraw
	/// draws that case with the coin window on top.
	/// </summary>
	public static bool BuyCoinsWindow(System.Delegate callback)
	{
		if(instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		// Guests under this login mode are sent to a registration prompt through browser script
		// evaluation instead, and false is returned.
		if(LobbyController.isGuest && LobbyController.loginMode == LoginMode.Kongregate)
		{
			Application.ExternalEval("kongregate.services.showRegistrationBox();");
			
			return false;
		}
		else
		{
			instance.makeCoinsWindow(callback == null ? null : new Callable(callback));
			return true;
		}
	}
	
	/// <summary>
	/// The terms window also refuses while an item, message or coin window is open.
	/// </summary>
	public static bool TosWindow(bool showAccept, System.Delegate callback)
	{
		if(instance.isItemWindowOpen || instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		instance.makeTosWindow(showAccept, callback == null ? null : new Callable(callback));
		return true;
	}
	
	public static bool MysteryBoxWindow(ItemReference item, System.Delegate callback)
	{
		if(instance.isItemWindowOpen || instance.isWindowOpen || instance.isCoinsWindowOpen)
			return false;
		
		instance.boxWindow(item, callback == null ? null : new Callable(callback));
		
		return false;
	}
	
	/// <summary>
	/// Data-driven dialog; the button captions and cancelValue come from the WindowData.
	/// </summary>
	public static bool MakeWindow(WindowData data, System.Delegate callback)
	{
		if(instance.isWindowOpen)
			return false;
		
		instance.makeWindow(data, callback == null ? null : new Callable(callback));
		return true;
	}
	
	/// <summary>
	/// Despite its name, this adds a HUD reward through showRewardWindow rather than opening
	/// rewardWindow.
	/// </summary>
	public static void RewardWindow(int type, int valueInfo, int coins, int honors, int xp, ItemReference item)
	{
		instance.showRewardWindow(type, valueInfo, coins, honors, xp, item);
		
	}
	
	public static void HideRewardWindow()
	{
		instance.OnRewardButton();
	}
	
	/// <summary>
	/// Showing is suppressed while HomePageGUI.didLevelUp is set. Hiding clears the flag at once,
	/// without a fade.
	/// </summary>
	public static void SetRewardWindowVisible(bool b)
	{
		if(b)
		{
			if(!HomePageGUI.didLevelUp)
				instance.isRewardWindowOpen = true;
		}
		else
			instance.isRewardWindowOpen = false;
	}
	
	/// <summary>
	/// Reads the open state cached by the last OnUpdate, so a window opened earlier in the same
	/// frame is not yet counted.
	/// </summary>
	public static void ShowControls()
	{
		if(AnyWindowOpen)
			return;
		
		instance.showControlsWindow();
	}
	
	/// <summary>
	/// Entry points for asynchronous loads finishing elsewhere; they forward to the instance
	/// handlers.
	/// </summary>
	public static void OnPreviewLoaded(int itemID, Texture image)
	{
		instance.onPreviewLoaded(itemID, image);
	}
	
	public static void OnItemInfoLoaded(ItemReference item)
	{
		instance.onItemInfoLoaded(item);
	}
	
	public static void FillWinnings(int itemID, int coins, int honors, int xp, ItemReference[] items)
	{
		instance.fillWinnings(itemID, coins, honors, xp, items);
	}
	
	
	
	//--- end static methods
	
	void makeWindow (string t, string m, Boo.Lang.ICallable c, bool twoButtons)
	{
		// Two-button mode shows the left (Cancel) and right (OK) buttons; single mode shows only
		// the center OK. The title is uppercased, so t must not be null. A fresh WindowData gives
		// OnButton(null) a cancelValue to report.
		isWindowOpen = true;
			
		alpha = 0;
		SetFadeOut(false);
		
		centerButton.activeSelf = !twoButtons;
		
		leftButton.activeSelf = rightButton.activeSelf = twoButtons;
	
		
		leftButton.text = cancelText;
		rightButton.text = centerButton.text = okText;
		
		window.title.text = t.ToUpper();
		window.contentArea.text = m;
		
		theCallback = c;
		
		curData = new WindowData();
	}
	
	/// <summary>
	/// curData keeps the caller's data so that dismissing the dialog reports its own cancelValue.
	/// </summary>
	void makeWindow (WindowData d, Boo.Lang.ICallable c)
	{
		isWindowOpen = true;
			
		alpha = 0;
		SetFadeOut(false);
		
		// A message window with an empty first button label shows only the center button,
		// labelled with button2; otherwise the left and right buttons show.
		centerButton.activeSelf = d.button1 == "";
		
		leftButton.activeSelf = rightButton.activeSelf = !centerButton.activeSelf;
	
		
		leftButton.text = d.button1;
		centerButton.text = rightButton.text = d.button2;
		
		window.title.text = d.title;
		window.contentArea.text = d.message;
		
		theCallback = c;
		
		curData = d;
	}
	
	/// <summary>
	/// Resets the shared item window for buy, sell, unlock or upgrade. Setting arenaID to -1 marks
	/// an item unlock rather than an arena unlock for OnItemButton.
	/// </summary>
	void makeWindow(ItemReference ir, int windowType, Boo.Lang.ICallable c)
	{
		isItemWindowOpen = true;
		
		alpha = 0;
		
		SetFadeOut (false);
		
		itemRef = ir ;
		
		arenaID = -1;
		
		itemWindow.title.text = ir.itemName;
		
		itemWindowCallback = c ;
		
		bsud = windowType;
		
		tierLabel.activeSelf = false;
		tierInfo.activeSelf = false;
		
		priceTotal.activeSelf = true;
		priceUnderline.activeSelf = true;
		
		selectionFrame.activeSelf = true;
		priceLabel.activeSelf = true;
		
		cancelButton.text = cancelText;
		
		switch(bsud)
		{
			//buy
		case 0:
			
			confirmButton.screenAnchor.width = 0.35f;
			
			// real store items
			// lets have items with a purchase id of -1 or of 255 use the item_category table...
			if(itemRef.itemID == -1 || itemRef.type == ItemType.MyItems)
			{
				// Package cost info is looked up in the promotions category when the item has a
				// promo id (above -1), and in the weapons category otherwise.
				if(itemRef.promoID > -1)
					extraInfo = controller.GetPackageCostInfo (itemRef, ItemCategory.Promotions);
				else
					extraInfo = controller.GetPackageCostInfo (itemRef, ItemCategory.Weapons);
			}
			else
				extraInfo = controller.GetCostInfo (itemRef);
				
				// Logs every key and value of the cost table as one line.
				string hostring = "";
				
				foreach(DictionaryEntry d in extraInfo)
				{
					hostring += "Key: " + d.Key + " Value: " + d.Value;
				}
				LogMgr.Log(LogCategory.Important, hostring);
				
				// Only a boxed bool true counts: a missing key, a string "true" or any other value
				// reads as false. rare holds the "buy" flag and nonRare the "rent" flag.
				bool rare = object.Equals(extraInfo["buy"], true);
				bool nonRare = object.Equals(extraInfo["rent"], true);
				
				// With both options, two tabs show and tab 0 is buy. With one option the tab
				// control hides and its single tab, always index 0, is labelled Buy or Rent;
				// buyTab records which logical tab index 0 stands for. For example, a rent-only
				// item gets buyTab 1, so selectedTab 0 never equals buyTab and OnItemButton takes
				// the rental branch.
				if(rare && nonRare)
				{
					method.SetValues (new string[] {Language.getText("Store", "Buy").ToUpper(), Language.getText("Store", "Rent").ToUpper()});
					method.ResetTooltips ();
					
					buyTab = 0;
					rentTab = 1;
					method.activeSelf = true;
				}
				else
				{
					method.activeSelf = false;
					
					if(rare)
					{
						method.SetValues (new string[] {Language.getText("Store", "Buy").ToUpper()});
						method.ResetTooltips ();
						
						buyTab = 0;
						rentTab = 1;
					}
					else
					{
						method.SetValues (new string[] {Language.getText("Store", "Rent").ToUpper()});
						method.ResetTooltips ();
						
						buyTab = 1;
						rentTab = 0;
					}
				}
				
				method.UpdateContents ();
				method.selectedTab = 0;
				
				baseCoinCost = -1;
				baseHonorCost = -1;
				
				// Without "maxCount" the maximum is 1, which hides the quantity field.
				if(extraInfo.ContainsKey("maxCount"))
					maxQuantity = int.Parse (extraInfo["maxCount"].ToString ());
				else
					maxQuantity = 1;
				
				// A coin price turns the coin toggle on. The honor toggle is shown and selected
				// here only when there is no coin price.
				if(rare)
				{
					if(extraInfo.ContainsKey("coins"))
					{
						baseCoinCost = int.Parse (extraInfo["coins"].ToString());
						coins.active = coins.activeSelf = true;
					}
					else
					{
						priceTotal.text = string.Empty;
						
						baseCoinCost = -1;
						
						coins.active = coins.activeSelf = false;
					}
					
					honor.active = false;
					if(extraInfo.ContainsKey("honor"))
					{
						
						baseHonorCost = int.Parse (extraInfo["honor"].ToString());
						if(!coins.activeSelf)
							honor.active = honor.activeSelf = true;
					}	
					else
					{
						honor.activeSelf = false;
						baseHonorCost = -1;
					}
					
					coins.text = baseCoinCost.ToString("#,#");
					honor.text = baseHonorCost.ToString("#,#");
					
					
					// When both currencies are priced, the stored default picks one. Otherwise the
					// default is forced to whichever is priced; if neither is, the two calls leave
					// it at 0.
					if(coins.activeSelf && honor.activeSelf)
					{
						if(defaultPayOption == 0)
						{
							coins.active = true;
							honor.active = false;
						}
						else
						{
							coins.active = false;
							honor.active = true;
						}
					}
					else
					{
						if(baseCoinCost == -1)
							SetDefaultPayOption(1);
						if(baseHonorCost == -1)
							SetDefaultPayOption(0);
					}
					
					
					SetPurchaseMethod(defaultPayOption);
				
					
					if(purchaseMethod == 0)
					{
						// This uses whatever goodQuantity currently holds; it is reset to 1
						// further down, and the closing OnItemButton(method) call recomputes the
						// total anyway.
						priceTotal.text = (goodQuantity * baseCoinCost).ToString ("#,#");
						currencyLabel.tex = GUIControl.CoinTex;
					}
					else
					{
						priceTotal.text = (goodQuantity * baseHonorCost).ToString ("#,#");
						currencyLabel.tex = GUIControl.HonorTex;
					}
				}
				else
				{
					// Rent-only items take their first-duration prices from "rc1" and "rh1", with
					// -1 when a key is missing.
					if(extraInfo.ContainsKey("rc1"))
						baseCoinCost =	int.Parse (extraInfo["rc1"].ToString ());
					else
						baseCoinCost = -1;
							
					if(extraInfo.ContainsKey("rh1"))
						baseHonorCost = int.Parse (extraInfo["rh1"].ToString ());
					else
						baseHonorCost = -1;
					
					coins.text = baseCoinCost.ToString("#,#");
					honor.text = baseHonorCost.ToString("#,#");

					if(baseCoinCost == -1)
						SetDefaultPayOption(0);
					else if(baseHonorCost == -1)
						SetDefaultPayOption(1);
				}
				
				SetPurchaseMethod (defaultPayOption);
				
				confirmButton.text = method.tabs[0].text;
				confirmButton.activeSelf = true;
				
				quanLabel.activeSelf = quantityField.activeSelf = maxQuantity > 1;
				duration1.activeSelf = duration2.activeSelf = nonRare && !rare; 
				
				durLabel.activeSelf = duration1.activeSelf;
				
				goodQuantity = 1;
				quantityText = "1";
				
				// Inventory items request their item info; onItemInfoLoaded later fills in and
				// shows the duration rows.
				if(itemRef.type == ItemType.Inventory)
				{
					durLabel.activeSelf = true;
					durationLabel.activeSelf = false;
					durationTotal.activeSelf = false;
					InventoryViewController.instance.LoadItemInfo(itemRef.itemID);
				}
				else
				{
					durLabel.activeSelf = false;
					durationLabel.activeSelf = false;
					durationTotal.activeSelf = false;
				}
			
				// Simulating a tab click settles the price, toggles and row visibility through the
				// same path as a user switching tabs.
				OnItemButton(method);
				
			break;
			//sell
		case 1:
			
			confirmButton.screenAnchor.width = 0.35f;
			
			// The sell values are cast straight from object, so "value" and "maxCount" must be
			// stored as boxed int; any other boxed type makes the cast throw.
			extraInfo = controller.GetSellInfo(itemRef.itemID);
			
			method.SetValues (new string[] {Language.getText("Character", "Sell").ToUpper()});
			method.ResetTooltips ();
			method.UpdateContents ();
			method.selectedTab = 0;
			
			baseCoinCost = -1;
			// Sale value is shown in honor per item; the currency toggles and the whole selection
			// frame are hidden, so the player can only change the quantity.
			baseHonorCost = (int)extraInfo["value"];
			
			priceTotal.text = (baseHonorCost).ToString ("#,#");
						
			SetDefaultPayOption(1);
			goodQuantity = 1;
			
			maxQuantity = (int)extraInfo["maxCount"];
			quanLabel.activeSelf = quantityField.activeSelf = maxQuantity > 1;
			
			honor.active = honor.activeSelf = false;
			coins.active = coins.activeSelf = false;
			
			currencyLabel.tex = GUIControl.HonorTex;
			
			confirmButton.text = method.tabs[0].text;
			confirmButton.activeSelf = true;
			
			duration1.activeSelf = duration2.activeSelf = false;
			
			quantityText = "1";
			
			method.activeSelf = false;
			
			durLabel.activeSelf = false;
			durationLabel.activeSelf = false;
			durationTotal.activeSelf = false;
			
			selectionFrame.activeSelf = false;
			
				break;
			//unlock
		case 2:
			confirmButton.screenAnchor.width = 0.4f;
			// An unlock must have a "coins" entry, which int.Parse reads; honor is optional and -1
			// when absent.
			extraInfo = controller.GetUnlockInfo(itemRef.itemID);
			
			method.SetValues (new string[] {Language.getText("Progression", "Unlock").ToUpper()});
			method.ResetTooltips ();
			method.UpdateContents ();
			method.selectedTab = 0;
				
			confirmButton.text = method.tabs[0].text;
			confirmButton.activeSelf = true;
			
			goodQuantity = 1;
			
			// baseHonorCost < 0 means you can't buy that item with honor
			baseCoinCost = int.Parse(extraInfo["coins"].ToString());
			coins.active = coins.activeSelf = true;
				
			honor.active = false;
				
			if(extraInfo.ContainsKey("honor"))
			{
				baseHonorCost = int.Parse(extraInfo["honor"].ToString());
				honor.activeSelf = true;
			}
			else
			{
				honor.activeSelf = false;
				baseHonorCost = -1;
			}
			
			// The toggles show only when both currencies are offered; with one, the choice is
			// fixed to coins when baseCoinCost is above -1 and to honor otherwise.
			if(coins.activeSelf && honor.activeSelf)
			{
				if(defaultPayOption == 1)
				{
					coins.active = false;
					honor.active = true;
				}
				else
				{	
					coins.active = true;
					honor.active = false;
				}
				
				SetPurchaseMethod(defaultPayOption);
			}
			else
			{
				coins.activeSelf = false;
				honor.activeSelf = false;
				
				if(baseCoinCost > -1)
				{
					SetDefaultPayOption(0);
					currencyLabel.tex = GUIControl.CoinTex;
				}
				else
				{
					SetDefaultPayOption(1);					
					currencyLabel.tex = GUIControl.HonorTex;
				}
				
				SetPurchaseMethod(defaultPayOption);
			}
			
			coins.text = baseCoinCost.ToString("#,#");
			honor.text = baseHonorCost.ToString("#,#");
			
			if(purchaseMethod == 0)
			{
				priceTotal.text = (baseCoinCost).ToString ("#,#");
				currencyLabel.tex = GUIControl.CoinTex;
			}
			else
			{
				priceTotal.text = (baseHonorCost).ToString ("#,#");
				currencyLabel.tex = GUIControl.HonorTex;
			}
			
			duration1.activeSelf = duration2.activeSelf = false;
			quanLabel.activeSelf = false;
			quantityField.activeSelf = false;
			method.activeSelf = false;
			durLabel.activeSelf = false;
			
			durationLabel.activeSelf = false;
			durationTotal.activeSelf = false;
			
				break;
			// upgrade
		case 3:
			
			// CheckUpgrade fills in the tier, prices and confirm button, or closes the window when
			// no upgrade is possible; here Cancel becomes Close.
			confirmButton.screenAnchor.width = 0.5f;
			
			CheckUpgrade();
		
			cancelButton.text = closeText;
			cancelButton.activeSelf = true;
			
			quanLabel.activeSelf = false;
			quantityField.activeSelf = false;
			
			duration1.activeSelf = duration2.activeSelf = false;
			durLabel.activeSelf = false;
			durationLabel.activeSelf = false;
			durationTotal.activeSelf = false;
				break;
			default: // something is wrong
				break;
		}
		
		// Whatever the layout, the tab contents are refreshed and the box-only controls are
		// hidden.
		method.UpdateContents ();
		
		quanLabel.text = Language.getText("Store", "Quantity").ToUpper();
		
		winText.activeSelf = false;
		luckLabel.activeSelf = false;
		dummyWinning.activeSelf = false;
		itemWinnings.activeSelf = false;
		openAllButton.activeSelf = false;
	}

	/// <summary>
	/// If the controller reports more provider ids than there are option slots, an error dialog
	/// appears instead of the coin window. The provider dropdown and flag show only when there is
	/// more than one provider, and a provider id indexes providerIcons directly.
	/// </summary>
	void makeCoinsWindow(Boo.Lang.ICallable c)
	{
		int[] providers = controller.GetProviderIDs();
		
		if(providers.Length > options.Length)
		{
			Debug.LogError ("coins window: more providers than options.");
			
			OKWindow ("Error", "Coin window: more providers than options.", null);
			
			return;
		}
		
		string s = "";
		foreach(int i in providers) s += i + " ";
		
		LogMgr.Log (LogCategory.Important, s);
		
		providerChoice.activeSelf = providers.Length > 1;
		flagIcon.activeSelf = providerChoice.activeSelf;
		
		string[] providerNames = new string[providers.Length];
		for(int i = 0; i < providers.Length; i++)
			providerNames[i] = controller.GetProviderName(providers[i]);
		
		providerChoice.SetInfo(providerNames);
		
		if(providers.Length > 1)
			flagIcon.tex = providerIcons[providers[0]];
		
		// The dropdown's selected index maps to a provider id, whose package amounts, prices and
		// savings then fill the options in order.
		provider = providers[providerChoice.selected];
		
		int[] amounts = controller.GetCoinAmounts(provider);
		string[] costs = controller.GetCoinDisplayPrice(provider);
		string[] savers = controller.GetCoinSavings(provider);
		
		Texture2D[] boxes = controller.GetBoxThumbnails(provider);
		
		// set options
		
		int used = amounts.Length;
		for(int i = 0; i < used; i++)
		{
			options[i].active = false;
			options[i].activeSelf = true;
			
			options[i].amount = amounts[i].ToString();
			options[i].cost = costs[i];
			options[i].save = savers[i];
			
			if(boxes.Length > i)
				options[i].box = boxes[i];
			
			options[i].boxTooltip = tooltip1;
		}
		
		coinWindow.title.text = controller.GetBuyCoinsTitle();
		
		coinsLabel.text = controller.GetCoinsInBank().ToString("#,#");
		
		isCoinsWindowOpen = true;
		alpha = 0;
		SetFadeOut(false);
		
		coinWindowCallback = c;
		
		// The selection carries over from the last opening while it is still below the package
		// count; otherwise it becomes -1, which the best-value pick may replace, and -1 finally
		// resolves to 0.
		if(coinSelection >= used)
			coinSelection = -1;
		
		if(controller.IsBestValueAvailable())
		{
			for(int i = 0; i < used; i++)
			{
				if(amounts[i] == RewardController.valuePackCoins)
				{
					coinSelection = i;
					
					// The "^0" in tooltip2 becomes the value pack's title. If the pack image is
					// not loaded yet, a thumbnail download starts, and onPreviewLoaded later
					// places the image on the option whose amount string matches the value pack
					// coins.
					options[i].boxTooltip = tooltip2.Replace ("^0", PromoController.valuePack.item.title).ToUpper ();
					
					if(PromoController.valuePack.item.image)
						options[i].box = PromoController.valuePack.item.image;
					else
					{
						InventoryItem item = InventoryController.theInstance.masterItemList[PromoController.valuePack.item.id].getInventoryItem();
						InventoryController.downloadThumb(item);
					}
				}
			}
		}
		else
		{
			// handle the case where the values won't be shown
			
			for(int i = 0; i < used; i++)
			{
				if(amounts[i] == RewardController.valuePackCoins)
					options[i].activeSelf = false;
			}
			
		}
		
		// Option slots beyond the package count are hidden, so a provider with fewer packages
		// shows no leftovers.
		for(int i = used; i < options.Length; i++)
		{
			options[i].activeSelf = false;
		}
		
		
		if(coinSelection == -1)
			coinSelection = 0;
		
		options[coinSelection].active = true;
		
	}

	void makeTosWindow(bool accept, Boo.Lang.ICallable c)
	{
		// Accept shows only when asked for; the terms window opens even if it is already open and
		// just restarts its fade-in.
		acceptButton.activeSelf = accept;
		tosWindowCallback = c;
		isTosWindowOpen = true;
		alpha = 0;
		SetFadeOut(false);
		
	}
	
	void boxWindow(ItemReference ir, Boo.Lang.ICallable c)
	{
		// Sets up the item window for box opening (bsud 4). boxCount comes from the item's count
		// and is shown in the title, for example "Name (3)". Open All appears only when there is
		// more than one box.
		LogMgr.LogWarning (LogCategory.Important, "box window. item is " + ir.itemID + " name " + ir.objectName + " type "
			+ ir.type);
		
		confirmButton.screenAnchor.width = 0.35f;
			
		itemRef = ir;
		boxCount = ir.count;
		
		bsud = 4;
		
		coins.activeSelf = false;
		honor.activeSelf = false;
		bankLabel.activeSelf = false;
		method.activeSelf = false;
		
		duration1.activeSelf = duration2.activeSelf = false;
		quanLabel.activeSelf = false;
		quantityField.activeSelf = false;
		
		// A box item with an empty description gets the luck prompt, and one with a description
		// gets the guaranteed-reward prompt; the item id must exist in itemList.
		if(string.IsNullOrEmpty(InventoryController.itemList [itemRef.itemID].description))
		{
			luckLabel.text = luckString;
		}
		else
		{
			luckLabel.text = guaranteeString;
		}	
		
		luckLabel.activeSelf = true;
		
		winText.activeSelf = false;
		dummyWinning.activeSelf = false;
		itemWinnings.activeSelf = false;
		
		
		durLabel.activeSelf = false;
		durationLabel.activeSelf = false;
		durationTotal.activeSelf = false;
		
		tierLabel.activeSelf = false;
		tierInfo.activeSelf = false;
		priceTotal.activeSelf = false;
		priceUnderline.activeSelf = false;
		
		selectionFrame.activeSelf = false;
		
		priceLabel.activeSelf = false;		
		
		itemWindow.title.text = itemRef.itemName + " (" + boxCount.ToString()
			 + ")";
		
		openAllButton.activeSelf = boxCount > 1;
		
		confirmButton.text = Language.getText("Store", "Open").ToUpper();
		openAllButton.text = Language.getText("Store", "Open all").ToUpper();
		cancelButton.text = cancelText;
		
		confirmButton.activeSelf = true;
		itemWindowCallback = c;
		isItemWindowOpen = true;
		alpha = 0;
		SetFadeOut (false);
		
	}
	
	void unlockArenaWindow(int id, Boo.Lang.ICallable c)
	{
		// The arena variant uses itemRef null with arenaID set. boxCount -1 keeps any box count
		// from carrying over.
		itemRef = null;
		boxCount = -1;
		bsud = 2;
		arenaID = id;
		
		extraInfo = controller.GetArenaUnlockInfo (id);
		
		itemWindowCallback = c;
		ArenaProgression arena = ProgressionController.getArenaProgression()[id];
		
		itemWindow.title.text = Language.getText("Progression", "Unlock").ToUpper () +
			" " + arena.name.ToUpper ();
	
		method.activeSelf = false;
		
		confirmButton.text = Language.getText("Progression", "Unlock").ToUpper ();
		
		duration1.activeSelf = duration2.activeSelf = false;
		durLabel.activeSelf = false;
		
		
		// Arena costs must be stored as boxed int. A zero price becomes -1, meaning not offered,
		// and the toggles show only when both prices are positive.
		baseCoinCost = (int)extraInfo["coins"];
		baseHonorCost = (int)extraInfo["honor"];
		
		coins.active =  true;
		goodQuantity = 1;
		
		if(baseCoinCost == 0)
			baseCoinCost = -1;
		if(baseHonorCost == 0)
			baseHonorCost = -1;
		
		coins.activeSelf = baseCoinCost > 0;
		
		honor.active = false;
		honor.activeSelf = baseHonorCost > 0;
		
		if(coins.activeSelf && honor.activeSelf)
		{
			if(defaultPayOption == 1)
			{
				coins.active = false;
				honor.active = true;
			}
		}
		else
		{
			coins.activeSelf = false;
			honor.activeSelf = false;
			
			// defaultPayOption is assigned directly here, and SetPurchaseMethod below applies it.
			// If both prices are -1 the default becomes honor.
			if(baseCoinCost == -1) 
				defaultPayOption = 1;
			else
				if(baseHonorCost == -1) 
					defaultPayOption = 0;
		}
		
		coins.text = baseCoinCost.ToString("#,#");
		honor.text = baseHonorCost.ToString("#,#");
		
		SetPurchaseMethod(defaultPayOption);
		
		if(purchaseMethod == 0)
		{
			currencyLabel.tex = GUIControl.CoinTex;
			priceTotal.text = (baseCoinCost).ToString ("#,#");
		}
		else
		{
			currencyLabel.tex = GUIControl.HonorTex;
			priceTotal.text = (baseHonorCost).ToString ("#,#");
		}
		
		duration1.activeSelf = duration2.activeSelf = false;
		durLabel.activeSelf = false;
		quanLabel.activeSelf = false;
		quantityField.activeSelf = false;
		
		luckLabel.activeSelf = false;
		
		winText.activeSelf = false;
		dummyWinning.activeSelf = false;
		itemWinnings.activeSelf = false;
		openAllButton.activeSelf = false;
		
		durationLabel.activeSelf = false;
		durationTotal.activeSelf = false;
		
		tierLabel.activeSelf = false;
		tierInfo.activeSelf = false;
		
		isItemWindowOpen = true;
		alpha = 0;
		SetFadeOut (false);
		
	}
	
	void showRewardWindow(int type, int valueInfo, int coins, int honors, int xp, ItemReference item)
	{
		
		// Builds a two-line HUD reward and hands it to RewardGUI; rewardWindow itself is not
		// opened. Type 0 ignores the coin, honor and XP arguments.
		HUDReward rw = new HUDReward(2);
		
		if(item != null)
			InventoryViewController.instance.LoadItemPreview(item.itemID);
		
		if(type == 0)
		{
			rw.text[0] = Language.getText("Achievements", "New reward").ToUpper();
		
			// Type 0 takes entry 8 of metalNames when valueInfo is below 7, and entry 9 otherwise.
			if(valueInfo < 7)
				rw.text[1] = SocialController.theInstance.metalNames[8];
			else
				rw.text[1] = SocialController.theInstance.metalNames[9];
			
		}
		else
		{
			// type one is for level ups
			
			rw.text[0] = Language.getText("Profile", "Level").ToUpper () + " " + valueInfo.ToString () + "!";
			rw.textColors[0] = Color.yellow;
			
			// Type 1 builds a comma-separated list of the rewards. C# string concatenation treats
			// a null starting value as empty.
			if(item != null)
				rw.text[1] += item.itemName + ", ";
				
			if(coins > 0)
				rw.text[1] += coins.ToString("#,#") + " " + Language.getText("Store", "Coins") + ", ";
			
			if(honors > 0)
				rw.text[1] += honors.ToString("#,#") + " " + Language.getText("Store", "Honors") + ", ";
			
			if(xp > 0)
				rw.text[1] += xp.ToString("#,#") + " " + Language.getText("Store", "XP");
			
			// Trimming removes the trailing ", ". For example, coins 500 with no item, honor or XP
			// goes from "500 Coins, " to "500 Coins".
			rw.text[1] = rw.text[1].TrimEnd(' ', ',');
		}
		
		RewardGUI.AddReward(rw);
	}
	
	void showControlsWindow()
	{
		// The controls overlay fades in like any window and closes on the next mouse press.
		controlsOpen = true;
		alpha = 0;
		SetFadeOut(false);
	}
	
	void closeControls()
	{
		SetFadeOut(true);
	}

	
	//--- end window making in non static methods
	
	public static void CloseOpenWindows()
	{
		// Clears every open flag at once, with no fade and no callbacks, and leaves alpha
		// unchanged.
		instance.isWindowOpen = false;
		instance.isItemWindowOpen = false;
		instance.isCoinsWindowOpen = false;
		instance.isTosWindowOpen = false;
		instance.controlsOpen = false;
		instance.isRewardWindowOpen = false;
		instance.isCreditCardWindowOpen = false;
	}
	
	private void onTOSConentLoaded(string content)
	{
		// Splits the text at the first newline at or after its midpoint, so the two labels are
		// roughly equal in length and the newline itself is dropped. For example, "abcdef\nghi"
		// has length 10 and midpoint 5; the newline at 6 gives "abcdef" and "ghi". With no newline
		// past the midpoint, including empty content, the whole text goes to the first part.
		int mid = content.Length / 2;
		int sep = content.IndexOf('\n', mid);
		if(sep < 0)
		{
			tosPart1 = content;
			tosPart2 = string.Empty;
		}
		else
		{
			tosPart1 = content.Substring(0, sep);
			tosPart2 = content.Substring(sep + 1, content.Length-1-sep);
		}
		tosText = content;
	}
	
	private void onPreviewLoaded(int itemID, Texture image)
	{
		
		int i = 0;
		
		// A loaded thumbnail can serve three consumers: the value-pack option in the coin window,
		// matched by amount string; the reward item; and the won items in a box window. Each use
		// casts image to Texture2D, so any other Texture type makes the cast throw.
		if(isCoinsWindowOpen && controller.IsBestValueAvailable())
		{
			if(itemID == PromoController.valuePack.item.id)
			{
				string rc = RewardController.valuePackCoins.ToString();
				
				for(i = 0; i < options.Length; i++)
				{
					if(options[i].amount == rc)
					{
						options[i].box = PromoController.valuePack.item.image = (Texture2D)image;
						
						break;
					}
				}
			}
		}
		
		// for reward items
		if(isRewardWindowOpen && rewardItem != null && rewardItem.itemID == itemID)
		{
			// The reward item's thumbnail is replaced only when the reward window is open and the
			// ids match.
			rewardItem.thumbnail = (Texture2D)image;
		}
		
		if(bsud == 4) // box window!
		{
			// Only the first won item with that id receives the texture, because the loop stops at
			// the first match.
			if(wonItems != null && wonItems.Length > 0)
			{
				for(i = 0; i < wonItems.Length; i++)
				{
					if(wonItems[i].itemID == itemID)
					{
						itemWinnings.textures[i] = (Texture2D)image;
						
						break;
					}
				}
			}
		}
	}
	
	private void onItemInfoLoaded(ItemReference item)
	{
		LogMgr.LogWarning(LogCategory.Important, "in winman infoloaded: " + item.objectName);
		
		if(item.itemID == itemRef.itemID && item.type == ItemType.Inventory)
		{
			// Expiration is stored in hours and converted to seconds, so 24 hours becomes 86400.
			// The duration rows then show.
			baseItemExpiration = (int) (InventoryController.itemList[itemRef.itemID].expiration * 3600);
			LogMgr.LogWarning(LogCategory.Important, "item expiration " + baseItemExpiration);
			
			durationTotal.text = InventoryViewController.instance.formatExpirationLong(baseItemExpiration);
			
			durationTotal.activeSelf = true;
			durationLabel.activeSelf = true;
			durLabel.activeSelf = true;
		}
	}
	
	private void fillWinnings(int itemID, int coins, int honors, int xp, ItemReference[] items)
	{
		// Item names are logged only when the box paid out no coins, honor or XP.
		if(coins == 0 && honors == 0 && xp == 0)
		{
			string s = "";
			
			for(int i = 0; i < items.Length; i++)
				s += items[i].objectName + ", ";
			
			LogMgr.Log (LogCategory.Important, "winnings: " + s);
		}
		
		InventoryItem temp = null;
		
		wonItems = items;
		// The winnings list uses parallel arrays sized to the number of items. Rarity is looked up
		// only for ids above -1; for other ids it stays 0.
		itemWinnings.textures = new Texture2D[items.Length];
		itemWinnings.rarities = new int[items.Length];
		itemWinnings.counts = new string[items.Length];
		itemWinnings.names = new string[items.Length];
		itemWinnings.CalcRows ();
		itemWinnings.selected = -1;
		
		for(int i = 0; i < items.Length; i++)
		{
			itemWinnings.textures[i] = items[i].thumbnail;
			
			if(items[i].itemID > -1)
			{
				temp = InventoryController.theInstance.masterItemList[items[i].itemID].getInventoryItem();
				itemWinnings.rarities[i] = temp.rarity;
			}
				
			itemWinnings.counts[i] = items[i].count.ToString("#,#");
			itemWinnings.names[i] = items[i].itemName;
		}
		
		
		// Amounts of zero or less are stored as -1, so CheckDrawCHX skips them.
		if(xp > 0)
			xpWon = xp;
		else
			xpWon = -1;
		
		if(coins > 0)
			coinsWon = coins;
		else
			coinsWon = -1;
		
		if(honors > 0)
			honorsWon = honors;
		else
			honorsWon = -1;
		
		luckLabel.activeSelf = false;
		itemWinnings.activeSelf = true;
		winText.activeSelf = true;
		dummyWinning.activeSelf = true;
		
		itemWindow.title.text = itemRef.itemName;
		
		// Each opening lowers boxCount by one. For example, 3 becomes 2: Open All shows (2 > 1)
		// and Open shows. Then 1 hides Open All, and 0 hides Open and relabels Cancel as Close.
		// Open All sets the count to 0 beforehand, so its results take the else branch.
		if(boxCount > 0)
		{
			boxCount--;
			itemWindow.title.text += " (" + boxCount.ToString() + ")";
			
			openAllButton.activeSelf = boxCount > 1;
			confirmButton.activeSelf = boxCount > 0;
			
			cancelButton.text = boxCount <= 0 ? closeText : cancelText;
		}
		else
		{
			openAllButton.activeSelf = confirmButton.activeSelf = false;
			cancelButton.text = closeText;
		}
	}
	
	void SetFadeOut(bool b)
	{
		// fadeOut is a single flag; OnUpdate clears it after closing one window and sets it again
		// only when fadeBoth chains a second fade.
		if(b)
			LogMgr.Log (LogCategory.Important, "set fadeout from (stack)");
		fadeOut = b;
	}
	 						
	public static void SetDefaultPayOption(int o)
	{
		// The static default lasts across windows and also sets the current purchaseMethod, which
		// CanAfford and the price texts read.
		defaultPayOption = o;
		instance.SetPurchaseMethod (defaultPayOption);
	}
	
	void SetPurchaseMethod(int m)
	{
		purchaseMethod = m;
	}
	
	public virtual bool CanAfford()
	{
		// Selling always reports false; OnItemButton never checks affordability for a sale.
		if(bsud == 1)
			return false;
		
		int b = 0;
		
		// On the buy tab the cost is multiplied by the quantity, while rentals, unlocks and
		// upgrades use the base cost. For example, 3 at 250 coins makes 750, which a 700-coin
		// balance cannot afford. Any other bsud, including 4, leaves both numbers at 0 and returns
		// true.
		bool coinsCharged = method.selectedTab == buyTab;
		
		bool usingCoins = purchaseMethod == 0;
		
		int finalCost = 0;
		
		switch (bsud)
		{
			case 0:
				if(coinsCharged)
				{
					if(usingCoins)
					{
						finalCost = goodQuantity * baseCoinCost;
						b = controller.GetCoinsInBank ();
					}
					else
					{
						finalCost = goodQuantity * baseHonorCost;
						b = controller.GetHonorInBank ();
					}
				}
				else
				{
					if(usingCoins)
					{
						finalCost = baseCoinCost;
						b = controller.GetCoinsInBank ();
					}
					else
					{
						finalCost = baseHonorCost;
						b = controller.GetHonorInBank ();
					}
				}
				break;
			case 2:
				if(usingCoins)
				{
					finalCost = baseCoinCost;
					b = controller.GetCoinsInBank ();
				}
				else
				{
					finalCost = baseHonorCost;
					b = controller.GetHonorInBank ();
				}
				break;
			case 3:
				if(usingCoins)
				{
					finalCost = baseCoinCost;
					b = controller.GetCoinsInBank ();
				}
				else
				{
					finalCost = baseHonorCost;
					b = controller.GetHonorInBank ();
				}
				break;
			default:
				break;
		}
		
		return b >= finalCost;
	}
	
	public virtual void CheckUpgrade()
	{
		// The upgrade info is fetched again on every poll, so the tier and prices follow the
		// server state while the window stays open.
		extraInfo = controller.GetUpgradeInfo(itemRef.itemID);
				
				// The "upgrade" flag must be a boxed bool true. Otherwise the window closes
				// through OnItemButton(null), which only fades it out.
				bool canUp = object.Equals(extraInfo["upgrade"], true);
				
				if(canUp)
				{
					goodQuantity = 1;
					
					method.SetValues (new string[] {Language.getText("Store", "Upgrade").ToUpper()});
					method.ResetTooltips ();
					method.selectedTab = 0;
					method.UpdateContents ();
					// The tier shows as current/max, for example "2/5"; "coins" must be a boxed
					// int, while honor is optional.
					tierInfo.text = extraInfo["curTier"].ToString() + "/" + extraInfo["maxTier"].ToString();
					tierLabel.activeSelf = true;
					tierInfo.activeSelf = true;
	
					confirmButton.text = method.tabs[0].text;
					confirmButton.activeSelf = true;
					
					coins.active = coins.activeSelf = true;
	
					// baseHonorCost < 0 means you can't buy that item with honor
					baseCoinCost = (int)extraInfo["coins"];
					
					coins.activeSelf = baseCoinCost > 0;
					
					honor.active = false;
					honor.activeSelf = extraInfo.ContainsKey("honor");
					if(honor.activeSelf)
						baseHonorCost = (int)extraInfo["honor"];
					else
						baseHonorCost = -1;
					
					// When only one currency is priced, both toggles hide and the choice is fixed
					// to it: coins when honor is -1, honor otherwise.
					if(coins.activeSelf && honor.activeSelf)
					{
						 if(defaultPayOption == 1)
						{
							coins.active = false;
							honor.active = true;
						}
					}
					
					if(baseHonorCost > 0 && baseCoinCost > 0)
					{
						SetPurchaseMethod(defaultPayOption);
					}
					else
					{	
						if(baseHonorCost == -1)
						{
							coins.activeSelf = false;
							honor.activeSelf = false;
							currencyLabel.tex = GUIControl.CoinTex;
							SetDefaultPayOption(0);
							priceTotal.text = (baseCoinCost).ToString ("#,#");
						}
						else
						{
							coins.activeSelf = false;
							honor.activeSelf = false;
							currencyLabel.tex = GUIControl.HonorTex;
							SetDefaultPayOption(1);
							priceTotal.text = (baseHonorCost).ToString ("#,#");
						}
						
						SetPurchaseMethod(defaultPayOption);
					}
					
					method.activeSelf = false;
					
					coins.text = baseCoinCost.ToString("#,#");
					honor.text = baseHonorCost.ToString("#,#");
					
					// Simulating a click on the selected currency refreshes the total and stores
					// the default pay option through the same code as a user click.
					if(coins.active)
						OnItemButton(coins);
					else
						OnItemButton(honor);
					
				
					
				}
				else
				{
					OnItemButton(null);
				}
	}
	
	public virtual void CheckDrawCHX()
	{
		// Draw call for dummyWinning. It lays out right to left from the placeholder's right edge:
		// XP, then honor, then coins, each drawn as an amount label followed by a square icon to
		// its left, sized to the text height, with 5 pixels between entries.
		if(winText.activeSelf)
		{
			GUIContent gc = new GUIContent();
			Rect pos = dummyWinning.GetAlignedPos ();
			Vector2 textSize = new Vector2();
			
			
			GUIStyle top = new GUIStyle(GUIControl.TheSkin.label);
			top.fontSize = dummyWinning.fontSize;
			top.alignment = dummyWinning.alignment;
			
			if(xpWon > 0)
			{
				gc.text = xpWon.ToString("#,#");
				textSize = top.CalcSize (gc);
				
				pos.xMin = pos.xMax - textSize.x;
				pos.height = textSize.y;
				
				GUI.Label (pos, gc, top);
				
				pos.x -= pos.height;
				pos.width = pos.height;
				
				GUI.DrawTexture(pos, GUIControl.XPTex);
				
				// Moving left past the icon plus the gap makes the next entry's right edge end
				// there, because each entry starts by setting xMin relative to the current xMax.
				pos.x -= pos.height + 5;
			}
			if(honorsWon > 0)
			{
				gc.text = honorsWon.ToString("#,#");
				textSize = top.CalcSize (gc);
				
				pos.xMin = pos.xMax - textSize.x;
				pos.height = textSize.y;
				
				GUI.Label (pos, gc, top);
				
				pos.x -= pos.height;
				pos.width = pos.height;
				
				GUI.DrawTexture(pos, GUIControl.HonorTex);
				
				pos.x -= pos.height + 5;
			}
			
			
	
			
			if(coinsWon > 0)
			{
				gc.text = coinsWon.ToString("#,#");
				textSize = top.CalcSize (gc);
				
				pos.xMin = pos.xMax - textSize.x;
				pos.height = textSize.y;
				
				GUI.Label (pos, gc, top);
				
				pos.x -= pos.height;
				pos.width = pos.height;
				
				GUI.DrawTexture(pos, GUIControl.CoinTex);
			}
		}
	}
	
	private void OnClickedWinnings(GUIControl c)
	{
		// Clearing the selection on every click keeps the winnings list from showing a selected
		// item.
		itemWinnings.selected = -1;
	}
	
	void DrawRewardInfo()
	{
		// Draw call for rewardContent. The line height is measured once on "A" at the 12-point
		// title size and reused for the smaller rows. Amount rows end at 67% of the width, with
		// their icon just to the right.
		GUIContent gc = new GUIContent("A");
		float pad = 3 * GUIControl.screenRatio.y;
		
		Rect pos = rewardWindow.contentArea.GetAlignedPos ();
		
		rewardStyle.fontSize = (int)(12 * GUIControl.screenRatio.y);
		rewardStyle.alignment = TextAnchor.MiddleCenter;
		
		
		// pad is 3 pixels times the vertical screen ratio. Icons are inset by it on each side, so
		// at ratio 1 an icon's side is the text height minus 6.
		float lineHeight = rewardStyle.CalcSize (gc).y;
		
		Rect labelRect = new Rect(5, 5, pos.width - 10, lineHeight);
		Rect pos2;
		
		GUI.color = new Color(1,1,1,alpha);
		
		GUI.Label (labelRect, rewardString + rewardInfo, rewardStyle);
		
		labelRect.y += lineHeight;
		
		rewardStyle.fontSize = (int)(10 * GUIControl.screenRatio.y);
		
		GUI.color = Color.green;
		
		GUI.color = WithAlpha(GUI.color, alpha);
		GUI.Label (labelRect, rewardAwarded, rewardStyle);
		
		labelRect.y += lineHeight;
		
		
		if(rewardItem != null)
		{
			gc.text = rewardItem.itemName;
			pos2 = labelRect;
			pos2.size = rewardStyle.CalcSize (gc);
			// The item name is right-aligned at the 67% mark, and the thumbnail square sits
			// immediately after it at full row height.
			pos2.x = labelRect.width * 0.67f - pos2.width;
			GUI.color = Color.yellow;
			GUI.color = WithAlpha(GUI.color, alpha);
			GUI.Label (pos2, rewardItem.itemName, rewardStyle);
			
			GUI.color = Color.white;
			GUI.color = WithAlpha(GUI.color, alpha);
			pos2.x = pos2.xMax;
			pos2.width = pos2.height = pos2.height;
			GUI.DrawTexture (pos2, rewardItem.thumbnail);
			
			labelRect.y += lineHeight;	
		}
		if(rewardCoins != string.Empty)
		{
			gc.text = rewardCoins;
			pos2 = labelRect;
			pos2.size = rewardStyle.CalcSize (gc);
			pos2.x = labelRect.width * 0.67f - pos2.width;
			GUI.color = Color.yellow;
			GUI.color = WithAlpha(GUI.color, alpha);
			GUI.Label (pos2, rewardCoins, rewardStyle);
			GUI.color = Color.white;
			GUI.color = WithAlpha(GUI.color, alpha);
			pos2.x = pos2.xMax + pad;
			pos2.y += pad;
			pos2.width = pos2.height = pos2.height - pad * 2;
			GUI.DrawTexture (pos2, GUIControl.CoinTex);
		
			labelRect.y += lineHeight;		
		}
		if(rewardHonors != string.Empty)
		{
			gc.text = rewardHonors;
			pos2 = labelRect;
			pos2.size = rewardStyle.CalcSize (gc);
			pos2.x = labelRect.width * 0.67f - pos2.width;
			GUI.color = Color.yellow;
			GUI.color = WithAlpha(GUI.color, alpha);
			GUI.Label (pos2, rewardHonors, rewardStyle);
			GUI.color = Color.white;
			GUI.color = WithAlpha(GUI.color, alpha);
			pos2.x = pos2.xMax + pad;
			pos2.y += pad;
			pos2.width = pos2.height = pos2.height - pad * 2;
			GUI.DrawTexture (pos2, GUIControl.HonorTex);
		
			labelRect.y += lineHeight;		
		}
		if(rewardXP != string.Empty)
		{
			gc.text = rewardXP;
			pos2 = labelRect;
			pos2.size = rewardStyle.CalcSize (gc);
			pos2.x = labelRect.width * 0.67f- pos2.width;
			GUI.color = Color.yellow;
			GUI.color = WithAlpha(GUI.color, alpha);
			GUI.Label (pos2, rewardXP, rewardStyle);
			GUI.color = Color.white;
			GUI.color = WithAlpha(GUI.color, alpha);
			pos2.x = pos2.xMax + pad;
			pos2.y += pad;
			pos2.width = pos2.height = pos2.height  - pad * 2;
			GUI.DrawTexture (pos2, GUIControl.XPTex);
		}
		
		GUI.color = Color.white;
	}
	
	void DrawQuantityField()
	{
		GUI.color = new Color(1,1,1,alpha);
		
		// Draws a plain TextField instead of the control's own drawing, so that it can carry a
		// control name.
		Rect pos = quantityField.GetAlignedPos ();
		
		if(quantityField.useBGTex && quantityField.bgTex != null)
			GUI.DrawTexture(pos, quantityField.bgTex);
		
		quantityStyle.fontSize = (int)(quantityField.baseFontSize * GUIControl.screenRatio.y);
		
		// The name "cquan" lets OnDraw detect focus with GUI.GetNameOfFocusedControl and clean the
		// text while the player types.
		GUI.SetNextControlName("cquan");
		
		quantityText = GUI.TextField(pos, quantityText, quantityStyle);
		
		GUI.color = Color.white;
	}
}
