/*
 * Shows a single shared pop-up list with IMGUI and reports which entry was picked. Callers run
 * open, or the dropdown wrapper popupMenu, from their own OnGUI every frame. On a Repaint with the
 * mouse over the control, open copies the entries and callback into static fields and enables the
 * one live instance. Update turns mouse presses and releases into show and close steps, and OnGUI
 * animates the rows, tracks the hovered row and runs the callback once the menu has closed.
 */
using UnityEngine;

[System.Serializable]
public class MenuController : MonoBehaviour
{
	private static string[] items;
	private static Rect menuRect;

	private static Rect lastRect;
	private static ClickMode clickMode;
	/// <summary>
	/// Index of the hovered row, or -1; only the live instance writes it, and Update copies it into
	/// newSelected when the menu closes.
	/// </summary>
	private int mouseOver = -1;
	private static System.Action<object,string> actionCallback;
	private static object reference;


	private static MenuController theInstance;
	private static bool showMenu = false;
	private static bool closeMenu = false;
	/// <summary>
	/// Time of the last show or close step; it drives the 0.15 s open/close animation and the 0.3 s
	/// hold-and-release pick.
	/// </summary>
	private static float clickTimer = 0;
	/// <summary>
	/// Set by open or popupMenu during a caller's OnGUI and cleared each Update, so a menu whose
	/// owner stopped drawing it gets closed.
	/// </summary>
	private static bool currentMenuDrawn = false;
	private static int menuheight;

	public virtual void Awake ()
	{
		// A later copy destroys its own GameObject, which keeps the static state tied to one
		// instance.
		if (theInstance)
			Destroy (gameObject);
		else
		{
			theInstance = this;
			// Starts disabled so Update and OnGUI only run after open has armed a menu.
			enabled = false;
		}
	}
	
