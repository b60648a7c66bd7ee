/*
 * Runs a store screen on Unity's immediate-mode GUI. It keeps one live instance, holds store state
 * in static fields filled from binary server messages, and draws a payment confirmation window
 * plus price and outlined-text widgets. askPayment stores the request on the instance and raises
 * askPaymentWindowVisible. drawGUI, called during a GUI pass, then draws that window until Cancel
 * or a successful Buy clears the flag. receivedStoreItems rebuilds the store list, and
 * receivedStoreItem routes one item's details to whichever of itemInfo, storeBuyItem, the selected
 * list entry or the bundle selection it matches. The static entry points dereference theInstance,
 * so Awake must have run first.
 */
using UnityEngine;
using System;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class StoreManager : MonoBehaviour
{
    public GUIStyle centeredText;
    [NonSerialized]
    public static StoreManager theInstance = null;

    [NonSerialized]
    public static string token;

    [NonSerialized]
    public static InventoryItem selectedGift;

    [NonSerialized]
    private static int selectedItem = -1;

    [NonSerialized]
    private static int screenIndex = 0;

    [NonSerialized]
    public static bool askPaymentWindowVisible = false;

    [NonSerialized]
    public static bool showPurchaseCoinsUI = false;

    [NonSerialized]
    public static UnityScript.Lang.Array storeItems;

    [NonSerialized]
    public static InventoryItem storeBuyItem;
    [NonSerialized]
    public static InventoryItem[] storePackageItems;
    [NonSerialized]
    public static InventoryItem variantSelectedItem;
    [NonSerialized]
    private static bool showItemUI = false;
    [NonSerialized]
    private static InventoryItem bundleSelectedItem;

    [NonSerialized]
    public InventoryItem itemInfo;

    public PriceGroup[] priceList;

    public bool useEPIN = false;

    public float promoBonus = 0.5f;
    /// <summary>
    /// Currency choice in the payment window. The coins toggle writes it directly and the honors
    /// toggle writes its inverse, so one currency is selected at a time.
    /// </summary>
    private bool buyWithCoins = true;

    /// <summary>
    /// Cleared whenever receivedStoreItem runs.
    /// </summary>
    private bool waitForItemInfoReceived;

    static Vector2 scrollPosition = Vector2.zero;
    public int selectedCountry = 0;
    public Texture coinIcon;
    public Texture honorsIcon;
    public Texture2D[] flags;
    public Texture2D[] flags2;


    static string[] screenTabs = { "Equipped", "Inventory", "Store" };

    void Awake()
    {
        // Only the first instance survives. Later copies destroy their GameObject so the static
        // theInstance keeps pointing at the same object.
        if (theInstance)
            Destroy(gameObject);
        else
            theInstance = this;
    }

    /// <summary>
    /// Picks the first unit whose threshold timeLeft is under, divides and rounds. For example,
    /// 5400 is not under 3600 but is under 86400, so 5400 / 3600 = 1.5 rounds to 2 and fills the
    /// "^0h" text. A negative time gives an empty string.
    /// </summary>
    public static string formatExpiration(float timeLeft)
    {
        if (timeLeft < 0)
            return "";

        if (timeLeft < 60)
            return Language.getText("Character", "^0s").Replace("^0", Mathf.Round(timeLeft) + "");
        if (timeLeft < 3600)
            return Language.getText("Character", "^0m").Replace("^0", Mathf.Round(timeLeft / 60) + "");
        if (timeLeft < 86400)
            return Language.getText("Character", "^0h").Replace("^0", Mathf.Round(timeLeft / 3600) + "");
        else
        {
            return Language.getText("Character", "^0d").Replace("^0", Mathf.Round(timeLeft / 86400) + "");
        }
    }
    public virtual void purchaseCoins()
    {
        purchaseCoins(true);
    }

    /// <summary>
    /// In China login mode the payment is handed to the hosting page through
    /// Application.ExternalCall. Every other mode opens the buy-coins window, and Mac mode also
    /// asks StoreKitBridge for its product list.
    /// </summary>
    public virtual void purchaseCoins(bool openGUI)
    {
        if (LobbyController.loginMode == LoginMode.China)
        {
            Application.ExternalCall("showPaymentWindow");
        }
        else
        {
            NavMenuViewController.openBuyCoinsWindow();
            if (LobbyController.loginMode == LoginMode.Mac)
                StoreKitBridge.instance.requestAllProducts();
        }
    }



    public virtual void closePurchaseCoins()
    {
        showPurchaseCoinsUI = false;
    }

    string purchaseWindowTitle;
    string purchaseWindowCaption;
    int purchaseWindowHonors;
    int purchaseWindowCoins;
    object purchaseWindowCallback;

    /// <summary>
    /// Only records the request; nothing appears until drawGUI runs. Pass -1 for honors or coins to
    /// offer just the other currency. The callback is coerced to ICallable on every draw, so it
    /// must be callable.
    /// </summary>
    public static void askPayment(string title, string caption, int honors, int coins, object callback)
    {
        theInstance.purchaseWindowTitle = title;
        theInstance.purchaseWindowCaption = caption;
        theInstance.purchaseWindowHonors = honors;
        theInstance.purchaseWindowCoins = coins;
        theInstance.purchaseWindowCallback = callback;

        askPaymentWindowVisible = true;
    }

    /// <summary>
    /// Draws a 370x250 panel centred horizontally at 30% of screen height. Buy checks the balance
    /// for the chosen currency before invoking the callback, and it closes the window only after
    /// the callback has run.
    /// </summary>
    public virtual void drawAskPaymentWindow(string title, string caption, int honors, int coins, ICallable callback)
    {
        Rect r = new Rect();
        r = new Rect(Screen.width / 2 - 185, Screen.height * 0.3f - 75, 370, 250);

        GUI.color = new Color(0.1f, 0.1f, 0.1f, 1);
        GUILayout.BeginArea(r, GUI.skin.customStyles[14]);
        GUI.color = Color.white;

        GUI.backgroundColor = new Color(.7f, .7f, .7f, 1);
        GUILayout.BeginHorizontal("TitleBar");
        GUI.backgroundColor = Color.white;
        GUILayout.Space(10);

        // The label style is shared by every label in the skin, so the size is raised by 2 for the
        // title and restored right after.
        GUI.skin.label.fontSize = GUI.skin.label.fontSize + 2;
        GUILayout.Label(title);
        GUI.skin.label.fontSize = GUI.skin.label.fontSize - 2;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();


        GUILayout.BeginHorizontal(); //outer margin
        GUILayout.Space(15);

        GUILayout.BeginVertical();
        GUILayout.Space(10);

        GUILayout.Label(caption);
        GUILayout.Space(5);

        // This changes the skin's PageCircle style in place, so the zero content offset and the -9
        // top overflow stay on it for every later use.
        GUIStyle g = GUI.skin.GetStyle("PageCircle");

        int a = 0;
        Vector2 v2 = g.contentOffset;
        float tempa = v2.y = a;
        g.contentOffset = v2;
        g.overflow.top = -9;

        if (coins > -1)
        {
            GUILayout.BeginHorizontal();

            GUILayout.Space(5);
            // A toggle appears only when both prices are offered; with a single currency it is
            // shown as a plain label.
            if (honors > -1 && coins > -1)
                buyWithCoins = GUILayout.Toggle(buyWithCoins, Language.getText("Coins"), g, GUILayout.Height(30), GUILayout.Width(r.width * 0.45f));
            else
                GUILayout.Label(Language.getText("Coins"), GUILayout.Height(30), GUILayout.ExpandWidth(true));
            GUILayout.FlexibleSpace();
            drawCoins(coins,0, LobbyController.scaleRatio);
            GUILayout.Space(20 + 5 * LobbyController.scaleRatio);

            GUILayout.EndHorizontal();
        }

        if (honors > -1)
        {
            GUILayout.BeginHorizontal();

            GUILayout.Space(5);
            // The toggle shows and writes back the inverse of buyWithCoins, so clicking Honor
            // Points switches the choice away from coins.
            if (honors > -1 && coins > -1)
                buyWithCoins = !GUILayout.Toggle(!buyWithCoins, Language.getText("Honor Points"), g, GUILayout.Height(30), GUILayout.Width(r.width * 0.45f));
            else
                GUILayout.Label(Language.getText("Honor Points"), GUILayout.Height(30), GUILayout.ExpandWidth(true));
            GUILayout.FlexibleSpace();
            drawHonors(honors,0, LobbyController.scaleRatio);
            GUILayout.Space(20);

            GUILayout.EndHorizontal();
        }

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(Language.getText("Cancel"), "BorderedButton", GUILayout.MinWidth(100)) || SocialController.userCancelled())
            askPaymentWindowVisible = false;
        GUILayout.Space(10);
        if (GUILayout.Button(Language.getText("Store", "Buy"), "BorderedButton", GUILayout.MinWidth(100)) || SocialController.clickDefault())
        {
            // For example, a 500-coin price with 300 credits opens the coin purchase flow, shows a
            // message and returns with the window still open. Too few honor points only shows a
            // message.
            if (buyWithCoins && coins > InventoryController.credits)
            {
                purchaseCoins();
                GameControllerScript.displayMessageDialog(Language.getText("Store", "You don't have enough Coins!"));
                return;
            }
            else if (!buyWithCoins && honors > InventoryController.honorPoints)
            {
                GameControllerScript.displayMessageDialog(Language.getText("Store", "You don't have enough Honor Points!"));
                return;
            }

            // The callback receives true for paying with coins and false for honor points. If a
            // currency was not offered, the argument is forced to the other one.
            if (honors == -1)
                callback.Call(new object[] { true });
            else if (coins == -1)
                callback.Call(new object[] { false });
            else
                callback.Call(new object[] { buyWithCoins });

            askPaymentWindowVisible = false;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(20);
        GUILayout.EndVertical();

        GUILayout.Space(15);
        GUILayout.EndHorizontal(); //outer margin end

        GUILayout.EndArea();

        // With alpha set to zero, an invisible button covering the whole panel takes any click
        // inside it that the panel's own controls did not use.
        int b = 0;
        Color c = GUI.color;
        float tempb = c.a = b;
        GUI.color = c;

        if (GUI.Button(r, ""))
        {
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// Must be called from a GUI pass. The payment window is hidden while showPurchaseCoinsUI is
    /// true, but askPaymentWindowVisible keeps it pending.
    /// </summary>
    public virtual void drawGUI()
    {
        if (askPaymentWindowVisible && !showPurchaseCoinsUI)
            drawAskPaymentWindow(purchaseWindowTitle, purchaseWindowCaption, purchaseWindowHonors, purchaseWindowCoins, (ICallable)Boo.Lang.Runtime.RuntimeServices.Coerce(purchaseWindowCallback, typeof(ICallable)));
    }

    public virtual void drawCoins(int price, int width)
    {
        drawCoins(price, width, InventoryController.credits, 1);
    }

    public virtual void drawCoins(int price, int width, float scale)
    {
        drawCoins(price, width, InventoryController.credits, scale);
    }

    /// <summary>
    /// Text is green when coins covers the price and red otherwise. A price of 0 shows "Free" with
    /// no icon. Otherwise "#,0" adds group separators, for example 12500 becomes "12,500" in an
    /// English culture. A width of 0 lets the layout size the row, and the -5 space tightens its
    /// right edge.
    /// </summary>
    public virtual void drawCoins(int price, int width, int coins, float scale)
    {
        if (width == 0)
            GUILayout.BeginHorizontal();
        else
            GUILayout.BeginHorizontal(GUILayout.Width(width));
        GUILayout.FlexibleSpace();
        if (price <= coins)
            GUI.color = Color.green;
        else
            GUI.color = Color.red;

        if (price == 0)
            drawOutlinedText(Language.getText("Store", "Free"));
        else
        {
            drawOutlinedText(price.ToString("#,0"));
            GUI.color = Color.white;
            GUILayout.Label(coinIcon, GUILayout.Height(24 * scale));
        }
        GUILayout.Space(-5);
        GUILayout.EndHorizontal();

        GUI.color = Color.white;
    }

    /// <summary>
    /// Unlike drawCoins, this sets no affordability colour, so the number is drawn in whatever
    /// GUI.color the caller set.
    /// </summary>
    public virtual void drawCoinsCentered(int price)
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        drawOutlinedText(price.ToString("#,0"));
        GUI.color = Color.white;
        GUILayout.Label(coinIcon, GUILayout.Height(20));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUI.color = Color.white;
    }

    /// <summary>
    /// A price of zero or less shows an empty label next to the icon.
    /// </summary>
    public virtual void drawHonorsCentered(int price)
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (price > 0)
            drawOutlinedText(price.ToString("#,0"));
        else
            drawOutlinedText("");
        GUI.color = Color.white;
        GUILayout.Label(honorsIcon, GUILayout.Height(20));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUI.color = Color.white;
    }

    public virtual void drawHonors(int price, int width)
    {
        drawHonors(price, width, 1);
    }

    /// <summary>
    /// Same colouring rule as drawCoins, but measured against honorPoints. The icon is drawn even
    /// when the price is 0, and a negative price shows empty text.
    /// </summary>
    public virtual void drawHonors(int price, int width, float scale)
    {
        if (width == 0)
            GUILayout.BeginHorizontal();
        else
            GUILayout.BeginHorizontal(GUILayout.Width(width));
        GUILayout.FlexibleSpace();
        if (price <= InventoryController.honorPoints)
            GUI.color = Color.green;
        else
            GUI.color = Color.red;
        if (price == 0)
            drawOutlinedText(Language.getText("Store", "Free"));
        else if (price > 0)
            drawOutlinedText(price.ToString("#,0"));
        else
            drawOutlinedText("");
        GUI.color = Color.white;
        GUILayout.Label(honorsIcon, GUILayout.Height(23 * scale));
        GUILayout.EndHorizontal();
    }



    /// <summary>
    /// Draws the text four times in black, offset by one pixel left, right, up and down, keeping
    /// the current alpha. It then draws the text in the caller's colour on top, which gives a
    /// one-pixel outline.
    /// </summary>
    public virtual void drawOutlinedText(Rect r, string text)
    {
        Color prevColor = GUI.color;
        GUI.color = new Color(0, 0, 0, GUI.color.a);
        GUI.Label(new Rect(r.x + 1, r.y, r.width, r.height), text);
        GUI.Label(new Rect(r.x - 1, r.y, r.width, r.height), text);
        GUI.Label(new Rect(r.x, r.y + 1, r.width, r.height), text);
        GUI.Label(new Rect(r.x, r.y - 1, r.width, r.height), text);
        GUI.color = prevColor;
        GUI.Label(r, text);
    }

    public virtual void drawOutlinedText(Rect r, string text, GUIStyle style)
    {
        Color prevColor = GUI.color;
        GUI.color = new Color(0, 0, 0, GUI.color.a);
        GUI.Label(new Rect(r.x + 1, r.y, r.width, r.height), text, style);
        GUI.Label(new Rect(r.x - 1, r.y, r.width, r.height), text, style);
        GUI.Label(new Rect(r.x, r.y + 1, r.width, r.height), text, style);
        GUI.Label(new Rect(r.x, r.y - 1, r.width, r.height), text, style);
        GUI.color = prevColor;
        GUI.Label(r, text, style);
    }

    /// <summary>
    /// The layout label reserves space and is drawn in black. GetLastRect then gives that space's
    /// rect for the offset copies and the final coloured pass.
    /// </summary>
    public virtual void drawOutlinedText(string text)
    {
        Color prevColor = GUI.color;
        GUI.color = new Color(0, 0, 0, GUI.color.a);

        GUILayout.Label(text);
        Rect layoutRect = GUILayoutUtility.GetLastRect();
        GUI.Label(new Rect(layoutRect.x + 1, layoutRect.y, layoutRect.width, layoutRect.height), text);
        GUI.Label(new Rect(layoutRect.x - 1, layoutRect.y, layoutRect.width, layoutRect.height), text);
        GUI.Label(new Rect(layoutRect.x, layoutRect.y + 1, layoutRect.width, layoutRect.height), text);
        GUI.Label(new Rect(layoutRect.x, layoutRect.y - 1, layoutRect.width, layoutRect.height), text);
        GUI.color = prevColor;
        GUI.Label(layoutRect, text);
    }

    public virtual void drawOutlinedText(string text, GUIStyle style)
    {
        Color prevColor = GUI.color;
        GUI.color = new Color(0, 0, 0, GUI.color.a);
        GUILayout.Label(text, style);
        Rect layoutRect = GUILayoutUtility.GetLastRect();
        GUI.Label(new Rect(layoutRect.x + 1, layoutRect.y, layoutRect.width, layoutRect.height), text, style);
        GUI.Label(new Rect(layoutRect.x - 1, layoutRect.y, layoutRect.width, layoutRect.height), text, style);
        GUI.Label(new Rect(layoutRect.x, layoutRect.y + 1, layoutRect.width, layoutRect.height), text, style);
        GUI.Label(new Rect(layoutRect.x, layoutRect.y - 1, layoutRect.width, layoutRect.height), text, style);
        GUI.color = prevColor;
        GUI.Label(layoutRect, text, style);
    }

    /// <summary>
    /// Uses fixed pixel rectangles for a 640-wide window. The tooltip maths assumes the window's
    /// left edge is at screen centre minus 320 and its top at screen centre minus 242.
    /// </summary>
    public static void storeWindow(string title)
    {
        GUILayout.Space(-21);
        //Title
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(title);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        //Tabs
        GUILayout.BeginHorizontal(GUILayout.Height(29));
        GUILayout.FlexibleSpace();
        LobbyController.tabIndex = GUI.Toolbar(new Rect(10, 24, 440, 25), LobbyController.tabIndex, LobbyController.screenTabs);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        //Outer Frame
        GUI.Box(new Rect(10, 55, 620, 385), "");


        //Inner Frame
        if (screenIndex == 2)
            GUI.Box(new Rect(20, 93, 600, 337), "");

        GUILayout.Space(6);
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(620), GUILayout.Height(380));

        GUILayout.EndScrollView();
        //Bottom buttons

        GUILayout.Space(7);
        GUILayout.BeginHorizontal();
        // The Close button appears only when the local network role is client.
        if (NetworkFunctions.network.isClient && GUILayout.Button(Language.getText("Close"), GUILayout.Height(25), GUILayout.Width(100)))
            GameControllerScript.setGameMenuVisible(false);
        GUILayout.FlexibleSpace();
        screenIndex = GUILayout.Toolbar(screenIndex, screenTabs, GUILayout.Height(25), GUILayout.Width(270));

        GUILayout.EndHorizontal();

        if (GUI.tooltip != string.Empty)
        {
            // Input.mousePosition counts y from the bottom, so it is flipped with Screen.height
            // before being made relative to the window's top-left corner.
            int mousex = ((int)(Input.mousePosition.x - (Screen.width / 2 - 320f)));
            int mousey = ((int)(Screen.height - (Input.mousePosition.y) - ((Screen.height / 2) - 242f)));

            Vector2 v = GUI.skin.label.CalcSize(new GUIContent(GUI.tooltip));
            int width = (int)v.x;
            int height = (int)v.y;

            // The box is centred on the mouse x (shifted 8 pixels), sits 15 pixels below the
            // cursor, and is 10 pixels wider than the text.
            GUI.Box(new Rect(mousex - 5 - width / 2 + 8, mousey + 15, width + 10, v.y + 2), "");
            GUI.Label(new Rect(mousex - width / 2 + 8, mousey + 15, width, v.y), GUI.tooltip, theInstance.centeredText);
        }
    }


    /// <summary>
    /// Reads one string from the stream and forwards it to the hosting page through
    /// Application.ExternalCall.
    /// </summary>
    public static void receivedToken(BinaryStream b)
    {
        token = b.ReadString();

        Application.ExternalCall("updateToken", token);
    }

    /// <summary>
    /// Format: a byte count, so at most 255 items, followed by a fixed sequence of fields per item.
    /// The read order must match the sender exactly. An empty title falls back to objectName.
    /// </summary>
    public static void receivedStoreItems(BinaryStream b)
    {
        InventoryItem i = null;

        int len = b.ReadByte();
        int tier = 0;

        storeItems = new UnityScript.Lang.Array();

        for (int a = 0; a < len; a++)
        {
            i = new InventoryItem(b.ReadString());

            i.title = b.ReadString();
            if (i.title == "")
                i.title = i.objectName;
            i.itemType = (ItemType)b.ReadByte();
            i.id = b.ReadInt16();
            // Held in a local variable and assigned after the master-list copy, which would
            // otherwise overwrite it.
            tier = b.ReadByte();
            i.price = (float)b.ReadDouble();
            i.honors = (float)b.ReadDouble();
            i.thumbnailPath = b.ReadString();
            i.consumable = b.ReadBoolean();
            i.bundle = b.ReadBoolean();
            i.rentable = b.ReadBoolean();
            i.buyWithHonors = b.ReadBoolean();
            i.version = b.ReadByte();

            i.copy(InventoryController.theInstance.checkMasterList(i)); //so we can fill in some data before i.tier

            i.tier = tier;

            storeItems.Add(i);
        }
    }

    /// <summary>
    /// Routes one item in priority order: replace a matching itemInfo; merge into a matching
    /// storeBuyItem unless it is a package; drop it if nothing is active; store it as the bundle
    /// selection; read the package contents; otherwise copy it into the selected list entry.
    /// </summary>
    public static void receivedStoreItem(BinaryStream b)
    {
        theInstance.waitForItemInfoReceived = false;

        InventoryItem newItem = InventoryController.theInstance.checkMasterList(new InventoryItem(b));

        if (theInstance.itemInfo != null && theInstance.itemInfo.objectName == newItem.objectName)
        {
            theInstance.itemInfo = newItem;
            return;
        }

        if (storeBuyItem != null && storeBuyItem.objectName == newItem.objectName && newItem.itemType != ItemType.Package)
        {
            storeBuyItem.copy(newItem);
            if (storeBuyItem.price < 0) storeBuyItem.price = newItem.price;
            if (storeBuyItem.honors < 0) storeBuyItem.honors = newItem.honors;
            return;
        }

        if (storeBuyItem == null && (selectedItem == -1 || storeItems == null || selectedItem >= storeItems.length))
            return;

        InventoryItem activeItem = null;
        if (storeBuyItem != null)
            activeItem = storeBuyItem;
        else if (storeItems != null && selectedItem >= 0)
        {
            activeItem = (InventoryItem)Boo.Lang.Runtime.RuntimeServices.Coerce(storeItems[selectedItem], typeof(InventoryItem));
        }

        if (storeBuyItem == null && showItemUI && activeItem.itemType == ItemType.Package && activeItem.bundle)
        {
            if (newItem.itemType != ItemType.Package)
                bundleSelectedItem = newItem;
            return;
        }

        // The freshly parsed item carries over the image already loaded on the active item.
        newItem.image = activeItem.image;

        if (newItem.itemType == ItemType.Package)
        {
            // Package contents follow in the same stream after a byte count. Here thumbnailPath
            // and version come before the prices, unlike the field order in receivedStoreItems.
            int pLen = b.ReadByte();
            storePackageItems = new InventoryItem[pLen];
            for (int p = 0; p < pLen; p++)
            {
                storePackageItems[p] = new InventoryItem(b.ReadString());
                storePackageItems[p].title = b.ReadString();
                if (storePackageItems[p].title == "")
                    storePackageItems[p].title = storePackageItems[p].objectName;
                storePackageItems[p].itemType = (ItemType)b.ReadByte();
                storePackageItems[p].id = b.ReadInt16();
                storePackageItems[p].thumbnailPath = b.ReadString();
                storePackageItems[p].version = b.ReadByte();
                storePackageItems[p].price = (float)b.ReadDouble();
                storePackageItems[p].honors = (float)b.ReadDouble();
                storePackageItems[p].rentable = b.ReadBoolean();
                storePackageItems[p].buyWithHonors = b.ReadBoolean();

                storePackageItems[p] = InventoryController.theInstance.checkMasterList(storePackageItems[p]);
            }
        }
        else if (storeBuyItem == null)
            activeItem.copy(newItem);
    }

}
