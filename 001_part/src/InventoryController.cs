/*
 * Keeps the game's item catalog, the player's bags and equipped slots, and the currency balances
 * in static tables shared by one scene instance. On start it builds a runtime copy of every
 * catalog entry and fetches item data as zipped JSON. The client then requests each item's asset
 * bundle, low detail first, and wires the result into the catalog entry when
 * finishedDownloadingItem is called. Binary server messages rebuild bags, store shelves, equipped
 * slots, package contents and mystery box results, and each one notifies the view controller when
 * done. Purchase and upgrade helpers check the local balances before sending a request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON2;
using System.IO;
using System.Linq;
using Object = UnityEngine.Object;
using File = System.IO.File;

/// <summary>
/// Singleton component: the static fields hold all inventory state, and the static methods reach
/// instance data through theInstance. They therefore need Awake to have run on the first instance
/// before they are called.
/// </summary>
[Serializable]
public class InventoryController : MonoBehaviour
{
    /// <summary>
    /// Added to item.version in every loadItem call in this class, so one value shifts the version
    /// sent for all weapon and spawnable downloads.
    /// </summary>
    public int weaponVersionOffset = 0;
    /// <summary>
    /// Fills any null masterItemList entry in Awake, and its image is the fallback that
    /// checkMasterList gives items outside the catalog.
    /// </summary>
    public ItemScript genericItem;
    /// <summary>
    /// Awake assigns this to every catalog entry's spawnable until loadSpawnable replaces it with
    /// downloaded or built-in content.
    /// </summary>
    public SpawnableObject genericSpawnable;
    public ObjectiveObject genericObjective;
    /// <summary>
    /// Indexed by item id. Awake replaces each entry with an inactive clone, so the array index,
    /// the clone's id and the matching itemList index stay equal.
    /// </summary>
    public ItemScript[] masterItemList;
    /// <summary>
    /// Built-in weapons. LoadFromJson and getWeaponSlot index them by weapon type, and downloadItem
    /// matches them by objectName so that no bundle is fetched.
    /// </summary>
    public ItemScript[] placeHolderWeapons;
    /// <summary>
    /// Matched by objectName in downloadItem to supply weapons or spawnables without a download.
    /// downloadWeaponHD skips any weapon whose name appears here.
    /// </summary>
    public ItemScript[] testObjects;
    
    [NonSerialized]
    public static InventoryController theInstance = null;
    public InventoryViewController viewController;
    
    public bool allowLowSpawnables = true;
 
    /// <summary>
    /// When true, Awake reads the item data address from ItemDataURL.txt in the working directory
    /// and writes a default into that file if it is missing. When false it uses
    /// FeatureManager.itemsURL.
    /// </summary>
    public bool loadFromFile = false;
    
    public Texture blackTexture;
    
    public Texture legacyReflection;
    
    [NonSerialized]
    public static int credits = 0; 
    [NonSerialized]
    public static int honorPoints = 0; 
    [NonSerialized]
    public static string creditsString; 
    [NonSerialized]
    public static string honorPointsString; 
    
    [NonSerialized]
    public static bool itemDataLoaded = false;
    [NonSerialized]
    public static InventoryItem[] itemList;
    [NonSerialized]
    public static List<InventoryItem>[] itemsBySlot = new List<InventoryItem>[39];
    [NonSerialized]
    public static InventoryBag[] inventoryBags;
    [NonSerialized]
    public static InventoryBag[] storeBags;
    [NonSerialized]
    public static InventoryItem[] equipedItems;
    [NonSerialized]
    public static ItemData[] equippedItemData;
    [NonSerialized]
    public static bool[] hasItem;

    [NonSerialized]
    public static Shader standardShader;
    [NonSerialized]
    public static Shader diffuse;
    [NonSerialized]
    public static Shader cutoutDiffuse;
    [NonSerialized]
    public static Shader transparentDiffuse;
    [NonSerialized]
    public static Shader reflective;
    [NonSerialized]
    public static Shader errorShader;
    
    private Vector2 scrollPosition = Vector2.zero;
    private int catalogMaxWidth = 900;
    private int catalogMaxHeight = 600;
    private int catalogMaxItemsPerRow = 3;
    private int itemWidth = 100;
    private int itemHeight = 140;
    private int buttonBuyWidth = 55;
    private int catalogMinWidth;
    private int catalogWidth;
    private int itemPaddingHoriz = 15;
    private int itemPaddingVert = 15;
    /// <summary>
    /// One flag per bag index. receivedInventory sets the flag for each inventory bag it fills and
    /// rejects bag indexes of 40 or more; resetBags replaces the array.
    /// </summary>
    private bool[] hasItemChecked = new bool[40];
    
    /// <summary>
    /// Restored from PlayerPrefs2 in Awake and updated by updateCredits. isOverDailyLimit uses
    /// dailyPurchases.
    /// </summary>
    private DateTime lastPurchased;
    private int dailyPurchases;
    
    /// <summary>
    /// Callback for a finished bundle download. The low-detail pass registers the item's weapon or
    /// spawnable in the catalog. The isHD pass hands an already registered weapon to the
    /// first-person view and the player's network controller.
    /// </summary>
    public void finishedDownloadingItem(int id, GameObject mainAsset, AssetBundle assetBundle, bool isHD)
    {
        InventoryItem item = masterItemList[id].getInventoryItem(id);
        
        if(!isHD)
        { 
            // A missing low-detail bundle clears both flags, so downloadItem gets past its
            // started/completed guard and requests the bundle again straight away.
            if(assetBundle == null)
            {   
                item.downloadItemStarted = false;
                item.downloadItemCompleted = false;
                downloadItem(item);
                return;
            }
            // Counts low-detail bundles that arrived. Failed attempts return above and are not
            // counted.
            item.downloadCount++;
        }
        else
        {
            // A failed high-detail bundle is only logged, and the low-detail weapon already
            // registered stays in use.
            if(assetBundle == null)
            {
                LogMgr.LogWarning(item.objectName + " failed to download.");
                return;
            }
        }
        
        
        
        ItemScript itemScript = (ItemScript)mainAsset.GetComponent(typeof(ItemScript));
        
        // A low-detail bundle without an ItemScript clears the flags so a later downloadItem call
        // can retry. Unload(true) also destroys every object loaded from the bundle.
        if(!isHD && itemScript == null)
        {
            Instantiate(mainAsset);
            LogMgr.LogError(item.objectName + "(" + mainAsset.name + ") failed: ItemScript.");
            item.downloadItemStarted = false;
            item.downloadItemCompleted = false;
            mainAsset = null;
            assetBundle.Unload(true);
            assetBundle = null;
        }
        else
        {
            // Copies the catalog values onto the downloaded script and sets its id, so later
            // lookups through the loaded object see the same data as the catalog entry.
            itemScript.copy(item);
            itemScript.id = id;
        
            WeaponScript weaponScript = itemScript.weapon;
            SpawnableObject spnScript = itemScript.spawnable;
           
            // The names are compared without regard to case, so a weapon object named "rifle"
            // matches an item named "Rifle". Any other weapon name goes to the mismatch branch,
            // which destroys the object.
            if(weaponScript != null && weaponScript.name.ToLower() == item.objectName.ToLower())
            {
           
                if(isHD)
                {
                    // A networked player's own slot lookup takes precedence over the local
                    // equipped table. When neither holds the id, the slot falls back to 3.
                    int slot = (ClientScript.player != null) ? ClientScript.player.getItemSlot(id) : getItemSlot(id);
                    if(slot == -1) slot = 3;
                    setupObjectLights(weaponScript.gameObject);
                   
                    // The level-of-detail object is destroyed before the first-person view
                    // receives the weapon.
                    if(weaponScript.lod != null)
                    {
                        Destroy(weaponScript.lod);
                        weaponScript.lod = null;
                    }
                    
                    FirstPersonScript.loadWeapon(slot, (ItemScript)weaponScript.GetComponent(typeof(ItemScript)), assetBundle);
                    // Slots 0 to 2 are the weapon slots that getWeaponSlot fills, so only those
                    // are pushed to the network controller.
                    if(slot < 3 && ClientScript.player != null && ClientScript.player.networkPlayerController != null)
                        ClientScript.player.networkPlayerController.equipWeapon(masterItemList[item.id].weapon, slot);
      
                    theInstance.viewController.OnItemLoaded(id);
                    // Unload(false) frees the bundle but keeps the objects taken from it alive,
                    // because the weapon is now in use. The failure branches use Unload(true) to
                    // discard those objects as well.
                    assetBundle.Unload(false);
                }
                else
                {
                    // The downloaded image is used only when the catalog entry has no image or
                    // still holds the generic value.
                    if(!masterItemList[id].image || masterItemList[id].image == genericItem) masterItemList[id].image = itemScript.image;                 
                    // The low-detail copy loses its scope camera and scope material before it is
                    // registered in the catalog.
                    if(weaponScript.scopeCamera != null)
                    {
                        weaponScript.scopeCamera.enabled = false;
                        weaponScript.scopeMaterial = null;
                        weaponScript.scopeCamera = null;
                    }  
                                                            
                    loadWeapon(item, weaponScript);
                    theInstance.viewController.OnItemLoaded(id);
                    assetBundle.Unload(false);
                    
                    // The low-detail weapon is registered first. A high-detail request follows
                    // only when the local player, or the local equipped table if no player exists,
                    // has the item equipped.
                    if(ClientScript.player != null)
                    {
                        if(ClientScript.player.isEquipped(id))
                            downloadWeaponHD(id);
                    }
                    else if(theInstance.isEquipped(id)) downloadWeaponHD(id);
                }       
            }
            else if(weaponScript != null)
            {
                LogMgr.LogError(item.objectName + " failed: item mismatched with "  + weaponScript.name + "(" + id + ").");
                DestroyImmediate(itemScript.gameObject, true);
                assetBundle.Unload(true);
                assetBundle = null;
            }
            else if(spnScript != null && spnScript.name.ToLower() == item.objectName.ToLower())
            {
                if(!masterItemList[id].image || masterItemList[id].image == genericItem) masterItemList[id].image = itemScript.image;
                loadSpawnable(item, spnScript);
                theInstance.viewController.OnItemLoaded(id);
                assetBundle.Unload(false);
            }
            else if(spnScript != null)
            {
                LogMgr.LogError(item.objectName + " failed: spawnable mismatched with "  + spnScript.name + "(" + id + ").");
                DestroyImmediate(itemScript.gameObject, true);
                assetBundle.Unload(true);
                assetBundle = null;
            }
            else if(item.isGear())
            {
                theInstance.viewController.OnItemLoaded(id);
                assetBundle.Unload(false);
            }    
            else
            {
                LogMgr.LogError(item.objectName + " failed (" + id + "): ItemScript not spawnable or weapon.");
                DestroyImmediate(itemScript.gameObject, true);
                item.downloadItemStarted = false;
                item.downloadItemCompleted = false;
                assetBundle.Unload(true);
                assetBundle = null;
            }
        }
    }
    
    public void loadWeapon(InventoryItem item, WeaponScript weapon)
    {
        loadWeapon(item, weapon, false);
    }
    
    /// <summary>
    /// Makes a weapon the catalog entry's weapon: adjusts its materials and lights, tags its
    /// ItemScript with the id and marks the item downloaded. updateItem then re-equips players who
    /// hold it. A null weapon leaves everything unchanged.
    /// </summary>
    new public void loadWeapon(InventoryItem item, WeaponScript weapon, bool reflective)
    {
        if(weapon != null)
        {
            setObjectQuality(weapon.gameObject);
            setupObjectLights(weapon.gameObject);
            masterItemList[item.id].weapon = weapon;
            ((ItemScript)weapon.GetComponent(typeof(ItemScript))).id = item.id;
            item.downloadItemCompleted = true;
            masterItemList[item.id].updateStats();
            updateItem(item.id);
        }
    }
    
    /// <summary>
    /// Only at quality setting 0, rewrites every Standard material on the object, including
    /// inactive children. It changes sharedMaterials, so every renderer that shares a material sees
    /// the change. _Mode 1 goes to cutout, 2 and 3 go to transparent, and other modes go to
    /// diffuse. The exception is mode 0 on a "ReflectiveItem" tagged object with a specular gloss
    /// map, which gets the reflective shader and the legacy cube map.
    /// </summary>
    public void setObjectQuality(GameObject gobj)
    {
         
        if(GameSettingsController.qualitySetting != 0) return;
        Component[] renderers = gobj.GetComponentsInChildren(typeof(Renderer), true);
        Material mat = null;
        Renderer childRenderer = null;
        
        foreach (Component component in renderers)
        {
            childRenderer = component as Renderer;
            if(childRenderer != null) 
            {
                for(int i = 0; i < childRenderer.sharedMaterials.Length; i++)
                {
                    mat = childRenderer.sharedMaterials[i];
                    
                    if(mat != null && mat.shader != null)
                        if(mat.shader.name == "Standard" || mat.shader.name == "Standard (Specular setup)")
                            if(mat.GetFloat("_Mode") == 0 && gobj.CompareTag("ReflectiveItem") && mat.IsKeywordEnabled("_SPECGLOSSMAP") && mat.GetTexture("_SpecGlossMap") != null)
                            {
                                mat.shader = reflective;
                                mat.SetFloat("_Shininess", 0.1f);
                                mat.SetTexture("_Cube", legacyReflection);
                            }
                            else if(mat.GetFloat("_Mode") == 1)
                                mat.shader = cutoutDiffuse;      
                            else if(mat.GetFloat("_Mode") == 2)
                                mat.shader = transparentDiffuse;
                            else if(mat.GetFloat("_Mode") == 3)
                                mat.shader = transparentDiffuse;
                            else 
                                mat.shader = diffuse;
                }
            }
        } 
    }
    
    /// <summary>
    /// Sets bounceIntensity to 0 on every Light in the object, including inactive children, because
    /// the true argument includes them.
    /// </summary>
    public void setupObjectLights(GameObject gobj)
    {
       
        Component[] lights = gobj.GetComponentsInChildren(typeof(Light), true);
        Light light = null;
       
        foreach (Component component in lights)
        {
            light = component as Light;
            if(light != null)
            {
                light.bounceIntensity = 0;
            } 
        }
    }

    /// <summary>
    /// Requests the high-detail weapon bundle. An id of -1 is ignored, and so is a weapon already
    /// present in any first-person weapon slot or named in testObjects.
    /// </summary>
    public void downloadWeaponHD(int id)
    {
        if(id == -1) return;
        InventoryItem item = itemList[id];
        
        
        bool dontLoad = false;
        
        for(int i = 0; i < FirstPersonScript.weapons.Length; i++)
            if(FirstPersonScript.weapons[i] != null && FirstPersonScript.weapons[i].id == id)
            {
                dontLoad = true;
                break;
            }
        
        if(item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem)
        {
            foreach(ItemScript placeHolder in testObjects)
                if(item.objectName == placeHolder.objectName) return;
        }
                
        if(!dontLoad)
        {
            String path = string.Empty;
            if(!string.IsNullOrEmpty(item.path) && item.path != string.Empty) path = item.path;
            // Without an explicit path the name is built from objectName: an item "Rifle" requests
            // "weapons/Rifle.bin" plus the asset extension. The final true argument is the one
            // difference from downloadItem's calls.
            if(path == string.Empty) path = item.objectName + ".bin";
            path = "weapons/" + path;
            DynamicAssetController.theInstance.loadItem(id, path + DynamicAssetController.assetExtension, item.version + weaponVersionOffset, true);
        }
    }
    
    /// <summary>
    /// The spawnable counterpart of loadWeapon. It also adjusts the store preview, stores the item
    /// id on the spawnable and lets SpawnableObject.updateScene refresh spawnables already placed
    /// for this id.
    /// </summary>
    public void loadSpawnable(InventoryItem item, SpawnableObject spn)
    {
        if(spn != null)
        {
            setObjectQuality(spn.gameObject);
            if(spn.storePreview != null) setObjectQuality(spn.storePreview);
            setupObjectLights(spn.gameObject);
            masterItemList[item.id].spawnable = spn;
            ((ItemScript)spn.GetComponent(typeof(ItemScript))).id = item.id;
            spn.itemID = item.id;
            item.downloadItemCompleted = true;
            masterItemList[item.id].updateStats();
            SpawnableObject.updateScene(item.id, spn);
        }
    }
    
    /// <summary>
    /// After an item finishes loading, reloads the loadout of every player whose slot for that item
    /// type holds it. Clients scan their player list; a server scans only the players of its first
    /// game session.
    /// </summary>
    public void updateItem(int itemID)
    {
        Player[] allPlayers = null;
        
        if(NetworkFunctions.network.isClient) allPlayers = ClientScript.players;
        else if(NetworkFunctions.network.isServer)
        {
            GameSession theGameSession = ServerScript.gameSessions[0];
            allPlayers = theGameSession.players;
        }
        
        InventoryItem item = itemList[itemID];
        int weaponSlot;
        
        if(allPlayers != null)
            if(item.isGear() || item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem)
            {
                weaponSlot = 0;
                foreach(Player player in allPlayers)
                {
                    if(player != null && player.networkPlayerController)
                    {
                        weaponSlot = getItemSlot(item.itemType);
                        if(player.equipedItems[weaponSlot] != null && player.equipedItems[weaponSlot].id == itemID)
                        {
                            loadPlayerItems(player); 
                        }
                    }
                }
            }
    }
    
    /// <summary>
    /// Applies a player's equipped gear and weapons to their character. It returns without change
    /// while any equipped gear or weapon is still downloading, so a partial loadout is never shown.
    /// The updateItem call made when the last one finishes applies it.
    /// </summary>
    public void loadPlayerItems(Player p) 
    {   
        if(p.networkPlayerController == null) return;
        
        InventoryItem[] playerItems = new InventoryItem[p.equipedItems.Length];
        for(int i = 0; i < playerItems.Length; i++)
            if(p.equipedItems[i] != null)
            {
                playerItems[i] = itemList[p.equipedItems[i].id];
                if(playerItems[i].isGear() || playerItems[i].itemType == ItemType.PrimaryWeapon || playerItems[i].itemType == ItemType.SecondaryItem)
                    if(!playerItems[i].downloadItemCompleted) return;
            }

        int weaponId = 0;
        int weaponSlot = 0;
        foreach(InventoryItem item in playerItems)
            if(item != null) if(item.isGear())
                p.networkPlayerController.networkCharacter.theCharacterController.loadGear(item.gear, p.teamID);
            else if(item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem)
            {
                weaponSlot = 0;
                // Compares the item with each of the three weapon slots and uses the class default
                // for an empty slot. For example, with slot 0 empty and the default id equal to
                // this item's id, the item is equipped in slot 0.
                while(weaponSlot < 3)
                {
                    if(p.equipedItems[weaponSlot] != null) weaponId = p.equipedItems[weaponSlot].id;
                    else weaponId = getWeaponSlot(p.typeID, p.infantryClass, weaponSlot);
                    if(weaponId == item.id) p.networkPlayerController.equipWeapon(masterItemList[item.id].weapon, weaponSlot);
                    weaponSlot++;
                }
            }
            
        p.updatePlayerObjectEquipedItems();
        
        // The first-person arms are refreshed only when this controller belongs to the local
        // player.
        if(p.networkPlayerController.thePlayerController == GameControllerScript.thePlayerController)
            FirstPersonScript.theInstance.updateArms();
    }
    
    public void Awake()
    {
        // A second instance destroys its own GameObject, so only the first one's state and
        // coroutines exist.
        if(theInstance)
        {
            Destroy(gameObject); 
        } else {
    
            theInstance = this;
            
            diffuse = Shader.Find("Mobile/VertexLit");
            if(!standardShader) standardShader = Shader.Find("Standard (Specular setup)");
            cutoutDiffuse = Shader.Find("Legacy Shaders/Transparent/Cutout/Diffuse");
            transparentDiffuse = Shader.Find("Legacy Shaders/Transparent/Diffuse");
            reflective = Shader.Find("Legacy Shaders/Reflective/Bumped Specular");
            errorShader = Shader.Find("Hidden/InternalErrorShader");
            
            
            // Each entry is cloned so that the changes made at runtime, such as id, spawnable and
            // weapon, land on the clone rather than the original asset. Clones start inactive
            // under this object.
            itemList = new InventoryItem[masterItemList.Length];
            
            for(int i = 0; i < masterItemList.Length; i++)
            {
                if(!masterItemList[i]) masterItemList[i] = genericItem;
                masterItemList[i] = (ItemScript)Instantiate(masterItemList[i]).GetComponent(typeof(ItemScript));
                masterItemList[i].gameObject.SetActive(false);
                masterItemList[i].transform.parent = transform;
                masterItemList[i].spawnable = genericSpawnable;
                masterItemList[i].id = i;
                itemList[i] = masterItemList[i].getInventoryItem(i);
                masterItemList[i].receivedInfo = false;
                itemList[i].receivedInfo = false;
            }
            
            hasItem = new bool[masterItemList.Length];
                        
            // Every bag is pre-filled, so lookups that loop over bags can read bag.items before
            // any server data arrives.
            inventoryBags = new InventoryBag[21];
            for(int i = 0; i < inventoryBags.Length; i++) inventoryBags[i] = new InventoryBag();
            
            storeBags = new InventoryBag[21];
            for(int i = 0; i < storeBags.Length; i++) storeBags[i] = new InventoryBag();
            
            // When ItemDataURL.txt is missing it is created with the default address, so later
            // runs read the same value back.
            if(loadFromFile)
            {
                String url = "http://api2.cdn.example/misc/items_rcf.php";
                if(File.Exists("ItemDataURL.txt"))
                {
                    StreamReader reader = new StreamReader("ItemDataURL.txt");
                    if(reader != null)
                    {
                        url = reader.ReadLine();
                        reader.Close();
                    }
                }
                else
                {
                    StreamWriter writer = new StreamWriter("ItemDataURL.txt");
                    if(writer != null)
                    {
                        writer.WriteLine(url);
                        writer.Close();
                    }
                }
                StartCoroutine(loadItemData(url));
            }
            else
                StartCoroutine(loadItemData(FeatureManager.itemsURL));
                        
            // The purchase date is rebuilt from three stored fields, with fallbacks when none are
            // stored. updateCredits writes those fields back.
            lastPurchased = new DateTime(PlayerPrefs2.GetInt("lastPurchasedYear", 2000), PlayerPrefs2.GetInt("lastPurchasedMonth", 1), PlayerPrefs2.GetInt("lastPurchasedDay", 1));
            dailyPurchases = PlayerPrefs2.GetInt("dailyPurchases", 0);
        }
    }
    
    /// <summary>
    /// Waits until SpawnableDataManager is ready and the ServerScript instance exists, then makes
    /// up to three requests. Each request gets a 30-second window. An error, or a request still
    /// unfinished after the window, disposes it, waits 3 seconds and retries. After three failures
    /// w is null and no data is parsed.
    /// </summary>
    public IEnumerator loadItemData(String url)
    {
        while(!SpawnableDataManager.IsInit() || ServerScript.theInstance == null) yield return null;
        
        WWW w = null;
        float startTime = Time.time;
        bool timeOut = false;
        int retries = 0;
        while(retries < 3)
        {
            w = new WWW(url);
            startTime = Time.time;
            timeOut = false;
            while(Time.time - startTime < 30)
            {
                // timeOut becomes true here when the request finished inside the window; the
                // checks below use that meaning.
                if(w.isDone)
                {   timeOut = true;
                    break;
                }
                yield return null;
            }
            if(!string.IsNullOrEmpty(w.error))
            {
                w.Dispose();
                w = null;
                yield return new WaitForSeconds(3);
            }
            else if(!timeOut)
            {
                w.Dispose();
                w = null;
                yield return new WaitForSeconds(3);
            }
            else break;
            retries++;
        }

        if(w != null)
        {
            // The response body is decompressed with CompressUtil before JSON parsing.
            string text = CompressUtil.UnZip(w.text); 
            LoadFromJson(text);
            w.Dispose();
            w  = null;
        }

        // A server scene waits for the master-server connection and then reports itself ready,
        // whether or not the item data loaded.
        if(ServerScript.theInstance.isServerScene)
        {
            while(!MSConnectionServerSide.isReady) yield return null;
            MSConnectionServerSide.sendServerReady();
        }
        
        if(itemDataLoaded) LogMgr.Log("Item Data finished loading!");
        else LogMgr.LogError("Item Data failed to load!");
    }
    
    /// <summary>
    /// Applies each JSON item to itemList by its "id" field and copies the result onto the matching
    /// catalog entry. An empty or missing "items" list returns early and leaves itemDataLoaded
    /// false.
    /// </summary>
    public void LoadFromJson(String json)
    {
        Dictionary<string, object> deserializedData = (Dictionary<string, object>)MiniJSON2.Json.Deserialize(json);
        int version = int.Parse(deserializedData["version"].ToString());
        var items = deserializedData["items"] as List<object>;
        
        if(items == null || items.Count == 0)
        {
            return;
        }

        ItemScript item = null;
        Dictionary<string, object> itemDict = null;
        foreach (object objectItem in items)
        {
            itemDict = objectItem as Dictionary<string, object>;
            int id = Convert.ToInt32(itemDict["id"]);
        
            itemList[id].loadFromDictionary(itemDict);
            item = masterItemList[id];
            item.copy(itemList[id]);

            // An item with a weapon type whose model is not downloaded gets the placeholder weapon
            // for that type, so it has a usable weapon until its bundle arrives.
            if(item.weaponType >= 0 && !itemList[id].downloadItemCompleted)
            {
                item.weapon = placeHolderWeapons[item.weaponType].weapon;
                ((ItemScript)item.weapon.GetComponent(typeof(ItemScript))).id = id;
            }
            // Servers never download assets because downloadItem returns on a server, so each item
            // is marked complete here to let loadPlayerItems proceed.
            if(ServerScript.theInstance.isServerScene)
                itemList[id].downloadItemCompleted = true;
        }
        itemDataLoaded = true;
    }
    
    /// <summary>
    /// Clears per-account state: ownership flags, bags (now 40 of each), balances, slot lists and
    /// 50 empty equipped slots. The catalog and downloaded assets stay loaded.
    /// </summary>
    public void logout()
    {
        hasItem = new bool[masterItemList.Length];
        
        inventoryBags = new InventoryBag[40];
        for(int i = 0; i < inventoryBags.Length; i++) inventoryBags[i] = new InventoryBag();
            
        storeBags = new InventoryBag[40];
        for(int i = 0; i < storeBags.Length; i++) storeBags[i] = new InventoryBag();
        
        credits = 0;
        honorPoints = 0;
        
        itemsBySlot = new List<InventoryItem>[39];
        inventoryBags = new InventoryBag[40];
        for(int i = 0; i < inventoryBags.Length; i++) inventoryBags[i] = new InventoryBag();
            
        storeBags = new InventoryBag[40];
        for(int i = 0; i < storeBags.Length; i++) storeBags[i] = new InventoryBag();
        
        equipedItems = new InventoryItem[50];
        equippedItemData = new ItemData[50];
    }
    
    /// <summary>
    /// A new array means every bag is treated as unchecked again.
    /// </summary>
    public void resetBags()
    {
        hasItemChecked = new bool[40];
    }

    /// <summary>
    /// Sums add_armor over equipped items, except those in Hat or Operable slots, and returns a
    /// multiplier. A total of 25 gives 1.25, and no armor gives 1.
    /// </summary>
    public static float getBoostArmor()
    {
        int armor = 0;

        InventoryItem invItem = null;
        for(int i = 0; i < equipedItems.Length; i++)
        {
            invItem = equipedItems[i];
            if(invItem != null && getSlotType(i) != ItemType.Operable && getSlotType(i) != ItemType.Hat)
                armor += itemList[invItem.id].add_armor;
        }
        return 1 + (armor/100f);
    }

    /// <summary>
    /// Maps an item type to its equipped slot index, or -1 for unmapped types. Several cosmetic
    /// types share slot 26, and Wear, Shirt and Torso2 share 14. It is not the inverse of
    /// getSlotType: Grenade maps to 3 here, while getSlotType also reports Grenade for slots 4 to
    /// 6.
    /// </summary>
    public static int getItemSlot(ItemType type)
    {
        return type == ItemType.PrimaryWeapon ? 0 : (type == ItemType.SecondaryItem ? 1 : (type == ItemType.Grenade ? 3 : (type == ItemType.Hat ? 7 : (type == ItemType.Foot ? 8 : (type == ItemType.Consumable ? 9 : (type == ItemType.Throwable ? 10 : (type == ItemType.Operable ? 11 : (type == ItemType.TankReskin ? 12 : (type == ItemType.Skin ? 13 : (type == ItemType.Wear || type == ItemType.Shirt || type == ItemType.Torso2 ? 14 : (type == ItemType.HeadGear ? 15 : (type == ItemType.Patch ? 16 : (type == ItemType.Vest ? 17 : (type == ItemType.Melee ? 18 : (type == ItemType.AddOn ? 19 : (type == ItemType.Sticker ? 26 : (type == ItemType.HeliSkin ? 26 : (type == ItemType.JetSkin ? 26 : (type == ItemType.TruckSkin ? 26 : (type == ItemType.BoatSkin ? 26 : (type == ItemType.WeaponSkin ? 26 : (type == ItemType.Emblem ? 26 : (type == ItemType.Badge ? 26 : (type == ItemType.Banner ? 26 : (type == ItemType.BackPack ? 37 : (type == ItemType.Mixed ? 38 : -1))))))))))))))))))))))))));
    }
    
    /// <summary>
    /// Maps a slot index to the type that occupies it. Slots 19 to 25 are AddOn, 26 to 36 are
    /// Sticker, and anything outside 0 to 38 is Undefined.
    /// </summary>
    public static ItemType getSlotType(int slot)
    {
        return slot == 0 ? ItemType.PrimaryWeapon : (slot == 1 ? ItemType.SecondaryItem : (slot == 2 ? ItemType.SecondaryItem : (slot == 3 ? ItemType.Grenade : (slot == 4 ? ItemType.Grenade : (slot == 5 ? ItemType.Grenade : (slot == 6 ? ItemType.Grenade : (slot == 7 ? ItemType.Hat : (slot == 8 ? ItemType.Foot : (slot == 9 ? ItemType.Consumable : (slot == 10 ? ItemType.Throwable : (slot == 11 ? ItemType.Operable : (slot == 12 ? ItemType.TankReskin : (slot == 13 ? ItemType.Skin : (slot == 14 ? ItemType.Wear : (slot == 15 ? ItemType.HeadGear : (slot == 16 ? ItemType.Patch : (slot == 17 ? ItemType.Vest : (slot == 18 ? ItemType.Melee : (slot == 19 ? ItemType.AddOn : (slot == 20 ? ItemType.AddOn : (slot == 21 ? ItemType.AddOn : (slot == 22 ? ItemType.AddOn : (slot == 23 ? ItemType.AddOn : (slot == 24 ? ItemType.AddOn : (slot == 25 ? ItemType.AddOn : ((slot >= 26 && slot <= 36) ? ItemType.Sticker : (slot == 37 ? ItemType.BackPack : (slot == 38 ? ItemType.Mixed : ItemType.Undefined))))))))))))))))))))))))))));
    }

    /// <summary>
    /// Returns the count stored for the first equipped slot holding this id. It returns 0 when
    /// equipment has not loaded yet or the id is not equipped.
    /// </summary>
    public static int getItemCount(int id)
    {
        if(equipedItems == null) return 0;
        
        InventoryItem invItem = null;
        for(int i = 0; i < equipedItems.Length; i++)
        {
            invItem = equipedItems[i];
            if(invItem != null && invItem.id == id) return equippedItemData[i].count;
        }
        return 0;
    }
    
    /// <summary>
    /// Returns the first equipped slot holding the id, or -1.
    /// </summary>
    public static int getItemSlot(int id)
    {
        if(equipedItems == null) return -1;
        
        InventoryItem invItem = null;
        for(int i = 0; i < equipedItems.Length; i++)
        {
            invItem = equipedItems[i];
            if(invItem != null && invItem.id == id)
                return i;
        }
        return -1;
    }
    
    /// <summary>
    /// True when the id sits in any equipped slot, or when one of weapon slots 0 to 2 is empty and
    /// its class default is this id. getWeaponSlot can also set a placeholder weapon type and
    /// weapon on that default entry.
    /// </summary>
    public bool isEquipped(int id)
    {
        if(equipedItems == null) return false;
        
        foreach(InventoryItem invItem in equipedItems)
            if(invItem != null && invItem.id == id) 
                return true;
        
        int type = ClientScript.theTypeID;
        if(equipedItems[0] == null && getWeaponSlot(type, ClientScript.infantryClass, 0) == id) return true;
        if(equipedItems[1] == null && getWeaponSlot(type, ClientScript.infantryClass, 1) == id) return true;
        if(equipedItems[2] == null && getWeaponSlot(type, ClientScript.infantryClass, 2) == id) return true;
        return false;
    }
    
    /// <summary>
    /// Widens isEquipped to every known player, then to FeatureManager.preloadItems. It answers
    /// true for any of these, so such an item stays wanted.
    /// </summary>
    public static bool isEquippedByAnyPlayer(int id)
    {
        
        if(theInstance.isEquipped(id)) return true;
        
        InventoryItem item = null;
        foreach(InventoryItem item__ in equipedItems)
        {
            item = item__;
            if(item != null && item.id == id) return true;
        }
        
        Player[] allPlayers = null;
        if(NetworkFunctions.network.isClient) allPlayers = ClientScript.players;
        else if(NetworkFunctions.network.isServer)
        {
            GameSession theGameSession = ServerScript.gameSessions[0];
            allPlayers = theGameSession.players;
        }
        
        if(allPlayers != null)
        {
            foreach(Player player in allPlayers)
            {
                if(player != null)
                {
                    foreach(InventoryItem item__ in player.equipedItems)
                    {
                        item = item__;
                        if(item != null && item.id == id) return true;
                    }
                }
            }
        }
        
        int[] preloadItems = FeatureManager.preloadItems;
        foreach(int item_ in preloadItems)
            if(id == item_) return true;

        return false;
    }
    
    /// <summary>
    /// Searches the inventory bags in order and then the equipped slots, and returns the first
    /// instance with the id.
    /// </summary>
    public static InventoryItem getItem(int id)
    {
        InventoryItem item = null;
        
        foreach(InventoryBag bag in inventoryBags)
        {
            foreach(InventoryItem item__ in bag.items)
            {
                item = item__;
                if(item != null && item.id == id) 
                    return item;
            }
        }
        
        foreach(InventoryItem item__ in equipedItems)
        {
            item = item__;
            if(item != null && item.id == id) 
                return item;
        }
        return null;
    }
    
    /// <summary>
    /// A bag's items and itemData arrays share indexes, so the match at index i returns the data at
    /// index i. Bags are searched before equipped slots.
    /// </summary>
    public static ItemData getItemData(int id)
    {
        int i = 0;
        
        InventoryItem item = null;
        
        foreach(InventoryBag bag in inventoryBags)
        {
            for(i = 0; i < bag.items.Length; i++)
            {
                item = bag.items[i];
                if(item != null && item.id == id) return bag.itemData[i];
            }
        }
        for(i = 0; i < equipedItems.Length; i++)
        {
            item = equipedItems[i];
            if(item != null && item.id == id) return equippedItemData[i];
        }
        return null;
    }
    
    /// <summary>
    /// Searches only the equipped slots. receivedInventory uses it to push new counts and
    /// expirations onto equipped copies.
    /// </summary>
    public static ItemData getEquippedItemData(int id)
    {
        int i = 0;
        
        InventoryItem item = null;
        
        for(i = 0; i < equipedItems.Length; i++)
        {
            item = equipedItems[i];
            if(item != null && item.id == id) return equippedItemData[i];
        }
        return null;
    }
    
    /// <summary>
    /// A count of zero or less empties the slot and sets its data to null; only a positive count is
    /// sent to the HUD.
    /// </summary>
    public static void updateConsumableCount(int slotID, int count)
    {
        if(count <= 0)
        {
            equipedItems[slotID] = null;
            equippedItemData[slotID] = null;
        }
        else
        {
            equippedItemData[slotID].count = count;
            HUDController.instance.UpdateConsumableCount(slotID, count);
        }
    }
    
    public InventoryItem getBagItem(int bag, int i)
    {
        return inventoryBags[bag].items[i];
    }
    
    public ItemData getBagItemData(int bag, int i)
    {
        return inventoryBags[bag].itemData[i];
    }

    /// <summary>
    /// An expiration of -1 marks a permanent item, and any other value of zero or less means it has
    /// expired. A fresh ItemData replaces the slot's data so the two arrays stay aligned.
    /// </summary>
    public void purgeExpiredItems(int category)
    {
        InventoryBag bag = inventoryBags[category];
        for(int i = 0; i < bag.items.Length; i++)
            if(bag.items[i] != null && bag.itemData[i].expiration != -1 && bag.itemData[i].expiration <= 0)
            {
                bag.items[i] = null;
                bag.itemData[i] = new ItemData();
            }
    }
    
    /// <summary>
    /// Clears expired equipped slots and the local player's copy of those slots. A client tells the
    /// view and the server only when at least one slot was cleared.
    /// </summary>
    public void checkEquipmentExpiration()
    {
        bool purged = false;
        for(int i = 0; i < equipedItems.Length; i++)
            if(equipedItems[i] != null && equippedItemData[i].expiration != -1 && equippedItemData[i].expiration <= 0)
            {
                equipedItems[i] = null;
                equippedItemData[i] = new ItemData();
                if(ClientScript.player != null) ClientScript.player.equipedItems[i] = null;
                purged = true;
            }
        if(purged && NetworkFunctions.network.isClient)
        {
            theInstance.viewController.OnEquippedItemsLoaded();
            NetworkFunctions.network.RPC(GameNetworkCommand.EquipmentExpired, RPCMode.Server, ClientScript.serverID);
        }
    }

    /// <summary>
    /// Replaces a player's equipped items from the stream and applies them to the player object at
    /// once.
    /// </summary>
    public void updatePlayerEquipedItems(Player p, BinaryStream b)
    {
        if(p == null) return;
        
        m_updatePlayerEquipedItems(p, b);
        
        p.updatePlayerObjectEquipedItems();
    }
    
    /// <summary>
    /// Coroutine form. Once the stream has been read, it can poll every 0.5 seconds until the
    /// character stops deploying an object before the player object is updated.
    /// </summary>
    public IEnumerator updatePlayerEquipedItems(Player p, BinaryStream b, bool waitForDeployment)
    {
        if(p == null) yield break;
        
        m_updatePlayerEquipedItems(p, b);
        
        if(waitForDeployment)
        {
            if(p.networkPlayerController != null && p.networkPlayerController.thePlayerController.theCharacter != null)
                while(p.networkPlayerController != null && p.networkPlayerController.thePlayerController.theCharacter.theAnimationController.isDeployingObject()) 
                    yield return new WaitForSeconds(0.5f);
            
        }
        p.updatePlayerObjectEquipedItems();
    }
    
    /// <summary>
    /// Stream layout: one byte for the slot count, then for each slot an int16 id, where -1 means
    /// empty. A filled slot is followed by a level byte, a variation string and an int16 count. The
    /// reads must keep this order to match the sender.
    /// </summary>
    void m_updatePlayerEquipedItems(Player p, BinaryStream b)
    {
        int id;
        
        byte equipedLen = b.ReadByte();
        p.equipedItems = new InventoryItem[equipedLen];
        for(int i = 0; i < equipedLen; i++)
        {   
            id = b.ReadInt16();
            if(id == -1) p.equipedItems[i] = null;
            else
            {
                p.equipedItems[i] = new InventoryItem(id);
                p.equipedItems[i].level = b.ReadByte();
                p.equipedItems[i].variation = b.ReadString();
                p.equipedItems[i].count = b.ReadInt16();
                
                // Clients start the asset download for a valid id. Servers skip it, since they
                // never load item assets.
                if(!NetworkFunctions.network.isServer && isValidItemID(id) && (p.id == ClientScript.playerID || getItemSlot(i) != 26))
                    downloadItem(itemList[id]);
            }
        }
    }
    
    /// <summary>
    /// The currency follows RewardController.showUpgradeCoins. A coin shortfall also opens the coin
    /// purchase screen. Only the local balance is checked before the request is sent, and true
    /// means the request was sent.
    /// </summary>
    public static bool upgradeItem(int slotID, int tier)
    {
        bool useCoin = RewardController.showUpgradeCoins();
    
        if(useCoin && RewardController.getUpgradePrice(tier) > InventoryController.credits)
        {
            GameControllerScript.displayMessageDialog(Language.getText("Store", "You don't have enough coins!"));
            StoreManager.theInstance.purchaseCoins(false);
            return false;
        }
        else if(!useCoin && RewardController.upgradeWeaponHonors > InventoryController.honorPoints)
        {
            GameControllerScript.displayMessageDialog(Language.getText("Store", "You don't have enough Honor Points!"));
            return false;
        }
      
        MSConnectionClientSide.upgradeItem(slotID, useCoin);
        return true;
    }
    
    public static bool buyItem(InventoryItem item, BuyMethod method, bool useCoins, int purchasingSlot)
    {
        return buyItem(item, method, useCoins, purchasingSlot, 1);
    }
    
    /// <summary>
    /// The price is multiplied by quantity before the comparison: a price of 30 with quantity 3
    /// needs 90, so 80 credits returns false. The method changes no balance itself.
    /// </summary>
    public static bool buyItem(InventoryItem item, BuyMethod method, bool useCoins, int purchasingSlot, int quantity)
    {
        if(useCoins && item.getCoinPrice(method) * quantity > InventoryController.credits)
            return false;
        else if(!useCoins && item.getHonorPrice(method) * quantity > InventoryController.honorPoints)
            return false;
        else
        {
            MSConnectionClientSide.buyItem(item.id, method, useCoins, purchasingSlot, quantity, item.promoID);
            return true;
        }
    }

    /// <summary>
    /// Only checks the balance and sends nothing. The coin check reads item.price directly, while
    /// the honor check uses the permanent honor price.
    /// </summary>
    public static bool buyBundle(InventoryItem item, String category, bool useCoins)
    {
        if(useCoins && item.price > InventoryController.credits)
            return false;
        else if(!useCoins && item.getHonorPrice(BuyMethod.Permanent) > InventoryController.honorPoints)
            return false;
        else
            return true;
    }
    
    public static void setCurrentBag(int currentBag)
    {
        MSConnectionClientSide.setCurrentBag(currentBag);
    }
    
    /// <summary>
    /// Takes the local player's item in the slot, or the class default when the slot is empty. It
    /// starts that item's download and returns the catalog entry, which may still hold a
    /// placeholder weapon.
    /// </summary>
    public static ItemScript getMyWeaponSlot(int slot)
    {
        int id = 0;
        if(equipedItems != null && equipedItems[slot] != null) id = equipedItems[slot].id;
        else id = getWeaponSlot(ClientScript.theTypeID, ClientScript.infantryClass, slot);
        theInstance.downloadItem(theInstance.masterItemList[id].getInventoryItem(id));
        return theInstance.masterItemList[id];
    }
    
    /// <summary>
    /// Chooses the player's item or a default for the slot. Under the listed map, class and
    /// remote-user condition, the class 0 default is used. If the chosen entry still has no weapon
    /// after the download request, the class default for the player's own class is returned
    /// instead.
    /// </summary>
    public static ItemScript getWeaponSlot(Player p, int slot)
    {
        int id = 0;
        if(p.equipedItems != null && p.equipedItems[slot] != null) 
            id = p.equipedItems[slot].id;
        else if(ClientScript.mapID == 14 && p.infantryClass == 3 && p.userID != ClientScript.userID)
            id = getWeaponSlot(p.typeID, 0, slot);
        else
            id = getWeaponSlot(p.typeID, p.infantryClass, slot);
        theInstance.downloadItem(theInstance.masterItemList[id].getInventoryItem(id));
        if(theInstance.masterItemList[id].weapon == null) id = getWeaponSlot(p.typeID, p.infantryClass, slot);
        return theInstance.masterItemList[id];
    }
    
    /// <summary>
    /// Returns the default weapon id for a class, type and slot. Slot 0 gives the class weapon,
    /// slot 1 the scope id, and slot 2 gives 22 for type 1 and 21 otherwise. For example, class 1
    /// with type 1 in slot 0 gives 14 and placeholder index 1. An unlisted class leaves both ids at
    /// 0 and uses placeholder index 0.
    /// </summary>
    public static int getWeaponSlot(int theTypeID, int infantryClass, int slot)
    {
        int id = 0;
        WeaponScript tmp = null;
        int currentWeapon = 0;
        int currentScope = 0;
        
        if(infantryClass == 0)
        {
            if(theTypeID == 1)
            {
                currentWeapon = 12;
                currentScope = 20;
            }
            else
            {	
                currentWeapon = 11;
                currentScope = 19;
            }
        }
        else if(infantryClass == 1)
        {
            if(theTypeID == 1)
            {
                currentWeapon = 14;
                currentScope = 20;
            }
            else
            {
                currentWeapon = 13;
                currentScope = 19;
            }
        }
        else if(infantryClass == 2)
        {
            if(theTypeID == 1)
            {
                currentWeapon = 16;
                currentScope = 20;
            }
            else
            {
                currentWeapon = 15;
                currentScope = 19;
            }
        }
        else if(infantryClass == 3)
        {
            if(theTypeID == 1)
            {
                currentWeapon = 17;
                currentScope = 20;
            }
            else
            {
                currentWeapon = 17;
                currentScope = 19;
            }
        }
        else infantryClass = 0;
        
        if(slot == 0) //primary
        {
            id = currentWeapon;
            tmp = theInstance.placeHolderWeapons[infantryClass].weapon;
            // Until the server has sent info for the default entry, its weaponType follows the
            // placeholder index, so code that reads weaponType sees a consistent value.
            if(!theInstance.masterItemList[id].getInventoryItem().receivedInfo)
                theInstance.masterItemList[id].weaponType = infantryClass;
        }
        else if(slot == 1) //secondary
        {
            id = currentScope;
            tmp = theInstance.placeHolderWeapons[6].weapon;
            if(!theInstance.masterItemList[id].getInventoryItem().receivedInfo)
                theInstance.masterItemList[id].weaponType = 6;
        }
        else if(slot == 2)
        {
            if(theTypeID == 1) id = 22;
            else id = 21;
            tmp = theInstance.placeHolderWeapons[7].weapon;
             if(!theInstance.masterItemList[id].getInventoryItem().receivedInfo)
                theInstance.masterItemList[id].weaponType = 7;
        }
        
        // A default with no weapon yet receives the placeholder weapon. A slot above 2 leaves tmp
        // null and id 0.
        if(!theInstance.masterItemList[id].weapon)
            theInstance.masterItemList[id].weapon = tmp;
            
        return id;
    }

    /// <summary>
    /// Starts loading an item's content once. Servers and invalid ids are skipped. An item without
    /// info is only flagged as requested, and checkMasterList or receivedItem retry the call when
    /// info arrives. The order is: operable prefabs, placeholder weapons, test weapons, test
    /// spawnables, then a bundle request.
    /// </summary>
    new public void downloadItem(InventoryItem item)
    {
        if(NetworkFunctions.network.isServer || !isValidItemID(item.id)) return;
        // The catalog's instance replaces the argument, so the started and completed flags are
        // read and set on the object that getInventoryItem returns for this id, not on a copy from
        // the network.
        item = masterItemList[item.id].getInventoryItem(item.id);
        if(item.downloadItemStarted || item.downloadItemCompleted) return;
        
        if(!item.receivedInfo || item.objectName == string.Empty || item.version == -1)
        {
            // The unknown-item warning is logged once per item, because the requested flag stops
            // repeats.
            if(item.downloadItemRequested) return;
            item.downloadItemRequested = true;
            Debug.LogWarning("Unknown item: " + item.id);
        }
        else
        {
            item.downloadItemStarted = true;
       
            ItemScript placeHolder = null; 

            if(ClientScript.theInstance.operablePrefab && item.isOperable())
                foreach(OperableController pall in ClientScript.theInstance.operablePrefab.prefabs)
                {
                    placeHolder = (ItemScript)pall.GetComponent(typeof(ItemScript));
                    if(placeHolder && placeHolder.objectName == item.objectName)
                    {
                        // Operable prefabs are loaded without a download and also seed the object
                        // pools for this item id.
                        item.dontUnload = true;
                        loadSpawnable(item, placeHolder.spawnable);
                        
                        DynamicObjectPooler.InitOperablePools(item.id, placeHolder.spawnable);
                        return;
                    }
                }
                        
            if(item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem)
                foreach(ItemScript placeHolder__ in placeHolderWeapons)
                {
                    placeHolder = placeHolder__;
                    if(item.objectName == placeHolder.objectName)
                    {
                        // A placeholder weapon still goes through the high-detail check, so an
                        // equipped built-in weapon can be upgraded.
                        loadWeapon(item, placeHolder.weapon);
                        if(ClientScript.player != null)
                        {
                            if(ClientScript.player.isEquipped(item.id))
                                    downloadWeaponHD(item.id);
                        }
                        else if(theInstance.isEquipped(item.id)) downloadWeaponHD(item.id);
                        return;
                    }
                }
                
            if(item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem)
                foreach(ItemScript placeHolder__ in testObjects)
                {
                    placeHolder = placeHolder__;
                    if(item.objectName == placeHolder.objectName)
                    {
                        loadWeapon(item, placeHolder.weapon, true);
                        
                        return;
                    }
                }
            
            if(item.itemType == ItemType.Spawnable || item.isOperable() || item.itemType == ItemType.AddOn)
                foreach(ItemScript placeHolder__ in testObjects)
                {
                    placeHolder = placeHolder__;
                    if(item.objectName == placeHolder.objectName)
                    {
                        loadSpawnable(item, placeHolder.spawnable);
                        return;
                    }
                }
                
            String path = string.Empty;
            if(!string.IsNullOrEmpty(item.path) && item.path != string.Empty) path = item.path;
            
            if(item.isGear())
            {
                StartCoroutine(downloadGear(item.id, item.gear, item.version));
            }
            else if(item.itemType == ItemType.Spawnable || item.isOperable() || item.itemType == ItemType.AddOn || item.itemType == ItemType.Grenade || item.itemType == ItemType.Class)
            {
                if(path == string.Empty) path = item.objectName + ".spn";
                // Low spawnables are used when allowed and either quality is 0 or the platform is
                // WebGL. An item "Crate" with no path then becomes "spawnables_low/Crate_low.spn".
                if(theInstance.allowLowSpawnables && (GameSettingsController.qualitySetting == 0 || Application.platform == RuntimePlatform.WebGLPlayer))
                {
                    path = "spawnables_low/" + path.Replace(".spn", "_low.spn");
                }
                else path = "spawnables/" + path;
                DynamicAssetController.theInstance.loadItem(item.id, path + DynamicAssetController.assetExtension, item.version + weaponVersionOffset);
            }
            else
            {
                // Every other item fetches the low weapon bundle, so "Rifle" becomes
                // "weapons_low/Rifle_low.bin". downloadWeaponHD fetches the full version later.
                if(path == string.Empty) path = item.objectName + ".bin";
                path = "weapons_low/" + path.Replace(".bin", "_low.bin");
                DynamicAssetController.theInstance.loadItem(item.id, path + DynamicAssetController.assetExtension, item.version + weaponVersionOffset);
            }
        }
    }
    
    /// <summary>
    /// Registers the gear, then downloads each texture and bump map in turn, first the gear's and
    /// then each option's, waiting for each one before starting the next. The item is marked
    /// complete only after all of them, which is what loadPlayerItems checks.
    /// </summary>
    public IEnumerator downloadGear(int id, DynamicGear gear, int version)
    {
        DynamicAssetController.theInstance.loadGear(id);
        if(gear.texturePath != string.Empty)
            yield return StartCoroutine(DynamicAssetController.theInstance.downloadGear("textures/" + getUnity3DPath(gear.texturePath), id, version, gear.setTextureCallback));
        if(gear.textureBumpPath != string.Empty)
            yield return StartCoroutine(DynamicAssetController.theInstance.downloadGear("textures/" + getUnity3DPath(gear.textureBumpPath), id, version, gear.setTextureBumpCallback));
        if(gear.options != null)
        {
            AppearanceOption option = null;
            for(int i = 0; i < gear.options.Length; i++)
            {
                option = gear.options[i];
                if(option.texturePath != string.Empty)
                    yield return StartCoroutine(DynamicAssetController.theInstance.downloadGear("textures/" + getUnity3DPath(option.texturePath), id, version, option.setTextureCallback));
                if(option.textureBumpPath != string.Empty)
                    yield return StartCoroutine(DynamicAssetController.theInstance.downloadGear("textures/" + getUnity3DPath(option.textureBumpPath), id, version, option.setTextureBumpCallback));
            }
        }
        itemList[id].downloadItemCompleted = true;
    }
    
    /// <summary>
    /// Requests a thumbnail once per item; items without a name are skipped. A path ending in
    /// ".unity3d" goes through the versioned call. Any other path, such as "icon.png", requests
    /// "thumbs/icon.png" without a version.
    /// </summary>
    public static void downloadThumb(InventoryItem item)
    {
        if(item.downloadImageStarted) return;
        if(item.objectName == string.Empty) return;
        
        item.downloadImageStarted = true;
        String path = item.objectName + ".unity3d";
        if(!string.IsNullOrEmpty(item.thumbnailPath) && item.thumbnailPath != string.Empty) path = item.thumbnailPath;
        
        if(path.Length > 8 && path.Substring(path.Length-8, 8) == ".unity3d")
            DynamicAssetController.theInstance.downloadThumb("thumbs/" + path, item.version, (id, tex) => item.setImageCallback(id, tex as Texture2D));
        else
            DynamicAssetController.theInstance.downloadThumb("thumbs/" + path, (id, tex) => item.setImageCallback(id, tex as Texture2D));
    }
       
    /// <summary>
    /// Swaps a ".jpg" or ".png" ending for ".unity3d", so "camo.jpg" becomes "camo.unity3d". A bare
    /// ".png" of length 4 and other endings are returned as they are.
    /// </summary>
    public String getUnity3DPath(String path)
    {
        return (path.Length > 4 && (path.Substring(path.Length-4, 4) == ".jpg" || path.Substring(path.Length-4, 4) == ".png")) ? path.Substring(0, path.Length-4) + ".unity3d" : path;
    }
    
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the limit applies to FaceBook logins outside that
    /// locale and to any Kongregate login. It triggers once dailyPurchases passes 5, and the
    /// message is shown then.
    /// </summary>
    public static bool isOverDailyLimit()
    {
        if((LobbyController.loginMode == LoginMode.FaceBook && MSConnectionClientSide.locale != "eg_US" || LobbyController.loginMode == LoginMode.Kongregate) && theInstance.dailyPurchases > 5)
        {
            GameControllerScript.displayMessageDialog(Language.getText("Store", "You have exceeded the daily purchase limit!"));
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Reads the int32 coin and honor balances in that order. A coin rise of 25 or more counts as a
    /// purchase: for example, 100 to 130 counts, while 100 to 110 does not. The daily counter
    /// restarts when the year or day of year differs from the last purchase. The date and counter
    /// are saved to PlayerPrefs2.
    /// </summary>
    public static void updateCredits(BinaryStream b)
    {
        int oldCredits = credits;
        credits = b.ReadInt32();
        // The string is rebuilt only when the value changes; the check below covers a first
        // message that leaves the balance at 0.
        if(credits != oldCredits) creditsString = credits.ToString("#,0");
        
        if(creditsString == null ||  creditsString == string.Empty) creditsString = "0";
        
        if(credits - oldCredits >= 25)
        {   
            DateTime now = DateTime.Now;
            if(theInstance.lastPurchased.DayOfYear != now.DayOfYear || theInstance.lastPurchased.Year != now.Year)
                theInstance.dailyPurchases = 0;
            theInstance.lastPurchased = now;
            theInstance.dailyPurchases++;
            PlayerPrefs2.SetInt("lastPurchasedDay", theInstance.lastPurchased.Day);
            PlayerPrefs2.SetInt("lastPurchasedMonth", theInstance.lastPurchased.Month);
            PlayerPrefs2.SetInt("lastPurchasedYear", theInstance.lastPurchased.Year);
            PlayerPrefs2.SetInt("dailyPurchases", theInstance.dailyPurchases-1);
            PlayerPrefs2.Save();
        }
        
        honorPoints = b.ReadInt32();
        honorPointsString = honorPoints.ToString("#,0");
        if(honorPointsString == null || honorPointsString == string.Empty) honorPointsString = "0";
        
        StoreManager.theInstance.closePurchaseCoins();
    }
    
    /// <summary>
    /// Stream layout: a bag byte and an int16 length, then for each entry a presence byte. A
    /// present entry holds the item, an expiration float, promotion fields when the item is a
    /// promotion, a level byte and a variation string. A store message replaces the shelf. An
    /// inventory message first clears the ownership flags of the bag's old contents.
    /// </summary>
    public static void receivedInventory(BinaryStream b, InventoryState location)
    {
        int bag = b.ReadByte();
        int len = b.ReadInt16();
        int count = 0;
        float expire; 
        
        // Bags outside either table or the checked flags are dropped before any entry is read.
        if(len < 0 || bag >= inventoryBags.Length || bag >= storeBags.Length || bag >= theInstance.hasItemChecked.Length) return;
        
        InventoryItem[] items = null;
        ItemData[] itemData = null;
        if(location == InventoryState.Store)
        {
            storeBags[bag] = new InventoryBag(len);
            items = storeBags[bag].items;
            itemData = storeBags[bag].itemData;
        }
        else
        {
            items = inventoryBags[bag].items;
            int debug = items.Length;
            for(int i = 0; i < debug; i++)
                if(items[i] != null && isValidItemID(items[i].id))
                    hasItem[items[i].id] = false;
            
            theInstance.hasItemChecked[bag] = true;
            
            inventoryBags[bag] = new InventoryBag(len);
            items = inventoryBags[bag].items;
            itemData = inventoryBags[bag].itemData;
        }
        
        InventoryItem invItem = null;
        InventoryItem removeItem = null;
        bool requiresReload = false;
        ItemData currentItemData = null;
        for(int i = 0; i < len; i++)
        {
            if(b.ReadByte() == 1) //item exists
            {
                invItem = new InventoryItem(b);
                count = invItem.count;

                // checkMasterList returns the catalog's shared instance, so the count read from
                // the stream is saved and put back after the call.
                if(invItem.itemType != ItemType.Promotion)
                    invItem = theInstance.checkMasterList(invItem);

                invItem.count = count;
                expire = b.ReadFloat();

                if(invItem.itemType == ItemType.Promotion)
                {
                    invItem.bundle = b.ReadBoolean();
                    invItem.contentType = (ItemType)b.ReadByte();
                    invItem.thumbnailPath = b.ReadString();
                }

                itemData[i] = new ItemData();
                itemData[i].count = count;
                itemData[i].level = b.ReadByte();
                itemData[i].variation = b.ReadString();

                if(location == InventoryState.Inventory)
                {
                    // Once the store bag is loaded, a permanent item (expiration -1) the player
                    // now owns is taken off that store shelf. Repeatable kinds such as AddOn,
                    // Class, Grenade and Promotion stay. This needs the store message to arrive
                    // before the inventory message.
                    if(isValidItemID(invItem.id) && !hasItem[invItem.id] && storeBags[bag].isLoaded)
                    {
                        int itemCount = storeBags[bag].items.Length;
                        for(int j = 0; j < itemCount; j++)
                        {
                            removeItem = storeBags[bag].items[j];
                            if(removeItem != null && invItem.id == removeItem.id && expire == -1 && removeItem.itemType != ItemType.AddOn && removeItem.itemType != ItemType.Class && removeItem.itemType != ItemType.Grenade && removeItem.itemType != ItemType.Promotion)
                            {
                                storeBags[bag].items[j] = null;
                                requiresReload = true;
                            }
                        }
                    }

                    if(!invItem.consumable && isValidItemID(invItem.id)) hasItem[invItem.id] = true;

                    // Timed items and the repeatable kinds push their new count and expiration
                    // onto the equipped copy, if one is equipped.
                    if(expire != -1 || invItem.itemType == ItemType.Class || invItem.itemType == ItemType.AddOn || invItem.itemType == ItemType.Grenade)
                    {
                        currentItemData = getEquippedItemData(invItem.id);
                        if(currentItemData != null)
                        {
                            currentItemData.count = count;
                            currentItemData.expiration = expire;
                        }
                    }
                }

                if(location == InventoryState.Store) invItem.level = itemData[i].level;

                itemData[i].expiration = expire;
                items[i] = invItem;
            }
        }

        if(location == InventoryState.Store)  storeBags[bag].isLoaded = true;
        else inventoryBags[bag].isLoaded = true;
        LogMgr.Log("OnItemListLoaded (" + location + "): Bag:" + bag + " Items:" + len);
        theInstance.viewController.OnItemListLoaded(bag, location);

        // A changed store shelf is rebuilt and the view gets a second load notice for the store.
        if(requiresReload)
        {
            storeBags[bag].rebuild();
            theInstance.viewController.OnItemListLoaded(bag, InventoryState.Store);
        }
    }
    
    /// <summary>
    /// Reads an int16 count of int32 ids. Invalid ids become null entries, so the array keeps its
    /// length.
    /// </summary>
    public static void receivedNewItem(BinaryStream b)
    {
        int len = b.ReadInt16();
        InventoryItem[] items = new InventoryItem[len];
        for(int i = 0; i < len; i++)
        {
            int id = b.ReadInt32();
            items[i] = isValidItemID(id) ? itemList[id] : null;
        }
        theInstance.viewController.OnNewItemsReceived(items);
    }

    /// <summary>
    /// Finds the package by name among promotions or in the named store bag. Only when it is found
    /// are its int16 count of items, each followed by a level byte, read into pkg.items. The view
    /// is notified either way.
    /// </summary>
    public static void receivedPackageContent(BinaryStream b)
    {
        String packageName = b.ReadString();
        int bag = b.ReadByte();
        
        int len = 0;
        int debug = 0;
        InventoryItem itm = null;
        InventoryItem pkg = null;
        if(bag == (int)ItemCategory.Promotions)
        {
            foreach(Promotion promo in PromoController.items)
                if(promo != null && promo.item != null && promo.item.objectName == packageName)
                {
                    pkg = promo.item;
                    break;
                }
        }
        else if(bag < storeBags.Length)
        {
            foreach(InventoryItem itm__ in storeBags[bag].items)
            {
                itm = itm__;
                if(itm != null && itm.objectName == packageName)
                {
                    pkg = itm;
                    break;
                }
            }
        }
        
        if(pkg != null)
        {
        
            len = b.ReadInt16();
            pkg.items = new InventoryItem[len];
            
            for(debug = 0; debug < len; debug++)
            {
                itm = new InventoryItem(b);
                itm = InventoryController.theInstance.checkMasterList(itm);
                itm.level = b.ReadByte();
                pkg.items[debug] = itm;
            }
        }
        
        LogMgr.Log("OnPackageItemListLoaded: Bag:" + bag + " Items:" + len);
        theInstance.viewController.OnPackageItemListLoaded(packageName, (ItemCategory)bag);
    }
    
    /// <summary>
    /// Stream layout: an int32 box id, a login-streak byte for daily rewards, then the item list.
    /// After that come three int16-counted lists of int32 reward ids, quantities and durations. The
    /// three lists are read as separate arrays and not checked against each other.
    /// </summary>
    public static void receivedMysteryBoxContent(BinaryStream b, bool isDailyReward)
    {
        int boxID = b.ReadInt32();
 
        int count = 0;
        int len = 0;
        int i = 0;
        
        InventoryItem itm = null;
        InventoryItem[] itms = null;
        ItemData itmData = null;
        List<ItemData> itmDatas = new List<ItemData>();
        float expire; 
        if(isDailyReward)
        {
            HomePageController.consecutiveLogins = b.ReadByte();
            HomePageController.dailyBoxID = boxID;
        }
        len = b.ReadInt16();
        itms = new InventoryItem[len];

        for(count = 0; count < len; count++)
        {
     
            itm = new InventoryItem(b);
            i = itm.count;
            // The count is saved across checkMasterList because the returned shared instance
            // carries its own count.
            itm = theInstance.checkMasterList(itm);
            itm.count = i;
            expire = b.ReadFloat();
            
            itmData = new ItemData();
            itmData.expiration = expire;
            itmData.count = i;
            itmData.level = b.ReadByte();
            itmData.variation = b.ReadString();
            
            itms[count] = itm;
            itmDatas.Add(itmData);
        }
        
        List<int> validItemRewards = new List<int>();
        List<int> validItemRewardsQuantities = new List<int>();
        List<int> validItemRewardsDurations = new List<int>();
        
        len = b.ReadInt16();
        for(count = 0; count < len; count++)
            validItemRewards.Add(b.ReadInt32());
        
        len = b.ReadInt16();
        for(count = 0; count < len; count++)
            validItemRewardsQuantities.Add(b.ReadInt32());
        
        len = b.ReadInt16();
        for(count = 0; count < len; count++)
            validItemRewardsDurations.Add(b.ReadInt32());
        
        theInstance.viewController.OnMysteryBoxItemsLoaded(boxID, validItemRewards.ToArray(), validItemRewardsQuantities.ToArray(), validItemRewardsDurations.ToArray(), itms, itmDatas.ToArray(), isDailyReward);
    }
    
    /// <summary>
    /// Reads the box id and three int32 winnings, then the won items in the same per-item layout as
    /// the box content, and passes everything to the view.
    /// </summary>
    public static void receivedMysteryBoxWinnings(BinaryStream b, bool isDailyReward)
    {
        int boxID = b.ReadInt32();
        int cashWinnings = b.ReadInt32();
        int honorWinnings = b.ReadInt32();
        int xpWinnings = b.ReadInt32();
        LogMgr.Log("Won " + cashWinnings + " coins, " + honorWinnings + " honors, " + xpWinnings + " xp!");
    
        int count = 0;
        int len = 0;
        int i = 0;
        
        InventoryItem itm = null;
        InventoryItem[] itms = null;
        ItemData itmData = null;
        List<ItemData> itmDatas = new List<ItemData>();
        float expire; 
        
        len = b.ReadInt16();
        itms = new InventoryItem[len];

        for(count = 0; count < len; count++)
        {
            itm = new InventoryItem(b);
            i = itm.count;
            itm = theInstance.checkMasterList(itm);
            itm.count = i;
            expire = b.ReadFloat();
            
            itmData = new ItemData();
            itmData.expiration = expire;
            itmData.count = i;
            itmData.level = b.ReadByte();
            itmData.variation = b.ReadString();
            
            itms[count] = itm;
            itmDatas.Add(itmData);
        }
        
        theInstance.viewController.OnMysteryBoxOpened(boxID, cashWinnings, honorWinnings, xpWinnings, itms, itmDatas.ToArray(), isDailyReward);
    }

    /// <summary>
    /// Replaces the whole equipped table from a byte count and a presence flag per slot. Empty
    /// slots get an empty ItemData rather than null. Each filled slot starts its download. The ids,
    /// with -1 for empty slots, go to SimulatedConnection.
    /// </summary>
    public static void receivedEquipedItems(BinaryStream b)
    {   
        int count = 0;
        float expire;
        
        byte len = b.ReadByte();
        
        equipedItems = new InventoryItem[len];
        equippedItemData = new ItemData[len];
        int[] debugEquippedItems = new int[len];
        
        for(int i = 0; i < len; i++)
            if(b.ReadBoolean()) //item exists
            {
                equipedItems[i] = new InventoryItem(b);
                count = equipedItems[i].count;
                equipedItems[i] = theInstance.checkMasterList(equipedItems[i]);
                equipedItems[i].count = count;
                expire = b.ReadFloat();
                
                equippedItemData[i] = new ItemData();
                equippedItemData[i].expiration = expire;
                equippedItemData[i].count = count;
                equippedItemData[i].level = b.ReadByte();
                equippedItemData[i].variation = b.ReadString();

                theInstance.downloadItem(equipedItems[i]);
                debugEquippedItems[i] = equipedItems[i].id;
            }
            else 
            {   
                debugEquippedItems[i] = -1;                           
                equipedItems[i] = null;
                equippedItemData[i] = new ItemData();
            }
        SimulatedConnection.SetEquipment(debugEquippedItems);
        
        // The infantry class follows the primary slot's weapon type, and type 5 counts as class 0.
        // Reading slot 0 requires a count of at least one.
        if(equipedItems[0] != null)
        {
            ClientScript.infantryClass = equipedItems[0].weaponType;
            if(ClientScript.infantryClass == 5) ClientScript.infantryClass = 0;
        }
        
        if(NetworkFunctions.network.isClient)
        {
            if(ClientScript.player != null)
            {
                int newInfantryClass = 0;
                if(equipedItems[0] != null)
                {
                    newInfantryClass = equipedItems[0].weaponType;
                    if(newInfantryClass == 5) newInfantryClass = 0;
                }
                else newInfantryClass = 0;
                ClientScript.player.infantryClass = newInfantryClass;
            }
            // Clients send this command to the server after every equipment update, not only after
            // an expiration.
            NetworkFunctions.network.RPC(GameNetworkCommand.EquipmentExpired, RPCMode.Server, ClientScript.serverID);
        }
        theInstance.viewController.OnEquippedItemsLoaded();
        HUDController.instance.OnEquippedItemsLoaded();
    }
    
    /// <summary>
    /// Maps an item read from the network onto the catalog's shared instance. Promotions and
    /// out-of-range ids come back unchanged, with the generic image if they have none. Fields that
    /// differ per copy, such as count, must be restored by the caller.
    /// </summary>
    public InventoryItem checkMasterList(InventoryItem item)
    {
        if(item.itemType == ItemType.Promotion || item.id < 0 || item.id >= masterItemList.Length)
        {
            if(!item.image) item.image = genericItem.image;
            return item;
        }
        
        ItemScript master = masterItemList[item.id];
        itemList[item.id] = master.getInventoryItem();
       
        // Retries a download that downloadItem had only flagged as requested, provided the item
        // now has a version and is a weapon or has received info.
        if(!NetworkFunctions.network.isServer && 
           (item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem || item.receivedInfo) && 
           (item.version != -1 && item.downloadItemRequested))
            downloadItem(item);

        // Thumbnails are requested for items with info, except plain spawnables; operables still
        // get one.
        if(item.receivedInfo && !item.downloadImageStarted)
        {
            if(item.itemType != ItemType.Spawnable || item.isOperable())
                InventoryController.downloadThumb(item);
        }
        
        return master.getInventoryItem(item.id);
    }
    
    /// <summary>
    /// When a server-side master connection exists, the item is only marked downloaded. Otherwise
    /// the view is told, and a previously requested download is retried.
    /// </summary>
    public static void receivedItem(BinaryStream b)
    {
        InventoryItem invItem = null;
        invItem = theInstance.checkMasterList(new InventoryItem(b));   
        if(MSConnectionServerSide.theInstance)
            invItem.downloadItemCompleted = true;
        else
        {
            theInstance.viewController.OnItemInfoLoaded(invItem); 
            if((invItem.itemType == ItemType.PrimaryWeapon || invItem.itemType == ItemType.SecondaryItem || invItem.receivedInfo) && invItem.version != -1 && invItem.downloadItemRequested) theInstance.downloadItem(invItem);
        }
    }
    
    /// <summary>
    /// Stream layout: an int16 id, price and honors as doubles, an image byte, then stats read with
    /// 14 as the second argument. The updated instance is copied back onto the catalog entry.
    /// </summary>
    public static void receivedItemInfo(BinaryStream b)
    {
        int id = b.ReadInt16();
        if(!isValidItemID(id)) return;
        InventoryItem invItem = theInstance.masterItemList[id].getInventoryItem(id);
        invItem.price = (float)b.ReadDouble();
        invItem.honors = (float)b.ReadDouble();
        byte receivedImage = b.ReadByte();
        invItem.readStats(b, 14);
        theInstance.masterItemList[id].copy(invItem);
    }
    
    /// <summary>
    /// False until itemList exists, and for ids outside either itemList or masterItemList.
    /// </summary>
    private static bool isValidItemID(int id)
    {
        return itemList != null && id >= 0 && id < itemList.Length && id < theInstance.masterItemList.Length;
    }
}