	public virtual void Update ()
	{
		if (showMenu && !currentMenuDrawn)
		{
			showMenu = false;
			closeMenu = true;
			clickTimer = Time.time;
			newSelected = mouseOver;
		}
		currentMenuDrawn = false;
		
		// While the menu is shown, either button closes it; otherwise only the buttons allowed by
		// clickMode open it.
		if (((showMenu || clickMode == ClickMode.LeftClick || clickMode == ClickMode.Both) && Input.GetMouseButtonDown (0)) || 
			((showMenu || clickMode == ClickMode.RightClick || clickMode == ClickMode.Both) && Input.GetMouseButtonDown (1)))
		{
			if (!showMenu && !closeMenu)
			{
				// menuRect holds screen coordinates, and mousePosition counts y from the bottom,
				// hence the flip against Screen.height.
				Rect controlRect = new Rect (menuRect.x, menuRect.y, lastRect.width, lastRect.height);
				if (!controlRect.Contains (new Vector2 (Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
				{
					showMenu = false;
					closeMenu = true;
					theInstance.enabled = false;
					return;
				}
			}
			if (showMenu)
			{
				showMenu = false;
				closeMenu = true;
				clickTimer = Time.time;
				newSelected = mouseOver;
			}
			else
			{
				showMenu = true;
				clickTimer = Time.time;
			}
		}
		if (showMenu)
			if (Input.GetMouseButtonUp (0) || Input.GetMouseButtonUp (1))
				if (Time.time - clickTimer > 0.3f)
				{
					showMenu = false;
					closeMenu = true;
					clickTimer = Time.time;
					newSelected = mouseOver;
				}
	}
	
	public virtual void OnGUI ()
	{
		GUI.skin = GameControllerScript.rcskin;
		GUI.depth = -212;

		// Scales from 12 at widths up to 800 to 20 at 1280 and above; e.g. a width of 1040 gives
		// 240/480*8+12 = 16.
		int fontSize  = (int) (Mathf.Max (0, Mathf.Min(Screen.width, 1280) - 800) / 480f * (8.0f) + 12);
		GUI.skin.label.fontSize = fontSize;
		GUI.skin.button.fontSize = fontSize;		
		
		GUI.skin.box.padding = new RectOffset (0, 0, 0, 0);
		if (showMenu || !showMenu && Time.time - clickTimer < 0.15f)
		{
			// Goes from 0 to 1 over 0.15 s; when closing it is reversed so the menu shrinks back.
			float multiplier = Mathf.Min ((Time.time - clickTimer) / 0.15f, 1);
			if (!showMenu)
				multiplier = 1 - multiplier;
			// With no selection the list starts one row below the button top; otherwise it moves
			// up by whole rows, e.g. menuheight 20 and selected 2 gives menuRect.y - 22*2 - 4 = y
			// - 48 when fully open.
			int offset = selected == -1 ? (int) (menuRect.y + menuRect.height / items.Length) : (int) (menuRect.y - (menuheight+2) * selected * multiplier - 4);
			Rect aRect = new Rect (menuRect.x - 3, offset, menuRect.width, menuRect.height * multiplier);
			if (aRect.y < 0)
				aRect.y = 0;
			if (aRect.y + aRect.height > Screen.height)
				aRect.y = Screen.height - aRect.height;
            
            
			GUI.color = new Color (1, 1, 1, 0.3f * multiplier);
			GUI.Box (new Rect (aRect.x - 1, aRect.y - 3, aRect.width + 2, aRect.height + 7), "");
			GUI.color = new Color (0, 0, 0, 0.95f * multiplier);
			GUI.Box (new Rect (aRect.x, aRect.y-2, aRect.width, aRect.height + 5), "");
			GUI.color = new Color (1, 1, 1, 1 * multiplier);
			GUILayout.BeginArea (aRect);
			GUILayout.BeginHorizontal ();
			GUILayout.Space (3);
			GUILayout.BeginVertical ();
			bool changeIfNoHit = true;
			for (int i = 0; i < items.Length; i++)
			{
				if (mouseOver == i)
					GUI.color = new Color (1, 1, 1, 1*multiplier);
				else if( i % 2 == 0)
					GUI.color = new Color (1, 1, 1, 0.06f*multiplier);
				else
					GUI.color = new Color (1, 1, 1, 0.04f*multiplier);
				GUILayout.BeginHorizontal ("Box", GUILayout.Height (menuheight + 2), GUILayout.ExpandWidth (true));
				if (mouseOver == i)
					GUI.color = Color.black;
				else
					GUI.color = Color.white;
				GUILayout.Space (1);
				GUILayout.BeginVertical ();
				GUILayout.Space (1);
				GUILayout.Label (items [i], GUILayout.Height (menuheight ));
				GUILayout.Space (1);
				GUILayout.EndVertical ();
				GUILayout.EndHorizontal ();
				GUI.color = Color.white;
				// GetLastRect is only meaningful for the row just laid out, so hover is tested
				// right after each row.
				if ((GUILayoutUtility.GetLastRect ()).Contains (Event.current.mousePosition))
				{
					mouseOver = i;
					changeIfNoHit = false;
				}
				GUI.color = new Color (1,1,1,1*multiplier);
			}
			// Clearing the hover only on Repaint keeps a Layout pass, where no row reports a hit,
			// from wiping mouseOver.
			if (Event.current.type == EventType.Repaint)
			{
				if (changeIfNoHit)
					mouseOver = -1;
			}
			GUILayout.EndVertical ();
			GUILayout.Space (3);
			GUILayout.EndHorizontal ();
			GUILayout.EndArea ();
        }
		else if (closeMenu)
		{
			theInstance.enabled = false;
			// When a popupMenu owns the menu, closeMenu stays set so that control's next open call
			// can collect newSelected.
			if (popupMenuControlID == -1)
				closeMenu = false;
			if (newSelected != -1 && actionCallback != null)
				actionCallback (reference, items[newSelected]);
		}
	}

	/// <summary>
	/// Turns the chosen text back into an index; if entries repeat, the last match wins.
	/// </summary>
	private void popupMenuCallBack (object obj, string action)
	{
		for (int i = 0; i < items.Length; i++)
			if (action == items [i])
				selected = i;
	}

	public static bool isVisible ()
	{
		// False during the closing animation, even though rows are still drawn.
		return showMenu;
	}

	public static int popupMenu (string[] menus, int index, int controlID)
	{
		return popupMenu (menus, index, controlID, 20);
	}

	private static int popupMenuMouseOver = -1;
	private static int popupMenuControlID = -1;
	public static int popupMenu (string[] menus, int index, int controlID, int menuheight)
	{
		float oldAlpha=GUI.color.a;
		// popupMenuMouseOver comes from the previous Repaint, so the hovered dropdown button is
		// dimmed to 0.6 alpha.
		if (popupMenuMouseOver == controlID)
			GUI.color=new Color (GUI.color.r, GUI.color.g, GUI.color.b, 0.6f);
		int maxWidth = 0;
		for (int i = 0; i < menus.Length; i++)
			maxWidth = (int)Mathf.Max (maxWidth, GUI.skin.label.CalcSize(new GUIContent (menus[i])).x+20);
		MenuController.menuheight = menuheight;

		// The button is as wide as the widest entry plus 20, and at least 120.
		GUILayout.Box (menus [index], "DropdownButton", GUILayout.Height (menuheight), GUILayout.Width (Mathf.Max (120, maxWidth)));
        
		GUI.color=new Color (GUI.color.r, GUI.color.g, GUI.color.b, oldAlpha);
		Rect lastRect = GUILayoutUtility.GetLastRect ();

		if (Event.current.type == EventType.Repaint)
			if (lastRect.Contains (Event.current.mousePosition))
				popupMenuMouseOver = controlID;
			else if (controlID == popupMenuMouseOver)
				popupMenuMouseOver = -1;

		if (controlID == popupMenuControlID)
			currentMenuDrawn = true;

		// Returns the menu's selected index only when GUI is enabled, no other control holds the
		// menu and open returns true; otherwise it returns the index passed in.
		return !(GUI.enabled && ((!theInstance.enabled) || controlID == popupMenuControlID)
			&& MenuController.open (controlID, new Rect (lastRect.x + 3, lastRect.y + 3, lastRect.width, lastRect.height), menus, index, ClickMode.Both, null, theInstance.popupMenuCallBack)) ? index : selected;
	}

	private static int selected = -1;
	private static int newSelected = -1;
    
	public static bool open (int controlID, Rect rect, string[] items, int selected, ClickMode clickMode, object reference, System.Action<object,string> callback)
	{
		Event e = Event.current;
		if (showMenu || !showMenu && Time.time - clickTimer < 0.15f)
		{
			currentMenuDrawn = true;
			return true;
		}
		else if (!theInstance.enabled && closeMenu && newSelected != -1)
		{
			if (popupMenuControlID == controlID)
			{
				closeMenu = false;
				MenuController.selected = newSelected;
				newSelected = -1;
				popupMenuControlID = -1;
				return true;
			}
			else
				return false;
		}
		
		if (e.type == EventType.Repaint)
		{
			if (!theInstance.enabled)
			{
				menuheight = (int)rect.height;
				Vector2 screenPoint = GUIUtility.GUIToScreenPoint (new Vector2 (rect.x, rect.y));
				menuRect.x = screenPoint.x;
				menuRect.y = screenPoint.y;
				// Each row takes menuheight plus 2; e.g. 5 entries at height 20 give 110.
				menuRect.height = items.Length * (menuheight + 2);
				menuRect.width = rect.width;
				lastRect = rect;
			}
			
			if (lastRect.Contains (e.mousePosition))
			{
				if (!theInstance.enabled)
				{
					if (controlID == -1){
						// Entries are replaced in the caller's array with Language.getText results
						// under "Friends".
						for(int i =0;i < items.Length;i++)
							items[i] = Language.getText("Friends", items[i]);
					}
					MenuController.items = items;
					MenuController.clickMode = clickMode;
					MenuController.selected = selected;
					MenuController.reference = reference;
					popupMenuControlID = controlID;
					newSelected = -1;
					closeMenu = false;
					actionCallback = callback;
					// Hovering arms the instance so Update can react to the next click; moving off
					// the control disarms it below.
					theInstance.enabled = true;
					return true;
				}
			}
			else if (theInstance.enabled)
			{
				if (theInstance.enabled)
					theInstance.enabled = false;
				return false;
			}
		}
		return false;
	}
	
	public static void close ()
	{
		// Only disarms a hovered but unopened menu, leaving an open or closing one alone.
		if (!showMenu && !closeMenu)
			if (theInstance.enabled)
				theInstance.enabled = false;
	}
    
	public virtual void Main ()
	{}
}
