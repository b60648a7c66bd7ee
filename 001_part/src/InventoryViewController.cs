/*
 * Connects the inventory and store screens to the item data held by InventoryController,
 * PromoController and the server connection. Each load request either answers at once from data
 * that is already present, such as a loaded bag, package contents, a cached mystery box or an
 * image, or asks MSConnectionClientSide to fetch it; the matching On... callback then forwards the
 * result to the InventoryGUI view. Items reach the view as ItemReference objects, each built from
 * an InventoryItem and the owner's ItemData, whose level and count become the tier and count.
 * Other methods format prices, stats, expirations and side-by-side comparisons as strings, drive
 * the 3D preview, and send equip, buy, rent, sell, unlock and box-opening requests. Mystery box
 * contents are cached per box ID, and callbacks waiting for item info are held in an ObserverList
 * keyed by item ID.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Unity component that exposes one shared object through the static instance field. Awake fills
/// that field only while it is unset, so when a scene holds several of these components, the first
/// one to wake is the one that other code reaches.
/// </summary>
[Serializable]
public class InventoryViewController : MonoBehaviour
{
	/// <summary>
	/// Filled by the first Awake that finds it unset. Unity's bool test on objects is false for a
	/// destroyed component as well as for null, so a new instance takes over once the old one has
	/// been destroyed.
	/// </summary>
	[NonSerialized]public static InventoryViewController instance;// don't preserve this between loads
	
	/// <summary>
	/// Receives nearly every result this controller produces; most of the On... callbacks below
	/// only pass their arguments on to it.
	/// </summary>
	public InventoryGUI view;
	/// <summary>
	/// Read only by GetCharacterLoadProgress, which uses the first entry of its
	/// gameAssets.dynamicAssets.
	/// </summary>
	public LandingPageViewController lpvc;
	/// <summary>
	/// Target of LoadItemObjectIntoPreview. setPreviewRendering toggles the enabled flag of this
	/// object's view component.
	/// </summary>
	public Item3DPreview item3DPreview;
	/// <summary>
	/// Holds the last ID passed to LoadItem3DPreview that resolved to a known item. It starts at
	/// -1, which means no item has been requested yet.
	/// </summary>
	private int current3DPreview = -1;
	
	/// <summary>
	/// Null until OnMysteryBoxItemsLoaded creates it for the first box that arrives, so every
	/// reader must test for null first, as LoadMysteryBoxItems does. Keyed by box item ID.
	/// </summary>
	private Dictionary<int,LoadedMysteryBox> loadedMysteryBoxesDictionary;// these get deleted when you leave a matchmaking level or load a new one
	/// <summary>
	/// Callbacks waiting for an item's info, keyed by item ID. OnItemInfoLoaded sends the reference
	/// to the callbacks for that ID and then removes them. When no callbacks are waiting, the info
	/// goes to the view instead.
	/// </summary>
	private ObserverList<ItemReference> itemInfoObservers;
	
	// Initialize
	
	public virtual void Awake()
	{
		// Only the first instance becomes the singleton; later ones keep running but are reachable
		// only through their own references.
		if(!InventoryViewController.instance)
			InventoryViewController.instance = this;
		// Each instance builds its own list, including an instance that did not become the
		// singleton. Observers therefore only fire when they are registered on the same object
		// whose OnItemInfoLoaded is called.
		itemInfoObservers = new ObserverList<ItemReference>(2000);// item IDs are never reused and only the top 10k go in here which should mean we never run out of buckets
	}
	
	#region recievers
	
	// Callbacks
	public virtual void OnItemListLoaded(int bag, InventoryState location)
	{
		// bag arrives as an int and is cast back to ItemCategory, the reverse of the (int)category
		// casts in LoadItemList. LoadItemList calls this method directly when the bag is already
		// loaded.
		view.OnItemListLoaded((ItemCategory)bag, location);
	}
	
	/// <summary>
	/// Builds the reference with tier 0 and count 1 instead of the owner's ItemData, so anything
	/// shown from this path describes the base item. m_GetItemReference never sets rarity, so it is
	/// copied separately.
	/// </summary>
	public virtual void OnItemInfoLoaded(InventoryItem item)
	{
		ItemReference ir = m_GetItemReference(item, 0, 1);
		ir.rarity = item.rarity;
		// Waiting observers take precedence. When any are registered for this ID, they receive the
		// reference and are then cleared, so each one fires at most once, and the view is not
		// told. The view only gets info that no observer asked for.
		if(itemInfoObservers.ContainsObservers(item.id))
		{
			itemInfoObservers.CallObservers(item.id, ir);
			itemInfoObservers.ClearObservers(item.id);
		}
		else			
			view.OnItemInfoLoaded(ir);// pass it to the item inspector
	}
	
	/// <summary>
	/// Carries only the package name and category, not its contents. GetPackageItemList builds the
	/// references from the same two values.
	/// </summary>
	public virtual void OnPackageItemListLoaded(string objectName, ItemCategory category)
	{
		view.OnPackageItemListLoaded(objectName, category);
	}


	public virtual void OnEquippedItemsLoaded()
	{
		// During MatchDeploy the match screen is refreshed instead of the inventory view, so only
		// one of the two reacts to each load.
		if(NavMenuViewController.getMenuState() == MenuState.MatchDeploy )
		{
			MatchViewController.instance.OnEquippedItemsLoaded();
		}else{
			view.OnEquippedItemsLoaded();		
		}
	}


	/// <summary>
	/// Image for a single item. LoadItemPreview calls this at once when the item already has an
	/// image of its own.
	/// </summary>
	public virtual void OnPreviewLoaded(int itemID, Texture image)
	{
		view.OnPreviewLoaded(itemID, image);
	}
	
	/// <summary>
	/// Package version, keyed by object name and category; LoadPackagePreview uses it.
	/// </summary>
	public virtual void OnPreviewLoaded(string packageName, ItemCategory category, Texture image)
	{	
		view.OnPreviewLoaded(packageName, category, image);
	}
	
	public virtual void OnMysteryBoxItemsLoaded(int itemID, int[] coins, int[] honors, int[] xp, InventoryItem[] items, ItemData[] itemData, bool isDailyReward)
	{
		// items and itemData are parallel arrays. m_getItemReferences pairs them by index and
		// writes null wherever either side is null, so irs can contain gaps.
		ItemReference[] irs = m_getItemReferences(items, itemData);
		
		// The dictionary is created on the first box that arrives.
		if(null==loadedMysteryBoxesDictionary)
			loadedMysteryBoxesDictionary = new Dictionary<int,LoadedMysteryBox>();
		
		// The indexer overwrites an earlier entry for the same box instead of throwing as Add
		// would. The stored coin, honor and xp arrays and the references let LoadMysteryBoxItems
		// show the box again without a server request.
		loadedMysteryBoxesDictionary[itemID] = new LoadedMysteryBox(coins, honors, xp, irs);
		// isDailyReward reaches the view here but is not stored. A replay from the cache always
		// passes false.
		view.OnMysteryBoxItemsLoaded(itemID, coins, honors, xp, irs, isDailyReward);
	}

	public virtual void OnMysteryBoxOpened(int itemID, int coins, int honors, int xp, InventoryItem[] items, ItemData[] itemData, bool isDailyReward)
	{
		// Opening results are not cached the way box contents are. The single coin, honor and xp
		// amounts and the built references go straight to the view.
		view.OnMysteryBoxOpened(itemID, coins, honors, xp, m_getItemReferences(items, itemData), isDailyReward);
	}

	// 3d Preview Callbacks
	
	public virtual void setPreviewRendering(bool active){
			// Changes only whether the preview view renders; whatever object is loaded in the
			// preview stays there.
			item3DPreview.view.enabled = active;
	}
	
	public virtual void OnItemLoaded(int itemID)
	{
		// Reached from LoadItem3DPreview when the item's download has already completed; it tells
		// the view that the 3D asset is ready.
		view.On3DPreviewLoaded(itemID);
	}
	
	#endregion 
	
	// 3d Preview
	
	public virtual void LoadItemObjectIntoPreview(int itemID){
		// The old preview is cleared first. An item that matches no branch below, or that has no
		// spawnable, therefore leaves the preview empty.
		item3DPreview.clear();
		ItemScript item = InventoryController.theInstance.masterItemList[itemID];
		// Unity's bool test covers both a missing entry and a destroyed ItemScript.
		if(!item) return;
		// Operable items and the listed types are shown through their spawnable object. Gear
		// clears the preview. Any other item is shown only when it carries a weapon component.
		if( item.getInventoryItem().isOperable()
		   || item.itemType == ItemType.MysteryBox
		   || item.itemType == ItemType.AddOn
		   || item.itemType == ItemType.Consumable
		   || item.itemType == ItemType.Disguise){
			if(item.spawnable){
				DeployableObject deployableDecoration = (DeployableObject)item.spawnable.GetComponent(typeof(DeployableObject));
				GameObject storeDecoration = item.spawnable.storePreview;
				// Non-deployable spawnables and deployables created on the server are always
				// shown. Any other deployable is shown only when it has a dedicated storePreview
				// object.
				if(!deployableDecoration || deployableDecoration.createInstanceOnServer ||  storeDecoration){
					// Without a storePreview object, the spawnable's own GameObject is shown.
					if(!storeDecoration){
						storeDecoration = item.spawnable.gameObject;
					}
					// Placed at the spawnable's own storePreviewDistance and turned 180 degrees
					// about the Y axis.
					item3DPreview.loadGameObject(item.id, storeDecoration, item.spawnable.storePreviewDistance, Quaternion.Euler(0,180,0));
				}
			}
		}else if( item.getInventoryItem().isGear() ){
			// Gear is never previewed. Clearing again leaves the preview as empty as the first
			// clear did.
			item3DPreview.clear();
		}else if(item.weapon){
			// Weapons use a fixed offset instead of a per-item distance, with the same 180 degree
			// turn.
			item3DPreview.loadGameObject(item.id, item.weapon.gameObject, new Vector3(0.3f, 0.1f, 1.05f), Quaternion.Euler(0,180,0));
			// currentObject is a static field of Item3DPreview. It is tested before use because
			// the load may not have produced an object.
			if(Item3DPreview.currentObject){
				// Gives the loaded weapon a fixed local position after loading.
				Item3DPreview.currentObject.transform.localPosition = new Vector3(-0.7f,1.0f,0.7f);
				// Only the first LODGroup found in the weapon's hierarchy is adjusted.
				LODGroup lodGroup = (LODGroup)Item3DPreview.currentObject.GetComponentInChildren(typeof(LODGroup));
				if(lodGroup){
					LogMgr.LogWarning(LogCategory.Items, "forcing lod 0");
					// LOD 0 is the most detailed level of a Unity LODGroup, so forcing it keeps
					// the full mesh whatever the camera distance. The group's transform is then
					// reset to its parent's origin and rotation.
					lodGroup.ForceLOD(0);
					lodGroup.transform.localPosition = Vector3.zero;
					lodGroup.transform.localRotation = Quaternion.identity;
				}
			}
		}
	}
	
	// Interface
	public virtual string[] GetHeaderNames(InventoryState state)
	{
		// Each returned array is the list of tab names, localized and uppercased, in display
		// order. In the store and the inventory, FeatureManager.simpleCharacters swaps the
		// Appearance tab for a single Characters tab; the store also drops Bundles in that mode.
		if(state == InventoryState.Store){
			if( FeatureManager.simpleCharacters ){
				return new string[]{
					Language.getText("GUI", "Promotions").ToUpper(),
					Language.getText("GUI", "Items").ToUpper(),
					Language.getText("GUI", "Weapons").ToUpper(),
					Language.getText("GUI", "Vehicles").ToUpper(),
					Language.getText("GUI", "Characters").ToUpper()
				};
			}else{
				return new string[]{
					Language.getText("GUI", "Promotions").ToUpper(),
					Language.getText("GUI", "Items").ToUpper(),
					Language.getText("GUI", "Weapons").ToUpper(),
					Language.getText("GUI", "Vehicles").ToUpper(),
					Language.getText("GUI", "Bundles").ToUpper(),
					Language.getText("GUI", "Appearance").ToUpper()
				};
			}
		}else if(state == InventoryState.Inventory){
			// Inventory tabs start with Weapons and end with Items. The third tab is Characters or
			// Appearance, depending on the same flag.
			if( FeatureManager.simpleCharacters ){
				return new string[]{
					Language.getText("GUI", "Weapons").ToUpper(),
					Language.getText("GUI", "Vehicles").ToUpper(),
					Language.getText("GUI", "Characters").ToUpper(),
					Language.getText("GUI", "Items").ToUpper()
				};
			}else{
				return new string[]{
					Language.getText("GUI", "Weapons").ToUpper(),
					Language.getText("GUI", "Vehicles").ToUpper(),
					Language.getText("GUI", "Appearance").ToUpper(),
					Language.getText("GUI", "Items").ToUpper()
				};
			}
		}else{
			// Any state other than Store or Inventory, for example DeployMenu or Equipment, gets
			// this list, with Arenas first.
			return new string[]{
				Language.getText("GUI", "Arenas").ToUpper(),
				Language.getText("GUI", "Weapons").ToUpper(),
				Language.getText("GUI", "Vehicles").ToUpper(),
				Language.getText("GUI", "Appearance").ToUpper()
			};
		}
	}
	public virtual string[] GetCategoryNames(string header)
	{
		// The state is read once up front, but only the gear case uses it.
		InventoryState state = NavMenuViewController.GetInventoryState();
		// The header is lowercased before matching, so every case label must be lowercase. A
		// header that matches no case returns a one-element array holding an empty string, not an
		// empty array, so callers always get at least one entry.
		switch(header.ToLower()){
		case "weapons":
			return new string[]{
				Language.getText("Character", "Assault").ToUpper(),
					Language.getText("Character", "Support").ToUpper(),
					Language.getText("Character", "Sniper").ToUpper(),
					Language.getText("Character", "Demolitions").ToUpper(),
					Language.getText("Character", "Secondary").ToUpper(),
					Language.getText("Character", "Melee").ToUpper()
			};
		case "vehicles":
			return new string[]{
				Language.getText("Character", "Tank").ToUpper(),
					Language.getText("Character", "APC").ToUpper(),
					Language.getText("Character", "Attack heli").ToUpper(),
					Language.getText("Character", "Jet").ToUpper(),
					Language.getText("Character", "Transport heli").ToUpper(),
					Language.getText("Character", "Transport").ToUpper()
			};
		case "headgear":
			return new string[]{
			Language.getText("GUI", "Head").ToUpper(),
					Language.getText("GUI", "Mask").ToUpper(),
					Language.getText("GUI", "Eyes").ToUpper(),
					Language.getText("GUI", "Skin").ToUpper()
			};
		case "upperbody":
			return new string[]{
				Language.getText("GUI", "Vest").ToUpper(),
					Language.getText("GUI", "Shirt").ToUpper(),
					Language.getText("GUI", "Gloves").ToUpper(),
					Language.getText("GUI", "Backpack").ToUpper(),
					Language.getText("GUI", "Web gear").ToUpper()
			};
		case "lowerbody":
			return new string[]{
				Language.getText("GUI", "Pants").ToUpper(),
					Language.getText("GUI", "Boots").ToUpper(),
					Language.getText("GUI", "Belt").ToUpper()
			};
		case "items":
			return new string[]{
				Language.getText("Character", "Consumables").ToUpper(),
					Language.getText("Character", "Boosts").ToUpper(),
					Language.getText("Character", "Chests").ToUpper()
			};
		case "gear":
			// In the deploy menu, gear lists the four helmet and armor categories. Any other state
			// gets the three body-area groups.
			if(state == InventoryState.DeployMenu){
				return new string[]{
					Language.getText("Character", "Blue helmet").ToUpper(),
						Language.getText("Character", "Red helmet").ToUpper(),
						Language.getText("Character", "Blue armor").ToUpper(),
						Language.getText("Character", "Red armor").ToUpper()
				};
			}else
				return new string[]{
					Language.getText("GUI", "Head gear").ToUpper(),
						Language.getText("GUI", "Upper body").ToUpper(),
						Language.getText("GUI", "Lower body").ToUpper()
				};
		
		case "bundles":
			return new string[]{
				Language.getText("Character", "Bundles").ToUpper()
			};
		case "arenas":
			return new string[]{
				Language.getText("Character", "Arenas").ToUpper()
			};
		case "promotions":
			return new string[]{Language.getText("Character", "Promotions").ToUpper()};
		case "characters":
			return new string[]{Language.getText("Character", "Characters").ToUpper()};
		default:
			return new string[]{string.Empty};		
		}
	}
	
	/// <summary>
	/// Progression items, meaning those with progressionLevel above 0, are valued at
	/// RewardController.unlockWeaponHonors. Other items use their permanent honor price. The sell
	/// price is that value times honorSellRatio, truncated toward zero by the int cast. Example: a
	/// retail value of 150 with a ratio of 0.25 gives 37.5, which becomes 37.
	/// </summary>
	public virtual int GetSellPrice(int itemID){
		InventoryItem item = InventoryController.itemList[itemID];
		// An unknown ID sells for nothing.
		if(null==item) return 0;
		float retailPrice;
		if(item.progressionLevel > 0)
			retailPrice = RewardController.unlockWeaponHonors;
		else 
			retailPrice = item.getHonorPrice(BuyMethod.Permanent);// we want to use the honor price cause it's not going to be on sale for coins by then
		int sellPrice = (int) ( retailPrice * RewardController.honorSellRatio );	
		// The floor of 1 applies only to progression items or items with a price above -1, and
		// only when the retail value is positive. Example: with a ratio of 0.25, a 3-honor item
		// gives 0.75, which truncates to 0 and is raised to 1, while an item with a retail value
		// of 0 stays at 0.
		if(item.progressionLevel > 0 || item.price > -1 ){
			if(retailPrice > 0 && sellPrice < 1 )
				sellPrice = 1;
		}
		return sellPrice;
	}
	
	public virtual void LoadItemList(ItemCategory category, InventoryState location)
	{
		// Either reports at once through OnItemListLoaded or starts a load that reports later.
		// Callers must wait for OnItemListLoaded instead of reading the bag right after this call.
		if(location == InventoryState.Store){
			// Promotions have no store bag to load. GetItemList builds them from
			// PromoController.items, so they are reported as ready straight away.
			if(category == ItemCategory.Promotions){
				OnItemListLoaded((int) category, location);
			}else if(InventoryController.storeBags[(int)category].isLoaded){
				OnItemListLoaded((int)category, location);
			}else{
				MSConnectionClientSide.getStoreCategory((int)category);// we'll get a callback when we're done
			}
		}else{
			// Every location other than Store reads the inventory bags, indexed by the category's
			// int value.
			if(InventoryController.inventoryBags[(int)category].isLoaded){
				OnItemListLoaded((int)category, location);
			}else{
				InventoryController.setCurrentBag((int)category);// this will trigger our notification when it's done
			}
		}
	}
	
	public virtual void LoadPackageItemList(string objectName, ItemCategory category)
	{
		// An unknown package is dropped silently: no request is sent and no callback follows.
		InventoryItem package = m_getPackage(objectName, category);
		if(null==package) return;
		// Contents already attached to the package are reported at once. Otherwise they are
		// requested from the server by name and category.
		if(null != package.items){
			OnPackageItemListLoaded(objectName, category);
		}else{
			MSConnectionClientSide.getPackageContent(objectName, (int)category);
		}
	}
	public virtual void LoadMysteryBoxItems(int itemID)
	{
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		// Without an itemList entry, only a log line is written and no callback follows.
		if(null==inventoryItem){
			LogMgr.Log(LogCategory.Items, "dur");
			return;
		}
		// A cached box is replayed to the view with isDailyReward set to false, and no server
		// request is made.
		if(null != loadedMysteryBoxesDictionary && loadedMysteryBoxesDictionary.ContainsKey(itemID)){// already loaded
			LoadedMysteryBox lmb = loadedMysteryBoxesDictionary[itemID];
			view.OnMysteryBoxItemsLoaded(itemID, lmb.coins, lmb.honors, lmb.xp, lmb.items, false);
			
			// preload
			foreach(ItemReference ir in lmb.items){
				LoadItemPreview(ir.itemID);
			}
		}else{// load mystery box
			// Sends the request; the answer comes back through OnMysteryBoxItemsLoaded, which
			// fills the cache for the next call.
			MSConnectionClientSide.getMysteryBoxContent(itemID);
		}
	}
	public virtual void LoadItemInfo(int itemID)
	{
		InventoryItem item = InventoryController.itemList[itemID];
		if(null==item){
			LogMgr.Log(LogCategory.Items, "no");
			return;
		}
		// Only items whose info has already arrived are reported. Otherwise nothing is requested
		// or queued here, so the call does nothing until the info exists.
		if(item.receivedInfo){
			OnItemInfoLoaded(item);
		}
	}
	
	public virtual void LoadItemInfo(int itemID, Action<ItemReference> observer)
	{
		// Unlike the other overloads, this one calls the observer at once whether or not
		// receivedInfo is set, and it never registers the observer in itemInfoObservers. For a
		// missing item, the observer is never called.
		InventoryItem item = InventoryController.itemList[itemID];
		if(item == null)
		{
			LogMgr.Log(LogCategory.Items, "no");
			return;
		}
		
		// Same rarity handling as OnItemInfoLoaded, so observers get the same shape of reference
		// that the view would.
		ItemReference ir = m_GetItemReference(item, 0, 1);// can't be sold, rented, or both
		ir.rarity = item.rarity;

		observer(ir);
	}

	// The caller's ir[0] receives the reference, or null when the info has not come within 10 seconds.
	public virtual IEnumerator LoadItemInfo(int itemID, ItemReference[] ir)
	{	
		// Must run through StartCoroutine to wait. The one-element array serves as an out slot
		// because iterator methods cannot take ref or out parameters. For a missing item, ir[0] is
		// left untouched.
		InventoryItem item = InventoryController.itemList[itemID];
		if(null==item){
			LogMgr.Log(LogCategory.Items, "no");
			yield break;
		}
		if(item.receivedInfo){
			// No rarity is copied here, unlike in OnItemInfoLoaded.
			ir[0] = m_GetItemReference(item, 0, 1);// can't be sold, rented, or both
			yield break;
		}
		// Polls once per frame. Time.time is scaled game time, so a reduced timeScale stretches
		// the 10 second limit in real time.
		float timeoutBreaker = Time.time;
		while(!item.receivedInfo){
			yield return null;// wait for info
			if(Time.time - timeoutBreaker > 10){
				ir[0] = null;
				yield break;				
			}
		}
		// Reached only once receivedInfo turns true within the limit.
		ir[0] = m_GetItemReference(item, 0, 1);// can't be sold, rented, or both
	}
	
	public virtual void LoadItem3DPreview(int itemID)
	{
		ItemScript item = InventoryController.theInstance.masterItemList[itemID];
		if(!item) return;
		// Recorded before the download check, so it always holds the latest request, even while an
		// earlier download is still running.
		current3DPreview = itemID;
		LogMgr.Log(LogCategory.Items, "download completed on " + item.title + ": " + item.getInventoryItem().downloadItemCompleted);
		
		// A completed download is reported at once. Otherwise downloadItem is started and this
		// method makes no OnItemLoaded call.
		if(item.getInventoryItem().downloadItemCompleted){
			OnItemLoaded(itemID);
		}else
			InventoryController.theInstance.downloadItem(item.getInventoryItem());
	}

	// Image Loading
	public virtual void LoadItemPreview(int itemID)
	{
		InventoryItem item = InventoryController.itemList[itemID];
		if(null==item) return;
		// An item whose image is still the shared generic placeholder counts as having no image,
		// so its thumbnail is downloaded instead.
		if(item.image && item.image != InventoryController.theInstance.genericItem.image){
			OnPreviewLoaded(itemID, item.image);
		}else
			InventoryController.downloadThumb(item);
	}
	
	public virtual void LoadPackagePreview(string objectName, ItemCategory category)
	{
		InventoryItem package = m_getPackage(objectName, category);
		if(null==package) return;
		// Same placeholder test as LoadItemPreview, applied to a package found by name and
		// category.
		if(package.image && package.image != InventoryController.theInstance.genericItem.image){
			OnPreviewLoaded(objectName, category, package.image);
		}else{
			package.category = category;
			InventoryController.downloadThumb(package);
		}
	}
	
	public virtual float Get3DPreviewDownloadProgress(int itemID)
	{ 
		// Returns 0 for an unknown item and 1 once its download has completed. It also returns 1
		// when Unity's Caching already holds the bundle at the computed version; otherwise it
		// returns the item's own progress value.
		ItemScript item = InventoryController.theInstance.masterItemList[itemID];
		
		// return 1f here because things can still get unloaded when no one's using them
		return item?(item.getInventoryItem().downloadItemCompleted ? 1f : Caching.IsVersionCached(DynamicAssetController.getDownloadPath(item.getInventoryItem()), item.getInventoryItem().version + DynamicAssetController.s_versionOffset + InventoryController.theInstance.weaponVersionOffset)?1f:item.getInventoryItem().progress):0;
	}
	
	// Item Info
	
	public virtual ItemReference[] GetItemList(ItemCategory category, InventoryState location){

		// ItemType.Undefined turns off the type filter, so every item in the bag is returned.
		return GetItemList(category, ItemType.Undefined, location);
	}
	public virtual ItemReference GetItemReference(int itemID, InventoryState location){
		InventoryItem item = InventoryController.itemList[itemID];
		// Returns null until the item's info has arrived.
		if(null==item || item.receivedInfo != true) return null;
		ItemData itemData = getItemData(itemID, location);
		// When the location holds no ItemData for the item, the reference falls back to tier 0 and
		// count 1.
		if(null==itemData)
			return m_GetItemReference(item, 0, 1);
		return m_GetItemReference(item, itemData);
	}
	public virtual InventoryItem GetPackage(string packageName, ItemCategory category)
	{
		return m_getPackage(packageName, category);
	}
	
	private ItemReference m_GetItemReference(InventoryItem item, ItemData data){
			// The owner's upgrade level becomes the reference's tier, and the owned count becomes
			// its count.
			return m_GetItemReference(item, data.level, data.count);
	}
	private ItemReference m_GetItemReference(InventoryItem item, int tier, int count)
	{
		// Neither rarity nor promoID is set here. Callers that need them, such as OnItemInfoLoaded
		// and GetItemList, assign them afterwards.
		return new ItemReference(item.title, item.id, item.objectName, item.itemType, tier, count, item.image, (ItemWeaponType)item.weaponType, item.sellable, item.rentable);
	}
	
	public virtual ItemReference[] GetItemList(ItemCategory category, ItemType filter, InventoryState location)
	{
		// Yields one entry per non-null bag slot that passes the filter, paired with that slot's
		// ItemData. A slot with null ItemData still appears, as a null entry in the returned
		// array.
		List<InventoryItem> foundItems = new List<InventoryItem>();
		List<ItemData> foundData = new List<ItemData>();
		InventoryBag bag = null;
		InventoryItem item = null;
		if(location == InventoryState.Store){
			if(category == ItemCategory.Promotions){
				List<ItemReference> refs = new List<ItemReference>();
				ItemReference ref1 = null;
				foreach(Promotion promo in PromoController.items) {
					// Promotions tagged featured3 are left out of this list.
					if(promo.tag == "featured3"){
						continue;
					}
					item = promo.item;
					if(item == null){
						continue;
					}	
					ItemData data = null;
					// Packages look up their ItemData by object name; other items look it up by
					// ID. When no ItemData is found, the promotion item's own tier is used with
					// count 1.
					if(item.itemType == ItemType.Package){
						data = getItemData(item.objectName);
						if(data != null)
							ref1 = m_GetItemReference(item, data);	
						else
							ref1 = m_GetItemReference(item, item.tier, 1);
						ref1.rarity = item.rarity;
					}else{
						data = getItemData(item.id, location);
						// Called for its side effect. When the info is already present, waiting
						// observers or the view receive it; otherwise the call does nothing.
						LoadItemInfo(item.id);// make sure we have what we need
						if(data != null)
							ref1 = m_GetItemReference(InventoryController.itemList[item.id], data);	
						else
							ref1 = m_GetItemReference(InventoryController.itemList[item.id], item.tier, 1);
						ref1.rarity = item.rarity;
					}					
					if(null==ref1)// package or item
						continue;
					ref1.promoID = item.promoID;
					refs.Add(ref1);
				}
				return refs.ToArray();
			}else{
				bag = InventoryController.storeBags[(int)category];
			}
		}else
			bag = InventoryController.inventoryBags[(int)category];
		
		// bag.items and bag.itemData are parallel arrays indexed by slot.
		int j = bag.items.Length;
		for(int i = 0; i < j; i++){
			item = bag.items[i];
			if(item != null){
				// With ItemType.Undefined every item passes. A package passes a typed filter when
				// it is a bundle or its contentType equals the filter. Example: the PrimaryWeapon
				// filter keeps primary weapons, packages whose content is primary weapons, and
				// every bundle.
				if(filter == ItemType.Undefined || item.itemType == filter || (item.itemType == ItemType.Package && (item.bundle || item.contentType == filter))){
					foundItems.Add(item);
					foundData.Add(bag.itemData[i]);
				}
			}
		}
		return m_getItemReferences(foundItems.ToArray(), foundData.ToArray());
	}
	
	public virtual ItemReference[] GetPackageItemList(string objectName, ItemCategory category)
	{
		// Returns null when a matching package is found but its contents have not arrived yet.
		// Returns an empty array when no package matches.
		List<InventoryItem> foundItems = new List<InventoryItem>();
		List<ItemData> foundData = new List<ItemData>();
		InventoryItem package = null;
		InventoryItem item = null;
		ItemData data = null;
		int j = 0;
		int i = 0;
		if(category == ItemCategory.Promotions){
			foreach(Promotion promo in PromoController.items) {
				// The first promotion whose item has a matching object name is used, and the loop
				// stops there.
				if(promo != null && promo.item != null && promo.item.objectName == objectName) {
					package = promo.item; 
					if(package.items == null){
						return null;
					}					
					j = package.items.Length;
					for(i = 0; i < j; i++){
						item = package.items[i];
						// Each contained item gets a new ItemData that carries only the item's
						// level, so every other field, count included, keeps ItemData's default
						// value.
						data = new ItemData();
						data.level = item.level;
						foundItems.Add(item);
						foundData.Add(data);						
					}
					break;
				}
			}
		}else{
			// Outside promotions, the package is found in the store bag for the given category.
			InventoryBag bag = InventoryController.storeBags[(int)category];
			j = bag.items.Length;
			for(i = 0; i < j; i++){
				package = bag.items[i];
				if(package != null && package.objectName == objectName) {
					if(package.items == null){
						return null;
					}					
					j = package.items.Length;
					for(i = 0; i < j; i++){
						item = package.items[i];
						data = new ItemData();
						data.level = item.level;
						foundItems.Add(item);
						foundData.Add(data);			
					}
					break;
				}
			}			
		}

		return m_getItemReferences(foundItems.ToArray(), foundData.ToArray());
	}
	
	public virtual ItemData getItemData(int itemID, InventoryState location)
	{
		
		InventoryBag bag = null;
		InventoryItem item = null;
		ItemData foundData = null;	
		int j;
		int k;
		// For Equipment, the equipped slots are scanned, and the entry at the same index in the
		// parallel equippedItemData array is returned; the first matching slot wins.
		if(location == InventoryState.Equipment){
			k = InventoryController.equipedItems.Length;
			for(j = 0; j < k; j++){
				item = InventoryController.equipedItems[j];
				if(item != null && item.id == itemID) {
					return InventoryController.equippedItemData[j];
				}			
			}
			return null;
		}else{// for now they're all inventory items unless they're from the loadout menu
			InventoryBag[] bags = null;
			// Only Store and Inventory are searched here. Any other location, such as DeployMenu,
			// returns null.
			if(location == InventoryState.Store){
				bags = InventoryController.storeBags;
			}else if(location == InventoryState.Inventory){
				bags = InventoryController.inventoryBags;
			}else{
				return null;
			}
	
			// Returns the data of the first slot whose item ID matches, checking one bag at a
			// time, and null when nothing matches.
			for(int i = 0; i < bags.Length; i++){
				bag = InventoryController.inventoryBags[i];
				k = bag.items.Length;
				for(j = 0; j < k; j++){
					item = bag.items[j];
					if(item != null && item.id == itemID) {
						foundData = bag.itemData[j];
						return foundData;
					}
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// Looks up ItemData by object name instead of ID; GetItemList uses it for promoted packages.
	/// The first match wins, and null means no match.
	/// </summary>
	public virtual ItemData getItemData(string objectName)
	{
		InventoryBag bag = null;
		InventoryItem item = null;
		ItemData foundData = null;	
		int j;
		int k;
		
		InventoryBag[] bags = InventoryController.storeBags;
		
		for(int i = 0; i < bags.Length; i++){
			bag = InventoryController.inventoryBags[i];
			k = bag.items.Length;
			for(j = 0; j < k; j++){
				item = bag.items[j];
				if(null != item && item.objectName == objectName) {
					foundData = bag.itemData[j];
					return foundData;
				}
			}
		}
		return null;
	}
	
	private InventoryItem m_getPackage(string objectName, ItemCategory category)
	{
		// Promotions are searched in PromoController order. Any other category searches that
		// category's store bag.
		if(category == ItemCategory.Promotions){// we don't really have any of these
			for(int i = 0; i < PromoController.items.Length; i++){
				InventoryItem item = PromoController.items[i].item;
				if(item != null && item.objectName == objectName) {
					LogMgr.Log(LogCategory.Items, "found it! " + objectName);
					return item;
				}				
			}
			LogMgr.LogWarning(LogCategory.Items, "didn't find a package in promotions, " + objectName);
			return null;
		}else{
			InventoryBag bag = InventoryController.storeBags[(int)category];
			// A category with no store bag yields null instead of throwing.
			if(bag == null) return null;
			InventoryItem package = null;
			int j = bag.items.Length;
			for(int i = 0; i < j; i++){
				package = bag.items[i];
				if(package != null && package.objectName == objectName) {
					return package;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// The output keeps the input's length and order, with null wherever the item or its data is
	/// null, so callers see gaps instead of a shorter array. itemData must be at least as long as
	/// items.
	/// </summary>
	private ItemReference[] m_getItemReferences(InventoryItem[] items, ItemData[] itemData)
	{
		int j = items.Length;
		ItemReference[] itemReferences = new ItemReference[j];
		InventoryItem item = null; ItemData data = null;
		
		for(int i = 0; i < j; i++){
			item = items[i];
			data = itemData[i];
			if(item != null && data != null){
				itemReferences[i] = m_GetItemReference(item, data);	
				// Rarity is copied here because m_GetItemReference does not set it.
				itemReferences[i].rarity = item.rarity;
			}else
				itemReferences[i] = null;
		}
		return itemReferences;
	}
	
	public virtual void UpgradeItem(int itemID, bool coins){
		MSConnectionClientSide.upgradeItem(itemID, coins);
	}
	public virtual bool isUpgradeAvailable(int itemID){
		// An item the player does not own, meaning one with no inventory ItemData, is never
		// reported as upgradable.
		InventoryItem item = InventoryController.itemList[itemID];
		if(item == null) return false;
		ItemData data = getItemData(itemID, InventoryState.Inventory);
		if(data == null) return false;
		int level = data.level;
		// A stored level of 0 counts as tier 1. That level is then compared with the next tier the
		// player's level allows, computed from the reported XP. Example: level 0 becomes 1; if
		// getNextTier returns 3, an upgrade is available, and if it returns 1, it is not.
		if(level == 0) level = 1;
		return level < item.getNextTier(ProgressionController.getLevel(ClientScript.reportedxp));
	}
	public virtual int getAvailableLevel(int itemID){
		InventoryItem item = InventoryController.itemList[itemID];
		if(item != null){
			return item.getNextTier(ProgressionController.getLevel(ClientScript.reportedxp));
		}
		// An unknown item reports 1.
		return 1;
	}
	public virtual int getMaxLevel(int itemID){
		// Every item gets 12; itemID is not consulted.
		return 12; 
	}
	
	public virtual string[] GetPreviewPrices(int itemID)
	{
		InventoryItem item = InventoryController.itemList[itemID];
		return m_GetPreviewPrices(item);
	}
	
	public virtual string[] GetPreviewPrices(string objectName, ItemCategory category)
	{
		InventoryItem item = m_getPackage(objectName, category);
		return m_GetPreviewPrices(item);
	}
	
	/// <summary>
	/// Searches PromoController.items for the promotion with this ID; the first match wins.
	/// </summary>
	public virtual string[] GetPromoPrices(int promoID)
	{
		InventoryItem item = null;
		for(int i = 0; i < PromoController.items.Length; i++)
			if(PromoController.items[i].id == promoID){
				item = PromoController.items[i].item;
				break;
			}
		// An unknown promotion gets a five-entry fallback: the Buy label, not uppercased, and four
		// empty prices. The other two overloads return null for an unknown item instead.
		if(null==item){
			return new string[] {Language.getText("Store", "Buy"), string.Empty, string.Empty, string.Empty, string.Empty};
		}
		return m_GetPreviewPrices(item);
	}
	
	private string[] m_GetPreviewPrices(InventoryItem item)
	{
		// Callers receive null here, not the five-entry array.
		if (null == item)
		{
			return null;	
			
		}
		
		// Slot 0 is the Rent or Buy label. Slots 1 and 2 hold the coin and honor prices with digit
		// grouping for display. Slots 3 and 4 hold the same amounts without formatting. An empty
		// string marks a currency the item cannot be bought with.
		string[] prices = new string[5];
		// An expiration other than -1 marks the item as a rental.
		if (item.expiration != -1)
		{
			prices[0] = Language.getText("Store", "Rent").ToUpper();
		}else{
			prices[0] = Language.getText("Store", "Buy").ToUpper();
		}
		
		// The price must be positive and coins allowed. Example: a price of 1234.6 floors to 1234,
		// giving "1,234" in slot 1 under a culture that groups with commas, and "1234" in slot 3.
		if (item.price > 0 && item.buyWithCoins)
		{
			

            //we need to ignore the decimal that the converted coin may have due to currency conversion
			prices[1] = Mathf.Floor(item.price).ToString("#,#");	
			prices[3] = Mathf.Floor(item.price).ToString();	
		}else{
			prices[1] = string.Empty;
			prices[3] = string.Empty;
		}
		
		// Honors follow the same rules, filling slots 2 and 4.
		if (item.honors > 0 && item.buyWithHonors)
		{
			prices[2] = Mathf.Floor(item.honors).ToString("#,#");
			prices[4] = Mathf.Floor(item.honors).ToString();
		}else{
			prices[2] = string.Empty;
			prices[4] = string.Empty;
		}
		
		return prices;
	}

	public virtual Hashtable GetInventoryItemInfo(int itemID)
	{
		// Only items with inventory ItemData get a table; every other item returns null.
		ItemData data = getItemData(itemID, InventoryState.Inventory);
		if(null == data) return null;
		Hashtable info = new Hashtable();
		info.Add("Tier", data.level);// the tier level the item's been upgraded to
		info.Add("Count", data.count);// how many of the item the user owns
		info.Add("TimeUntilCoolDown", data.coolDownTimer);// how many seconds until the item can be used again
		info.Add("Expiration", data.expiration);// how long the user has until the rentalcomes out (-1 means it is not a rental)
		return info;
	}
	
	public virtual Hashtable GetItemStats(int itemID, int tier)
	{
		// Returns null for an unknown item.
		InventoryItem item = InventoryController.itemList[itemID];
		if(null == item) return null;
		return m_getItemStats(item, tier);
	}
	
	public virtual Hashtable GetPromoItemStats(int promoID, int tier)
	{
		// Returns null when the promotion or its item is missing.
		Promotion promotion = PromoController.getPromotion(promoID);
		if(null == promotion || null == promotion.item) return null;
		// The promotion's item is looked up again in itemList by ID, so the stats come from that
		// entry and not from promotion.item itself.
		InventoryItem item = InventoryController.itemList[promotion.item.id];
		if(null == item) return null;
		return m_getItemStats(item, tier);
	}
	
	public virtual string GetItemExpiration(int itemID)
	{	
		string text = string.Empty;
		
		// Equipped data takes precedence over inventory data.
		ItemData data = InventoryController.getEquippedItemData(itemID);
		if( data != null ){
			// Equipped data needs an expiration above 0, while inventory data only needs 0 or
			// more. An inventory entry at exactly 0 therefore formats as zero seconds, while an
			// equipped one shows nothing.
			text =	data.expiration > 0?formatExpiration(data.expiration):string.Empty;
		}
		else{
 			ItemData itemData = getItemData(itemID, InventoryState.Inventory);
			text = itemData != null && itemData.expiration >= 0? formatExpiration( itemData.expiration ) : string.Empty;
		}
		
		return text;
	}
	
	public virtual string GetItemCount(int itemID)
	{
		string text = string.Empty;
		
		ItemData data = InventoryController.getEquippedItemData(itemID);
		if( data != null ){
			// A count of 0 or 1 shows nothing. Two or more show as x followed by the count, for
			// example x5.
			text =	data.count > 1?"x" + data.count:string.Empty;	
		}
		else{
 			ItemData itemData = getItemData(itemID, InventoryState.Inventory);
			text = itemData != null && itemData.count > 1? "x" + itemData.count : string.Empty;
		}
		
		return text;
	}
	
	public virtual string formatExpiration(float timeLeft)
	{
		string timeFormatted = string.Empty;
		// Negative input returns an empty string. Otherwise only the largest whole unit is shown,
		// floored. Example: 7300 seconds is at least 3600 and below 86400, so it shows
		// floor(7300/3600) = 2 hours.
		if(timeLeft >= 0){
			if(timeLeft < 60){
				// The localized text holds a ^0 placeholder that is replaced by the number. Adding
				// string.Empty turns the float into a string.
				timeFormatted = Language.getText("Character", "^0s").Replace("^0",Mathf.Floor(timeLeft)+string.Empty);
			}else if(timeLeft < 3600){
				timeFormatted = Language.getText("Character", "^0m").Replace("^0",Mathf.Floor(timeLeft/60)+string.Empty);
			}else if(timeLeft < 86400){
				timeFormatted = Language.getText("Character", "^0h").Replace("^0",Mathf.Floor(timeLeft/3600)+string.Empty);
			}else{
				timeFormatted = Language.getText("Character", "^0d").Replace("^0",Mathf.Floor(timeLeft/86400)+string.Empty);
			}
		}
		return timeFormatted;
	}
	
	public virtual string formatExpirationLong(float timeLeft){
		// Appends days, hours and minutes in that order, with no separator, skipping any unit that
		// is zero; leftover seconds are dropped. Example: 90061 is 1 day (86400), leaving 3661,
		// which is 1 hour, leaving 61, which is 1 minute. Input under 60 seconds, or negative,
		// gives an empty string.
		int days = Mathf.FloorToInt(timeLeft/86400);
		StringBuilder sb = new StringBuilder();
		if(days > 0){
			sb.Append(Language.getText("Character", "^0d").Replace("^0",string.Empty+days));
			// Subtracting each shown unit leaves the remainder for the next, smaller unit.
			timeLeft -= days*60*60*24;
		}
		int hours = Mathf.FloorToInt(timeLeft/3600);
		if(hours > 0){
			sb.Append(Language.getText("Character", "^0h").Replace("^0",string.Empty+hours));
			timeLeft -= hours*60*60;
		}
		int mins = Mathf.FloorToInt(timeLeft/60);
		if(mins > 0){
			sb.Append(Language.getText("Character", "^0m").Replace("^0",string.Empty+mins));
			timeLeft -= mins*60;
		}			
		return sb.ToString();
	}
	
	private Hashtable m_getItemStats(InventoryItem item, int tier)
	{
		if(null == item) return null;
		// Always holds Name, ID and Expiration. Tier is added when tier is above 0, and WeaponType
		// for weapons. NumberedStats holds a list of strings, each a label and a value separated
		// by a semicolon.
		Hashtable stats = new Hashtable();
		
		List<string> displayedStats = new List<string>();
		
		int count = 1;
		
		stats.Add("Name", item.title);
		stats.Add("ID", item.id);// sometimes this is helpful
		stats.Add("Expiration", item.expiration);
		
		if(tier > 0)
			stats.Add("Tier", tier);
		
		int val = 0;

		if(item.itemType == ItemType.PrimaryWeapon || item.itemType == ItemType.SecondaryItem){
			stats.Add("WeaponType", item.weaponType);
			// Damage is read at tier+1, so a tier argument of 0 asks getDamage for 1. Armor,
			// further down, uses tier unchanged.
			val = item.getDamage(tier+1);
			if(val > 0){
				// With damageOverDistance, statNumbers decides between separate lines for damage
				// and minimum damage or one combined damage/minimum line. Without
				// damageOverDistance, only the base damage is listed.
				if( FeatureManager.damageOverDistance ){
					if( FeatureManager.statNumbers ){
						displayedStats.Add(Language.getText("Store", "Damage") + ";" + val);
						count++;
						displayedStats.Add(Language.getText("Store", "Min Damage") + ";" + item.getMinDamage(tier+1));
					}else{
						displayedStats.Add(Language.getText("Store", "Damage") + ";" + val + "/" + item.getMinDamage(tier+1));
					}
				}else{
					displayedStats.Add(Language.getText("Store", "Damage") + ";" + val);
				}
			}
			count++;
			if(item.stats_accuracy > 0)
				displayedStats.Add(Language.getText("Store", "Accuracy") + ";" + (item.stats_accuracy * 100) + "%");
			count++;
			// Mobility is listed only for primary weapons.
			if(item.itemType == ItemType.PrimaryWeapon && item.stats_mobility > 0){
				displayedStats.Add(Language.getText("Store", "Mobility") + ";" + (item.stats_mobility * 100) + "%");
			}
			count++;
			if(item.stats_fireRate > 0){
				// A fire rate below one per second is shown as one shot per so many seconds,
				// floored to a tenth. Example: 0.3 gives 1/0.3 = 3.33; times 10 that floors to 33,
				// so it shows as 1x/3.3 followed by the seconds unit. A rate of 2 shows as 2/
				// followed by the seconds unit.
				if(item.stats_fireRate < 1){
					displayedStats.Add(Language.getText("Store", "Fire Rate") + ";1x/" + (Mathf.Floor(1/item.stats_fireRate * 10)/10) + Language.getText("Store", "s"));
				}else{
					displayedStats.Add(Language.getText("Store", "Fire Rate") + ";" + item.stats_fireRate + "/" + Language.getText("Store", "s"));
				}
			}
			count++;
			if(item.stats_reload > 0)
				displayedStats.Add(Language.getText("Store", "Reload") + ";" + item.stats_reload + Language.getText("Store", "s"));
			count++;
			// Shown as magazine size times number of clips, for example 30 x 4.
			if(item.stats_capacity > 0)
				displayedStats.Add(Language.getText("Store", "Capacity") + ";" + item.stats_capacity + " x " + item.stats_clips);
			count++;
			// Magnification is listed only above 1x, so weapons without magnification leave it
			// out.
			if(item.stats_zoom > 1f)
				displayedStats.Add(Language.getText("Store", "Magnification") + ";" + item.stats_zoom + "x");
			count++;
			// Range follows the same damageOverDistance and statNumbers split as damage, with
			// effective range first.
			if(item.stats_range > 0){
				if( FeatureManager.damageOverDistance ){
					if( FeatureManager.statNumbers ){
						displayedStats.Add(Language.getText("Store", "Eff Range") + ";" + item.stats_effectiveRange + "m");
						count++;
						displayedStats.Add(Language.getText("Store", "Max Range") + ";" + item.stats_range + "m");
					}else{
						displayedStats.Add(Language.getText("Store", "Range") + ";" + item.stats_effectiveRange + "m" + "/" + item.stats_range + "m");
					}
				}else{
					displayedStats.Add(Language.getText("Store", "Range") + ";" + item.stats_range + "m");
				}
			}
			count++;
			if(item.stats_recoil > 0)
				displayedStats.Add(Language.getText("Store", "Recoil") + ";" + Mathf.Round(item.stats_recoil * 100) + "%");
		}else if (item.itemType == ItemType.Vest || item.itemType == ItemType.HeadGear ){
			// Armor for vests and head gear is read at the tier given, without the +1.
			val = item.getArmor(tier);
			count++;
			if(val > 0)
				displayedStats.Add(Language.getText("Store", "Armor") + ";" + val);
		}else if (item.itemType == ItemType.AddOn){
			count++;
			// Add-ons always list a cool-down taken from stats_reload, even when it is 0.
			displayedStats.Add(Language.getText("Store", "Cool Down") + ";" + item.stats_reload + Language.getText("Store", "s"));
		}else if(FeatureManager.vehicleStats && item.isOperable()){
			OperableData oData = SpawnableDataManager.GetItem(item.objectName) as OperableData;
			if(null != oData){
				val = oData.health;
				count++;
				displayedStats.Add(Language.getText("Store", "Armor") + ";" + val);
				// The speeds are cast to int, which truncates; 12.9 is listed as 12.
				val = (int)oData.forwardSpeed;
				count++;
				displayedStats.Add(Language.getText("Store", "Forward SPD") + ";" + val);
				val = (int)oData.reverseSpeed;
				count++;
				displayedStats.Add(Language.getText("Store", "Reverse SPD") + ";" + val);
				val = (int)oData.turnSpeed;
				count++;
				displayedStats.Add(Language.getText("Store", "Turn SPD") + ";" + val);
				val = oData.acceleration;
				count++;
				displayedStats.Add(Language.getText("Store", "Acceleration") + ";" + val);
				val = oData.maxHeight;
				// Fly height is listed only when maxHeight is positive, so ground vehicles leave
				// it out.
				if(val > 0){
					count++;
					displayedStats.Add(Language.getText("Store", "Fly Height") + ";" + val);
				}
				if(oData.seatInfo != null && oData.seatInfo.Length > 0){
					OperableSeatData seat = null;
					int passengerCount = 0;
					// Passenger seats are only counted. Every other seat adds a blank spacer line,
					// a header naming it as driver, gunner or otherwise sight, its turn speed, and
					// a block for each mounted weapon.
					for(int i = 0; i < oData.seatInfo.Length; i++){
						seat = oData.seatInfo[i];
						if(seat.type == SeatType.Passenger)
							passengerCount++;
					}
					count++;
					displayedStats.Add(Language.getText("Store", "Passengers") + ";" + passengerCount.ToString());
					for(int i = 0; i < oData.seatInfo.Length; i++){
						seat = oData.seatInfo[i];
						if(seat.type != SeatType.Passenger){
							count++;
							displayedStats.Add(" ; ");
							count++;
							if(seat.type == SeatType.Driver)
								displayedStats.Add(Language.getText("Store", "Driver") + "; ");
							else if(seat.type == SeatType.Gunner)
								displayedStats.Add(Language.getText("Store", "Gunner") + "; ");
							else
								displayedStats.Add(Language.getText("Store", "Sight") + "; ");
							val = seat.turnSpeed;
							count++;
							displayedStats.Add(" " + Language.getText("Store", "Turn SPD") + ";" + val);
							if(seat.weapons != null && seat.weapons.Length > 0){
								OperableGunData weapon = null;
								for(int w = 0; w < seat.weapons.Length; w++){
									weapon = seat.weapons[w];
									count = count+2;
									// The name of the weapon's type enum value is used as the
									// localization key.
									displayedStats.Add(" " + Language.getText("Store", weapon.type.ToString()) + "; ");
									count++;
									displayedStats.Add("  " + Language.getText("Store", "Damage") + ";" + weapon.damage.ToString());
									// Minimum damage and maximum range are listed only with
									// damageOverDistance.
									if( FeatureManager.damageOverDistance ){
										count++;
										displayedStats.Add("  " + Language.getText("Store", "Min Damage") + ";" + weapon.distantDamage.ToString());
									}
									count++;
									displayedStats.Add("  " + Language.getText("Store", "Eff Range") + ";" + weapon.effectiveRange.ToString());
									if( FeatureManager.damageOverDistance ){
										count++;
										displayedStats.Add("  " + Language.getText("Store", "Max Range") + ";" + weapon.maxRange.ToString());
									}
									count++;
									displayedStats.Add("  " + Language.getText("Store", "Fire Rate") + ";" + weapon.rate.ToString());
									count++;
									displayedStats.Add("  " + Language.getText("Store", "Reload") + ";" + weapon.reload.ToString());
									count++;
									displayedStats.Add("  " + Language.getText("Store", "Accuracy") + ";" + weapon.accuracy.ToString());
									count++;
									displayedStats.Add("  " + Language.getText("Store", "Capacity") + ";" + weapon.capacity.ToString());
									count++;
									displayedStats.Add("  " + Language.getText("Store", "Mag Count") + ";" + weapon.magCount.ToString());
								}
							}
						}
					}
				}
			}
		}
		
		count++;
		
		// The Hashtable stores a reference to the list itself.
		stats.Add("NumberedStats", displayedStats);
		
		return stats;
	}
	
	public virtual ItemReference[] GetEquippedItems(EquipmentType type)
	{
		InventoryItem item = null;
		int i;
		int j;
		List<InventoryItem> items = new List<InventoryItem>();
		List<ItemData> itemData = new List<ItemData>();
		if(type == EquipmentType.Weapons){
			j = 0;
			i = 3;
		}else if(type == EquipmentType.Consumables){
			// Consumables start at slot 26, the same base that EquipItem adds to the UI slot and
			// GetEquippedSlotNumber subtracts.
			j = 26;
			i = 10;
		}else if(type == EquipmentType.UpperBody){
			// UpperBody puts slot 18 first and then reads slots 7..9, so index 0 of the result is
			// always slot 18.
			j = 7;
			i = 3;
			items.Add(InventoryController.equipedItems[18]);
			itemData.Add(InventoryController.equippedItemData[18]);
		}else if(type == EquipmentType.Characters){
			// Characters puts slots 16 and 17 first and then reads slots 10..12, five references in
			// all.
			j = 10;
			i = 3;
			items.Add(InventoryController.equipedItems[16]);
			items.Add(InventoryController.equipedItems[17]);			
			itemData.Add(InventoryController.equippedItemData[16]);
			itemData.Add(InventoryController.equippedItemData[17]);
		}else if(type == EquipmentType.SpawnBoosts){
			j = 13;
			i = 3;		
		}else if(type == EquipmentType.Vehicles){// Vehicles
			// Vehicles read four slots starting at 3.
			j = 3;
			i = 4;
		}else if(type == EquipmentType.Boosts){
			j = 19;
			i = 7;
		}else if(type == EquipmentType.Mystery){
			j = 37;
			i = 2;		
		}else{
			j = 0;
			i = 0;
		}
		// Walks a contiguous run of equipped slots starting at j for i entries, so Consumables
		// read 26..35, Boosts 19..25, Vehicles 3..6, Weapons 0..2 and Mystery 37..38. The i > 1 test
		// means an unknown type (i = 0) returns an empty array, and a count of 1 would read
		// nothing.
		if(i > 1){
			i = j+i;
			for(;j < i;j++){			
				item = InventoryController.equipedItems[j];	
				items.Add(item);
				itemData.Add(InventoryController.equippedItemData[j]);
			}
		}
		// Slot order is kept, and an empty slot stays at its index as a null entry.
		return m_getItemReferences(items.ToArray(), itemData.ToArray());
	}
	
	public virtual void EquipItem(int itemID, int slot)
	{
		ItemScript item = InventoryController.theInstance.masterItemList[itemID];
		if(!item) return;
		
		// These consumable-like types go to equipped slot 26 + slot, so UI slot 2 becomes equipped
		// slot 28. Every type other than add-ons is equipped without a slot number.
		if(item.itemType == ItemType.Consumable
		|| item.itemType == ItemType.Grenade
		|| item.itemType == ItemType.Mine
		|| item.itemType == ItemType.Medkit
		|| item.itemType == ItemType.Ammo
		|| item.itemType == ItemType.Furniture
		|| item.itemType == ItemType.Candy){
			MSConnectionClientSide.equipItem(itemID, 26 + slot );
		}else	if(item.itemType == ItemType.AddOn){
			// A boost in UI slot 0 goes to equipped slot 19. These slots must stay in step with
			// the 19..25 Boosts range in GetEquippedItems and the 19-based lookup in
			// GetEquippedSlotNumber.
			MSConnectionClientSide.equipItem(itemID, 19 + slot );// boost slots start at 19
		}else{
			MSConnectionClientSide.equipItem(itemID);
		} 
	}
	
	public virtual void UnequipItem(int itemID)
	{
		MSConnectionClientSide.unequipItem(itemID);
	}
	
	public virtual void EquipItem(int itemID)
	{
		MSConnectionClientSide.equipItem(itemID);
	}
	
	public virtual bool isEquipped(int itemID)
	{
		InventoryItem item = null;
		// Returns false until the equipped array exists, then scans every slot for the ID.
		if(InventoryController.equipedItems == null)
			return false;
		for(int i = 0; i < InventoryController.equipedItems.Length; i++){
			item = InventoryController.equipedItems[i];
			if(item != null && item.id == itemID){
				return true;
			}
		}
		return false;
	}
	
	public virtual int GetEquippedSlotNumber(int itemID, ItemType type)
	{
		// Returns -1 while the equipped array is not set up.
		if(InventoryController.equipedItems == null)
			return -1;
		switch(type){
		case ItemType.AddOn: case ItemType.Consumable:
			// Only add-ons and consumables have numbered slots; each type searches seven slots
			// from its base index. Example: a consumable in equipped slot 28 gives 28 - 26 = 2.
			// Any other type, or no match, returns -1.
			int startingIndex = 0;
			if(type == ItemType.AddOn){
				startingIndex = 19;
			}else{
				startingIndex = 26;
			}
			for(int i = startingIndex; i < startingIndex+7; i++){
				if(InventoryController.equipedItems[i] != null && InventoryController.equipedItems[i].id == itemID){
					return i - startingIndex;
				}
			}	
			return -1;
		}		
		return -1;
	}
	
	public virtual void OpenBox(int itemID, int count)
	{
		LogMgr.Log(LogCategory.Items, "Opening a box: " + itemID + " #boxes to open: " + count);
		MSConnectionClientSide.openBox(itemID, count);
	}
	
	/// <summary>
	/// These four helpers each return the text from the GUI localization table for the key they are
	/// given.
	/// </summary>
	public virtual string GetCategoryName(string category)
	{
		return Language.getText("GUI", category);
	}
	public virtual string GetTypeName(string type)
	{
		return Language.getText("GUI", type);
	}
	public virtual string GetButtonName(string button)
	{
		return Language.getText("GUI", button);
	}
	public virtual string GetTierLabel()
	{
		return Language.getText("GUI", "Tier");
	}
	
	public virtual void BuyItem(int itemID, int quantity, bool coins) {
		// Passes -1 for promoID, the same value the short RentItem overload passes.
		this.BuyItem(itemID, quantity, coins, -1);
	}
	
	/// <summary>
	/// Always a permanent purchase. An unknown ID sends nothing.
	/// </summary>
	public virtual void BuyItem(int itemID, int quantity, bool coins, int promoID) {
		ItemScript item = InventoryController.theInstance.masterItemList[itemID];
		if(!item) return;
		MSConnectionClientSide.buyItem(item.id, BuyMethod.Permanent, coins, -1, quantity, promoID);
	}
	
	public virtual void BuyItem(string objectName, ItemCategory category, bool useCoins, int promoID) {
		MSConnectionClientSide.buyBundle(objectName, category, useCoins, promoID);
	}
	
	public virtual void BuyItem(string objectName, bool useCoins, int promoID) {
		// Uses Weapons as the bundle category.
		MSConnectionClientSide.buyBundle(objectName, ItemCategory.Weapons, useCoins, promoID);
	}
	
	public virtual void RentItem(int itemID, int durationOption, int quantity, bool coins) {
		RentItem(itemID, durationOption, quantity, coins, -1);
	}
	
	public virtual void RentItem(int itemID, int durationOption, int quantity, bool coins, int promoID) {
		ItemScript item = InventoryController.theInstance.masterItemList[itemID];
		if(!item) return;
		
		BuyMethod buyMethod = default(BuyMethod);
		// An item whose expiration is not -1 is bought outright, whatever durationOption says.
		// Otherwise 0, 1 and 2 choose a day, week or month rental, and any other value leaves
		// default(BuyMethod).
		if (item.expiration != -1) buyMethod = BuyMethod.Permanent;
		else if (durationOption == 0) buyMethod = BuyMethod.DayRental; // 1 day
		else if (durationOption == 1) buyMethod = BuyMethod.WeekRental; // 1 week
		else if (durationOption == 2) buyMethod = BuyMethod.MonthRental; // 1 month
		MSConnectionClientSide.buyItem(item.id, buyMethod, coins, -1, quantity, promoID);
	}
	
	public virtual void SellItem(int itemID, int quantity) {
		MSConnectionClientSide.sellitem(itemID, quantity);
	}
	
	public virtual void UnlockItem(int progressionIndex, int progressionType, bool useCoins)
	{
		MSConnectionClientSide.unlockItem(progressionIndex, progressionType, useCoins);
		// The unlock request is sent first. For arenas, the loaded arenas are then unloaded and
		// the arena at progressionIndex is loaded in advance.
		if(progressionType == 8){// arenas
			ClientScript.theInstance.unloadArenas();
			ArenaProgression nextArena = ProgressionController.arenaProgression[progressionIndex];
			if(null != nextArena){// just in case we get a bogus item id
				LogMgr.Log(LogCategory.Items, "Preloading " + nextArena.name + "...");
				int package = nextArena.id;
				string path = null;
				// The low-detail variant, with the _low suffix, is loaded when allowLowArenas is
				// on and the login mode is China, the quality setting is 0, or the platform is
				// WebGL. Otherwise the high variant with no suffix is loaded.
				if(LobbyController.theInstance.allowLowArenas && (LobbyController.loginMode == LoginMode.China || GameSettingsController.qualitySetting == 0 || Application.platform == RuntimePlatform.WebGLPlayer )) {
					LobbyController.theInstance.maps.loadAsset(package, "low", "_low");
					path = LobbyController.theInstance.maps.getPath(package, "low", "_low");
				} else {
					LobbyController.theInstance.maps.loadAsset(package, "high", string.Empty);
					path = LobbyController.theInstance.maps.getPath(package, "high", string.Empty);
				}
			}
		}
	}
	
	public virtual void UnlockItem(int itemID, bool useCoins)
	{
		MSConnectionClientSide.unlockItem(itemID, useCoins);
	}
	
	public virtual IEnumerator SpawnVehicle(int itemID, Vector3 position, Quaternion rotation)
	{
		// Must run through StartCoroutine. An unknown item ends the coroutine without sending
		// anything.
		ItemScript item = InventoryController.theInstance.masterItemList[itemID];
		if(!item) yield break;
		InventoryController.theInstance.downloadItem(item.getInventoryItem());
		float timeout = Time.time;
		// Polls once per frame against scaled game time. On timeout nothing is sent to the server.
		while(!item.getInventoryItem().downloadItemCompleted){
			yield return null;
			if(Time.time - timeout > 120)// abort after 2 mins
				yield break;
		}
		 
		string scriptName = item.spawnable.getOperableScriptName();
		// After the download, the server is asked to spawn the vehicle, with this client's server
		// ID, the item ID, the operable script name, and the position and rotation.
		NetworkFunctions.network.RPC (GameNetworkCommand.SpawnVehicleOnServer, RPCMode.Server, new object [] {ClientScript.serverID, itemID, scriptName, position, rotation });
		yield break;
	}
	
	public virtual string GetItemComparisonDelta(ItemReference compTo, ItemReference compFrom)
	{    
		// Returns empty when either side is null, when both are the same item at the same tier, or
		// when their types differ.
		if(compTo == null || compFrom == null)
			return string.Empty;
		if(compTo.itemID == compFrom.itemID && compTo.tier == compFrom.tier)
			return string.Empty;// it's the same item
		if(compTo.type == compFrom.type)
			return m_getItemComp(compTo, compFrom);
		return string.Empty;
	}
	
	private string m_getItemComp(ItemReference ref1, ItemReference ref2)
	{
		InventoryItem item1 = InventoryController.itemList[ref1.itemID];
		InventoryItem item2 = InventoryController.itemList[ref2.itemID];
		if(item1 == null || item2 == null) return string.Empty;

		// Produces one line per stat, either a signed difference in parentheses or a bare newline.
		// Every stat therefore takes exactly one line, whether or not it changed. Both start
		// markers are the same opening parenthesis.
		int comp = 0;
		string greenStart = "(";
		string redStart = "(";
		string enQouteStyle = ")\n";
		string delta = string.Empty;
			
		if(ref1.type == ItemType.PrimaryWeapon){
			// Every difference is ref2's value minus ref1's. Example: a damage of 40 against 35
			// gives (+5).
			comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
			if(comp > 0)
				delta += redStart + "+" + comp + enQouteStyle;
			else if(comp < 0)
				delta += greenStart + comp + enQouteStyle;	
			else
				delta += "\n";
			if( FeatureManager.damageOverDistance ){
				comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
				if(comp > 0)
					delta += redStart + "+" + comp + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + comp + enQouteStyle;	
				else
					delta += "\n";
			}
			// Percentage stats are scaled by 100 and then truncated toward zero. Example: 0.5
			// against 0.25 gives (+25%).
			comp = (int)(item2.stats_accuracy*100 - item1.stats_accuracy*100);
			if(comp > 0)
				delta += redStart + "+" + comp + "%" + enQouteStyle;
			else if(comp < 0)
				delta += greenStart + comp + "%" + enQouteStyle;
			else 
				delta += "\n";			
			comp = (int)(item2.stats_mobility*100 - item1.stats_mobility*100);
			if(comp > 0)
				delta += redStart + "+" + comp + "%" + enQouteStyle;
			else if(comp < 0)
				delta += greenStart + comp + "%" + enQouteStyle;
			else 
				delta += "\n";			
			// Fire rate shows only a direction. Example: a drop of 0.05 becomes -0.5 after scaling
			// by 10, which floors to -1 and shows (-). A rise of 0.05 floors to 0 and leaves a
			// blank line.
			comp = (int)Mathf.Floor((item2.stats_fireRate - item1.stats_fireRate) * 10);
			if(comp > 0)
				delta += redStart + "+" + enQouteStyle;
			else if(comp < 0)
				delta += greenStart + "-" + enQouteStyle;
			else
				delta += "\n";	
			// Reload is compared in hundredths but printed as the raw difference with one decimal.
			// Example: 2.5 against 3.0 gives (-0.5s).
			comp = (int)(item2.stats_reload*100 - item1.stats_reload*100);
			if(comp < 0)
				delta += greenStart + (item2.stats_reload-item1.stats_reload).ToString("F1") + "s" + enQouteStyle;
			else if(comp > 0)
				delta += redStart + "+" + (item2.stats_reload-item1.stats_reload).ToString("F1") + "s" + enQouteStyle;
			else
				delta += "\n";	
			comp = (int)(item2.stats_zoom*100 - item1.stats_zoom*100);
			if(comp > 0)
				delta += redStart + "+" + (item2.stats_zoom - item1.stats_zoom).ToString("F2") + "x" + enQouteStyle; 
			else if(comp < 0)
				delta += greenStart + (item2.stats_zoom - item1.stats_zoom).ToString("F2") + "x" + enQouteStyle; 
			else
				delta += "\n";
			// When either the magazine size or the clip count differs, item2's own values are
			// printed, not a difference.
			if(item2.stats_capacity != item1.stats_capacity
			|| item2.stats_clips != item1.stats_clips){
				delta += "(" + item2.stats_capacity + " x " + item2.stats_clips + ")\n";
			}else
				delta += "\n";
			if( FeatureManager.damageOverDistance ){
				comp = (int)(item2.stats_effectiveRange - item1.stats_effectiveRange);
				if(comp > 0)
					delta += redStart + "+" + comp + "m" + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + comp + "m" + enQouteStyle;
				else
					delta += "\n";
			}
			comp = (int)(item2.stats_range - item1.stats_range);
			if(comp > 0)
				delta += redStart + "+" + comp + "m" + enQouteStyle;
			else if(comp < 0)
				delta += greenStart + comp + "m" + enQouteStyle;
			else
				delta += "\n";
					
			// Recoil is rounded to the nearest percent before its sign is checked.
			comp = Mathf.RoundToInt(item2.stats_recoil*100 - item1.stats_recoil*100);
			if(comp < 0)
				delta += greenStart + comp + "%" + enQouteStyle;
			else if(comp > 0)
				delta += redStart + "+" + comp + "%" + enQouteStyle;
			else
				delta += "\n";
		}else if (ref1.type == ItemType.SecondaryItem){
			// Demolitions secondaries compare range, damage, minimum damage and fire-rate
			// direction only. Other secondaries follow the primary order without mobility, with
			// capacity placed before zoom.
			if(ref1.weaponType == ItemWeaponType.Demolitions){
				comp = (int)(item2.stats_range - item1.stats_range);
				if(comp > 0)
					delta += redStart + "+" + comp + "m" + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + comp + "m" + enQouteStyle;
				else
					delta += "\n";
				comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
				if(comp > 0)
					delta += redStart + "+" + comp + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + comp + enQouteStyle;
				else
					delta += "\n";
				if( FeatureManager.damageOverDistance ){
					comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
					if(comp > 0)
						delta += redStart + "+" + comp + enQouteStyle;
					else if(comp < 0)
						delta += greenStart + comp + enQouteStyle;
					else
						delta += "\n";
				}
				comp = (int)Mathf.Floor((item2.stats_fireRate - item1.stats_fireRate) * 10);
				if(comp > 0)
					delta += redStart + "+" + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + "-" + enQouteStyle;
				else
					delta += "\n";
			}else{
				comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
				if(comp > 0)
					delta += redStart + "+" + comp + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + comp + enQouteStyle;
				else
					delta += "\n";
				if( FeatureManager.damageOverDistance ){
					comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
					if(comp > 0)
						delta += redStart + "+" + comp + enQouteStyle;
					else if(comp < 0)
						delta += greenStart + comp + enQouteStyle;
					else
						delta += "\n";
				}
				comp = (int)(item2.stats_accuracy*100 - item1.stats_accuracy*100);
				if(comp > 0)
					delta += redStart + "+" + comp + "%" + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + comp + "%" + enQouteStyle;
				else 
					delta += "\n";	
				comp = (int)Mathf.Floor((item2.stats_fireRate - item1.stats_fireRate) * 10);
				if(comp > 0)
					delta += redStart + "+" + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + "-" + enQouteStyle;
				else
					delta += "\n";	
				comp = (int)(item2.stats_reload*100 - item1.stats_reload*100);
				if(comp < 0)
					delta += greenStart + (item2.stats_reload-item1.stats_reload).ToString("F1") + "s" + enQouteStyle;
				else if(comp > 0)
					delta += redStart + "+" + (item2.stats_reload-item1.stats_reload).ToString("F1") + "s" + enQouteStyle;
				else
					delta += "\n";	
				if(item2.stats_capacity != item1.stats_capacity
				|| item2.stats_clips != item1.stats_clips){
					delta += "(" + item1.stats_capacity + " x " + item1.stats_clips + ")\n";
				}else
					delta += "\n";
				comp = (int)(item2.stats_zoom*100 - item1.stats_zoom*100);
				if(comp > 0)
					delta += redStart + "+" + (item2.stats_zoom - item1.stats_zoom).ToString("F2") + "x" + enQouteStyle; 
				else if(comp < 0)
					delta += greenStart + (item2.stats_zoom - item1.stats_zoom).ToString("F2") + "x" + enQouteStyle; 
				else
					delta += "\n";
				if( FeatureManager.damageOverDistance ){
					comp = (int)(item2.stats_effectiveRange - item1.stats_effectiveRange);
					if(comp > 0)
						delta += redStart + "+" + comp + "m" + enQouteStyle;
					else if(comp < 0)
						delta += greenStart + comp + "m" + enQouteStyle;
					else
						delta += "\n";
				}
				comp = (int)(item2.stats_range - item1.stats_range);
				if(comp > 0)
					delta += redStart + "+" + comp + "m" + enQouteStyle;
				else if(comp < 0)
					delta += greenStart + comp + "m" + enQouteStyle;
				else
					delta += "\n";
						
				comp = Mathf.RoundToInt(item2.stats_recoil*100 - item1.stats_recoil*100);
				if(comp<0)
					delta += greenStart + comp + "%" + enQouteStyle;
				else if(comp > 0)
					delta += redStart + "+" + comp + "%" + enQouteStyle;
				else
					delta += "\n";
			}
		}else if (ref1.type == ItemType.Vest || ref1.type == ItemType.HeadGear){
			// Armor uses each reference's tier as given, without the +1 used for damage.
			comp = item2.getArmor(ref2.tier) - item1.getArmor(ref1.tier);
			if(comp > 0)
				delta += redStart + "+" + comp + enQouteStyle;
			else if(comp < 0)
				delta += greenStart + comp + enQouteStyle;
			else
				delta += "\n";
		}else
			delta = string.Empty;
		return delta;
	}
	
	public virtual string GetItemComparisonDeltaWithColors(ItemReference compTo, ItemReference compFrom)
	{
		// Same checks as GetItemComparisonDelta, but the result shows ref2's actual values wrapped
		// in Unity rich-text color tags.
		if(compTo == null || compFrom == null)
			return string.Empty;
		if(compTo.itemID == compFrom.itemID && compTo.tier == compFrom.tier)
			return string.Empty;// it's the same item
		if(compTo.type == compFrom.type)
			return m_getItemCompWithColors(compTo, compFrom);
		return string.Empty;
	}
	
	private string m_getItemCompWithColors(ItemReference ref1, ItemReference ref2)
	{
		InventoryItem item1 = InventoryController.itemList[ref1.itemID];
		InventoryItem item2 = InventoryController.itemList[ref2.itemID];
		if(item1 == null || item2 == null) return string.Empty;
	
		// Green marks a better value and red a worse one. Higher is better for damage, accuracy,
		// mobility, fire rate, capacity, range and zoom; lower is better for reload and recoil. An
		// unchanged value is printed without tags.
		int comp = 0;
		string greenStart = "<color=green>";
		string redStart = "<color=red>";
		string greenEnd = "</color>";
		string redEnd = "</color>\n";
		string delta = string.Empty;
			
		if(ref1.type == ItemType.PrimaryWeapon){
			// With damageOverDistance, damage and minimum damage share one line, and each is
			// colored by its own difference.
			if( FeatureManager.damageOverDistance ){
				comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
				if(comp > 0){
					delta += greenStart + item2.getDamage(ref2.tier+1) + greenEnd + " (";
					comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
					if(comp > 0)
						delta += greenStart + item2.getMinDamage(ref2.tier+1) + greenEnd + ")\n";
					else if(comp < 0)
						delta += redStart + item2.getMinDamage(ref2.tier+1) + greenEnd + ")\n";
					else
						delta += item2.getMinDamage(ref2.tier+1) + ")\n";
				}else if(comp < 0){
					delta += redStart + item2.getDamage(ref2.tier+1) + greenEnd + "/";
					comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
					if(comp > 0)
						delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
					else if(comp < 0)
						delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
					else
						delta += item2.getMinDamage(ref2.tier+1) + "\n";
				}else{
					delta += item2.getDamage(ref2.tier+1) + "/";
					comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
					if(comp > 0)
						delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
					else if(comp < 0)
						delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
					else
						delta += item2.getMinDamage(ref2.tier+1) + "\n";
				}
			}else{
				comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
				if(comp > 0)
					delta += greenStart + item2.getDamage(ref2.tier+1) + redEnd;
				else if(comp < 0)
					delta += redStart + item2.getDamage(ref2.tier+1) + redEnd;
				else
					delta += item2.getDamage(ref2.tier+1) + "\n";
			}
			comp = (int)(item2.stats_accuracy*100 - item1.stats_accuracy*100);
			if(comp > 0)
				delta += greenStart + (item2.stats_accuracy * 100)  + "%" + redEnd;
			else if(comp < 0)
				delta += redStart + (item2.stats_accuracy * 100) + "%" + redEnd;
			else 
				delta += (item2.stats_accuracy * 100) + "%\n";			
			comp = (int)(item2.stats_mobility*100 - item1.stats_mobility*100);
			if(comp > 0)
				delta += greenStart + (item2.stats_mobility*100) + "%" + redEnd;
			else if(comp < 0)
				delta += redStart + (item2.stats_mobility*100) + "%" + redEnd;
			else 
				delta += (item2.stats_mobility*100) + "%" + "\n";			
			comp = (int)Mathf.Floor((item2.stats_fireRate - item1.stats_fireRate) * 10);
			// The color follows the sign of the floored tenths difference, while the text depends
			// only on item2's rate. A rate below 1 is printed as one shot per so many seconds;
			// example: 0.5 shows as 1x/2 followed by the seconds unit.
			if(item2.stats_fireRate < 1){
				if(comp > 0)
					delta += greenStart + "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + redEnd;
				else if(comp < 0)
					delta += redStart + "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + redEnd;
				else	
					delta += "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + "\n";
			}else{
				if(comp > 0)
					delta += greenStart + item2.stats_fireRate + "/" + Language.getText("Store", "s") + redEnd;
				else if(comp < 0)
					delta += redStart + item2.stats_fireRate + "/" + Language.getText("Store", "s") + redEnd;
				else
					delta += item2.stats_fireRate + "/" + Language.getText("Store", "s") + "\n";
			}
			comp = (int)(item2.stats_reload*100 - item1.stats_reload*100);
			if(comp < 0)
				delta += greenStart + item2.stats_reload.ToString("F1")  + "s" + redEnd;
			else if(comp > 0)
				delta += redStart + item2.stats_reload.ToString("F1")  + "s" + redEnd;
			else
				delta += item2.stats_reload.ToString("F1") + "s" + "\n";	
			// Magazine size and clip count share one line, each colored separately, for example 30
			// x 4.
			comp = item2.stats_capacity - item1.stats_capacity;
			if(comp > 0)
				delta += greenStart + item2.stats_capacity + greenEnd + " x ";
			else if(comp < 0)
				delta += redStart + item2.stats_capacity + greenEnd + " x ";
			else
				delta += item2.stats_capacity + " x ";
			comp = item2.stats_clips - item1.stats_clips;
			if(comp > 0)
				delta += greenStart + item2.stats_clips + redEnd;
			else if(comp < 0)
				delta += redStart + item2.stats_clips + redEnd;
			else
				delta += item2.stats_clips + "\n";
			// With damageOverDistance, effective range and maximum range share one line, with each
			// colored by its own difference.
			if( FeatureManager.damageOverDistance ){
				comp = (int)(item2.stats_effectiveRange - item1.stats_effectiveRange);
				if(comp > 0){
					delta += greenStart + item2.stats_effectiveRange + greenEnd+ "m/";
					comp = (int)(item2.stats_range - item1.stats_range);
					if(comp > 0)
						delta += greenStart + item2.stats_range + greenEnd + "m\n";
					else if(comp < 0)
						delta += redStart + item2.stats_range + greenEnd + "m\n";
					else
						delta += item2.stats_range + "m\n";
				}else if(comp < 0){
					delta += redStart + item2.stats_effectiveRange + greenEnd + "m/";
					comp = (int)(item2.stats_range - item1.stats_range);
					if(comp > 0)
						delta += greenStart + item2.stats_range + greenEnd + "m\n";
					else if(comp < 0)
						delta += redStart + item2.stats_range + greenEnd + "m\n";
					else
						delta += item2.stats_range + "m\n";
				}else{
					delta += item2.stats_effectiveRange + "m/";
					comp = (int)(item2.stats_range - item1.stats_range);
					if(comp > 0)
						delta += greenStart + item2.stats_range + greenEnd + "m\n";
					else if(comp < 0)
						delta += redStart + item2.stats_range + greenEnd + "m\n";
					else
						delta += item2.stats_range + "m\n";
				}				
			}else{
				comp = (int)(item2.stats_range - item1.stats_range);
				if(comp > 0)
					delta += greenStart + item2.stats_range + greenEnd + "m\n";
				else if(comp < 0)
					delta += redStart + item2.stats_range + greenEnd + "m\n";
				else
					delta += item2.stats_range + "m\n";
			}
			comp = (int)(item2.stats_zoom*100 - item1.stats_zoom*100);
			if(comp > 0)
				delta += greenStart + (item2.stats_zoom).ToString("F2") + "x" + redEnd; 
			else if(comp < 0)
				delta += redStart  + (item2.stats_zoom).ToString("F2") + "x" + redEnd; 
			else
				delta += item2.stats_zoom.ToString("F2") + "x" + "\n";
			// Recoil is compared as a rounded percentage, but the unrounded percentage is printed.
			comp = Mathf.RoundToInt(item2.stats_recoil*100 - item1.stats_recoil*100);
			if(comp < 0)
				delta += greenStart + (item2.stats_recoil*100) + "%" + redEnd;
			else if(comp > 0)
				delta += redStart + (item2.stats_recoil*100) + "%" + redEnd;
			else
				delta += (item2.stats_recoil*100) + "%" + "\n";
		}else if (ref1.type == ItemType.SecondaryItem){
			// Demolitions show range, then damage, then fire rate, and nothing for accuracy,
			// reload, capacity, zoom or recoil.
			if(ref1.weaponType == ItemWeaponType.Demolitions){
				if( FeatureManager.damageOverDistance ){
					comp = (int)(item2.stats_effectiveRange - item1.stats_effectiveRange);
					if(comp > 0){
						delta += greenStart + item2.stats_effectiveRange + greenEnd + "m/";
						comp = (int)(item2.stats_range - item1.stats_range);
						if(comp > 0)
							delta += greenStart + item2.stats_range + greenEnd + "m\n";
						else if(comp < 0)
							delta += redStart + item2.stats_range + greenEnd + "m\n";
						else
							delta += item2.stats_range + "m\n";
					}else if(comp < 0){
						delta += redStart + item2.stats_effectiveRange + greenEnd + "m/";
						comp = (int)(item2.stats_range - item1.stats_range);
						if(comp > 0)
							delta += greenStart + item2.stats_range + greenEnd + "m\n";
						else if(comp < 0)
							delta += redStart + item2.stats_range + greenEnd + "m\n";
						else
							delta += item2.stats_range + "m\n";
					}else{
						delta += item2.stats_effectiveRange + "m/";
						comp = (int)(item2.stats_range - item1.stats_range);
						if(comp > 0)
							delta += greenStart + item2.stats_range + greenEnd + "m\n";
						else if(comp < 0)
							delta += redStart + item2.stats_range + greenEnd + "m\n";
						else
							delta += item2.stats_range + "m\n";
					}				
				}else{
					comp = (int)(item2.stats_range - item1.stats_range);
					if(comp > 0)
						delta += greenStart + item2.stats_range + greenEnd + "m\n";
					else if(comp < 0)
						delta += redStart + item2.stats_range + greenEnd + "m\n";
					else
						delta += item2.stats_range + "m\n";
				}
				if( FeatureManager.damageOverDistance ){
					comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
					if(comp > 0){
						delta += greenStart + item2.getDamage(ref2.tier+1) + greenEnd + "/";
						comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
						if(comp > 0)
							delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else if(comp < 0)
							delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else
							delta += item2.getMinDamage(ref2.tier+1) + "\n";
					}else if(comp < 0){
						delta += redStart + item2.getDamage(ref2.tier+1) + greenEnd + "/";
						comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
						if(comp > 0)
							delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else if(comp < 0)
							delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else
							delta += item2.getMinDamage(ref2.tier+1) + "\n";
					}else{
						delta += item2.getDamage(ref2.tier+1) + "/";
						comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
						if(comp > 0)
							delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else if(comp < 0)
							delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else
							delta += item2.getMinDamage(ref2.tier+1) + "\n";
					}
				}else{
					comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
					if(comp > 0)
						delta += greenStart + item2.getDamage(ref2.tier+1) + redEnd;
					else if(comp < 0)
						delta += redStart + item2.getDamage(ref2.tier+1) + redEnd;
					else
						delta += item2.getDamage(ref2.tier+1) + "\n";
				}
				comp = (int)Mathf.Floor((item2.stats_fireRate - item1.stats_fireRate) * 10);
				if(item2.stats_fireRate < 1){
					if(comp > 0)
						delta += greenStart + "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + redEnd; 
					else if(comp < 0)
						delta += redStart + "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + redEnd; 
					else	
						delta += "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + "\n"; 
				}else{
					if(comp > 0)
						delta += greenStart + item2.stats_fireRate + "/" + Language.getText("Store", "s") + redEnd; 
					else if(comp < 0)
						delta += redStart + item2.stats_fireRate + "/" + Language.getText("Store", "s") + redEnd; 
					else
						delta += item2.stats_fireRate + "/" + Language.getText("Store", "s") + "\n"; 
				}
			}else{
				if( FeatureManager.damageOverDistance ){
					comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
					if(comp > 0){
						delta += greenStart + item2.getDamage(ref2.tier+1) + greenEnd + "/";
						comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
						if(comp > 0)
							delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else if(comp < 0)
							delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else
							delta += item2.getMinDamage(ref2.tier+1) + "\n";
					}else if(comp < 0){
						delta += redStart + item2.getDamage(ref2.tier+1) + greenEnd + "/";
						comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
						if(comp > 0)
							delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else if(comp < 0)
							delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else
							delta += item2.getMinDamage(ref2.tier+1) + "\n";
					}else{
						delta += item2.getDamage(ref2.tier+1) + "/";
						comp = item2.getMinDamage(ref2.tier+1) - item1.getMinDamage(ref1.tier+1);
						if(comp > 0)
							delta += greenStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else if(comp < 0)
							delta += redStart + item2.getMinDamage(ref2.tier+1) + redEnd;
						else
							delta += item2.getMinDamage(ref2.tier+1) + "\n";
					}
				}else{
					comp = item2.getDamage(ref2.tier+1) - item1.getDamage(ref1.tier+1);
					if(comp > 0)
						delta += greenStart + item2.getDamage(ref2.tier+1) + redEnd;
					else if(comp < 0)
						delta += redStart + item2.getDamage(ref2.tier+1) + redEnd;
					else
						delta += item2.getDamage(ref2.tier+1) + "\n";
				}
				comp = (int)(item2.stats_accuracy*100 - item1.stats_accuracy*100);
				if(comp > 0)
					delta += greenStart + (item2.stats_accuracy * 100)  + "%" + redEnd;
				else if(comp < 0)
					delta += redStart + (item2.stats_accuracy * 100) + "%" + redEnd;
				else 
					delta += (item2.stats_accuracy * 100) + "%\n";			
				comp = (int)Mathf.Floor((item2.stats_fireRate - item1.stats_fireRate) * 10);
				if(item2.stats_fireRate < 1){
					if(comp > 0)
						delta += greenStart + "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + redEnd; 
					else if(comp < 0)
						delta += redStart + "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + redEnd; 
					else	
						delta += "1x/" + (Mathf.Floor(1/item2.stats_fireRate * 10)/10) + Language.getText("Store", "s") + "\n"; 
				}else{
					if(comp > 0)
						delta += greenStart + item2.stats_fireRate + "/" + Language.getText("Store", "s") + redEnd; 
					else if(comp < 0)
						delta += redStart + item2.stats_fireRate + "/" + Language.getText("Store", "s") + redEnd; 
					else
						delta += item2.stats_fireRate + "/" + Language.getText("Store", "s") + "\n"; 
				}
				comp = (int)(item2.stats_reload*100 - item1.stats_reload*100);
				if(comp < 0)
					delta += greenStart + item2.stats_reload.ToString("F1")  + "s" + redEnd;
				else if(comp > 0)
					delta += redStart + item2.stats_reload.ToString("F1")  + "s" + redEnd;
				else
					delta += item2.stats_reload.ToString("F1") + "s" + "\n";	
				comp = item2.stats_capacity - item1.stats_capacity;
				if(comp > 0)
					delta += greenStart + item2.stats_capacity + greenEnd + " x ";
				else if(comp < 0)
					delta += redStart + item2.stats_capacity + greenEnd + " x ";
				else
					delta += item2.stats_capacity + " x ";
				comp = item2.stats_clips - item1.stats_clips;
				if(comp > 0)
					delta += greenStart + item2.stats_clips + redEnd;
				else if(comp < 0)
					delta += redStart + item2.stats_clips + redEnd;
				else
					delta += item2.stats_clips + "\n";
				comp = (int)(item2.stats_zoom*100 - item1.stats_zoom*100);
				if(comp > 0)
					delta += greenStart + (item2.stats_zoom).ToString("F2") + "x" + redEnd; 
				else if(comp < 0)
					delta += redStart  + (item2.stats_zoom).ToString("F2") + "x" + redEnd; 
				else
					delta += item2.stats_zoom.ToString("F2") + "x" + "\n";
				if( FeatureManager.damageOverDistance ){
					comp = (int)(item2.stats_effectiveRange - item1.stats_effectiveRange);
					if(comp > 0){
						delta += greenStart + item2.stats_effectiveRange + greenEnd+ "m/";
						comp = (int)(item2.stats_range - item1.stats_range);
						if(comp > 0)
							delta += greenStart + item2.stats_range + greenEnd + "m\n";
						else if(comp < 0)
							delta += redStart + item2.stats_range + greenEnd + "m\n";
						else
							delta += item2.stats_range + "m\n";
					}else if(comp < 0){
						delta += redStart + item2.stats_effectiveRange + greenEnd + "m/";
						comp = (int)(item2.stats_range - item1.stats_range);
						if(comp > 0)
							delta += greenStart + item2.stats_range + greenEnd + "m\n";
						else if(comp < 0)
							delta += redStart + item2.stats_range + greenEnd + "m\n";
						else
							delta += item2.stats_range + "m\n";
					}else{
						delta += item2.stats_effectiveRange + "m/";
						comp = (int)(item2.stats_range - item1.stats_range);
						if(comp > 0)
							delta += greenStart + item2.stats_range + greenEnd + "m\n";
						else if(comp < 0)
							delta += redStart + item2.stats_range + greenEnd + "m\n";
						else
							delta += item2.stats_range + "m\n";
					}				
				}else{
					comp = (int)(item2.stats_range - item1.stats_range);
					if(comp > 0)
						delta += greenStart + item2.stats_range + greenEnd + "m\n";
					else if(comp < 0)
						delta += redStart + item2.stats_range + greenEnd + "m\n";
					else
						delta += item2.stats_range + "m\n";
				}
				comp = Mathf.RoundToInt(item2.stats_recoil*100 - item1.stats_recoil*100);
				if(comp < 0)
					delta += greenStart + (item2.stats_recoil*100) + "%" + redEnd;
				else if(comp > 0)
					delta += redStart + (item2.stats_recoil*100) + "%" + redEnd;
				else
					delta += (item2.stats_recoil*100) + "%" + "\n";
			}
		}else if (ref1.type == ItemType.Vest || ref1.type == ItemType.HeadGear){
			// Armor is read at each reference's tier as given.
			comp = item2.getArmor(ref2.tier) - item1.getArmor(ref1.tier);
			if(comp > 0)
				delta += greenStart + item2.getArmor(ref2.tier) + redEnd;
			else if(comp < 0)
				delta += redStart + item2.getArmor(ref2.tier) + redEnd;
			else
				delta += item2.getArmor(ref2.tier) + "\n";
		}else
			delta = string.Empty;
		return delta;
	}

	public virtual void OnArenaThumbLoaded(int arenaID, Texture screen)
	{
		view.OnArenaThumbLoaded(arenaID, screen);
	}

	public virtual void OnSelectLoadout(int id)
	{
		// The choice is stored in ClientScript.loadout before it is sent to the server; the first
		// setLoadout argument is always 0 here.
		ClientScript.loadout = id;
		MSConnectionClientSide.setLoadout(0, id);
	}

	public virtual float GetCharacterLoadProgress()
	{
		// Uses the progress of the first dynamic asset, and a loaded gameObject counts as
		// complete.
		float progress = lpvc.gameAssets.dynamicAssets[0].progress;
		if(lpvc.gameAssets.dynamicAssets[0].gameObject)
			progress = 1;	
		// Held at 0.99 until ClientScript has a playerPrefab, so 1 is reported only once both the
		// asset and the prefab exist. Example: progress 1 without a prefab returns 0.99.
		if(progress > .99f && !ClientScript.theInstance.playerPrefab)	
			progress = .99f;
		return progress;
	}

	public virtual void OnNewItemsReceived(InventoryItem[] items) {
		this.view.OnNewItemsReceived(items);
	}
}
