//Unity controller class for dealing with gui events/logic
using System;
using System.Collections.Generic;
using UnityEngine;

public class LandingPageViewController : MonoBehaviour
{
	/// <summary>
	/// Index of the armor entry in InventoryController.equipedItems and equippedItemData, used by
	/// both armor readings.
	/// </summary>
	private const int ARMOR_SLOT = 11;
	
	/// <summary>
	/// Assigned from the shared DynamicAssets.gameAssets in Awake, so GetCharacterLoadProgress
	/// relies on Awake having run.
	/// </summary>
	[NonSerialized]
	public DynamicAssets gameAssets;
	
	/// <summary>
	/// Set by LandingPageGUI.OnStart; used to reload the promo tiles after a value pack purchase.
	/// </summary>
	public LandingPageGUI view;
	
	public void Awake()
	{
		gameAssets = DynamicAssets.gameAssets;
	}
	
	//local handling on open/close
	public void OnShow() {}
	public void OnHide() {}
	
	public String GetCharacterTitle() 
	{ 
		return ClientScript.playerName; 
	}
	
	public String GetLevel() 
	{ 
		return "LVL" + ProgressionController.getLevel(ClientScript.reportedxp);
	}
	
	public String GetCoins()
	{
		// "#,0" groups thousands and still prints "0" for zero credits, unlike the "#,#" used on
		// promo tiles.
		return InventoryController.credits.ToString("#,0"); 
	}
	
	public String GetHonor()
	{
		return InventoryController.honorPoints.ToString("#,0"); 
	}
	
	public String GetCoinsButtonLabel()
	{
		return Language.getText("Store", "Get Coins");
	}
	
	public String GetPromoAreaTitle()
	{
		return Language.getText("GUI", "Promotions");
	}
	
	public String GetXPString() 
	{ 
		// The XP number shown comes from reportedxp, while the percentage is computed from
		// currentxp.
		return ClientScript.reportedxp + " (" +  GetXPPercent().ToString("0%") + ")"; 
	}
	
	/// <summary>
	/// Gives the fraction of the way through the current level. For a level spanning 1000 to 2000
	/// XP with 1500 XP, (1500-1000)/(2000-1000) = 0.5. It returns 0 when no level table is loaded
	/// or the level is at or past the table's length.
	/// </summary>
	public static float GetXPPercent()
	{
		int curLevel = ProgressionController.getLevel(ClientScript.currentxp);
		int curLevelMin = ProgressionController.getLevelXP(curLevel);
		int curLevelMax = ProgressionController.getLevelXP(curLevel + 1);
		
		return (ProgressionController.levels != null)
				? (curLevel >= ProgressionController.levels.Length)
					? 0
					: (1.0f * (ClientScript.currentxp - curLevelMin) / (curLevelMax - curLevelMin)) 
				: 0;
	}
	
	/// <summary>
	/// Starts from 50 and takes the local player's characterHealth when that player exists; the
	/// equipped armor's value for its level then overrides it. Without a player, the equipped armor
	/// alone is used. The result is multiplied by the armor boost, so 80 with a boost of 1.5 reads
	/// "120".
	/// </summary>
	public String GetArmorString() 
	{ 
		int armor = 50;
		if (ClientScript.players != null && ClientScript.playerID >= 0 && ClientScript.playerID < ClientScript.players.Length && ClientScript.players[ClientScript.playerID] != null)
		{
			Player myPlayer = ClientScript.players[ClientScript.playerID];
			armor = myPlayer.characterHealth;
			
			//filthy hack
			if (InventoryController.equipedItems != null && InventoryController.equipedItems[ARMOR_SLOT] != null)
			{
				int controllerArmor = InventoryController.equipedItems[ARMOR_SLOT].getArmor(InventoryController.equippedItemData[ARMOR_SLOT].level);
				if (armor != controllerArmor)
					armor = controllerArmor;
			}
		}
		else if (InventoryController.equipedItems != null && InventoryController.equipedItems[ARMOR_SLOT] != null)
		{
			armor = InventoryController.equipedItems[ARMOR_SLOT].getArmor(InventoryController.equippedItemData[ARMOR_SLOT].level);
		}
		
		//include buffs
		float boost = InventoryController.getBoostArmor();
		return String.Empty + (armor * boost);
	}
	
	/// <summary>
	/// Ratio of the equipped armor's value to its value at the next tier for the player's level,
	/// for example 60/80 = 0.75; with nothing equipped it is 50/50 = 1.
	/// </summary>
	public float GetArmorPercent()
	{
		int armor = 50;
		int max = armor;
	
		if (InventoryController.equipedItems != null && InventoryController.equipedItems[ARMOR_SLOT] != null)
		{
			armor = InventoryController.equipedItems[ARMOR_SLOT].getArmor(InventoryController.equippedItemData[ARMOR_SLOT].level);
			int renownLvl = ProgressionController.getLevel(ClientScript.reportedxp);
			InventoryItem equipItem = InventoryController.itemList[InventoryController.equipedItems[ARMOR_SLOT].id];
			max = equipItem.getArmor(equipItem.getNextTier(renownLvl));
		}
		
		return (float)armor / max;
	}
	
	public String GetLoadoutLabel()
	{
		return Language.getText("GUI", "Loadout");
	}
	
	public String GetStoreLabel()
	{
		return Language.getText("Store", "Store");
	}
	
	/// <summary>
	/// Reads the first dynamic asset, and a loaded gameObject counts as complete. The value is held
	/// at 0.99 until the player prefab exists, so the bar never reaches 100% before the character
	/// is ready.
	/// </summary>
	public float GetCharacterLoadProgress()
	{
		float progress = gameAssets.dynamicAssets[0].progress;
		
		if (gameAssets.dynamicAssets[0].gameObject)
			progress = 1;
		
		if (progress > 0.99f && !ClientScript.theInstance.playerPrefab)
			progress = 0.99f;
		
		return progress;
	}
	
	//blah, also needs to start downloading info graphs
	public Promotion[] GetPromoItems(int startIndex, int count)
	{
		// Builds the visible list: the value pack first when available, then each promotion that
		// is neither tagged featured1 to featured4 nor expired. It returns a window of count
		// entries from startIndex, and a window that would reach the end is shifted back to end on
		// the last entry. With 7 entries and count 3, start 6 becomes 6-(3-(7-6)) = 4, returning
		// entries 4 to 6. With fewer entries than count, the start clamps to 0 and a shorter array
		// is returned.
		Promotion[] items;
		List<Promotion> list = new List<Promotion>();
		
		int i;
		
		if (PromoController.valuePack != null && RewardController.isValuePackAvailable())	//get best value item
			list.Add(PromoController.valuePack);
		
		Promotion promotion;
		var len = PromoController.items.Length;
		for (i = 0; i < len; i++)
		{
			promotion = PromoController.items[i];
			if (promotion.tag == "featured1" || promotion.tag == "featured2" || promotion.tag == "featured3" || promotion.tag == "featured4")
				continue;
		
			if (promotion.expiration != -1 && Time.time >= promotion.expiration)
				continue;
		
			list.Add(promotion);
		}
	
		len = count;
		
		if (startIndex + len < list.Count)
		{
			items = new Promotion[len];
		}
		else
		{
			startIndex = startIndex - (count - (list.Count - startIndex));
			if (startIndex < 0)
				startIndex = 0;
				
			items = new Promotion[list.Count - startIndex];
			len = items.Length;
		}
		
		for (i = startIndex; i < startIndex + len; i++)
		{
			promotion = list[i];
			items[i - startIndex] = promotion;
			// Thumbnail loading is started for each returned promotion.
			if (promotion != null)
				promotion.loadThumb();
		}
		
		return items;
	}
	
	/// <summary>
	/// Applies the same value-pack and tag/expiry filter as GetPromoItems, so page counts match the
	/// list being paged through.
	/// </summary>
	public int GetPromoCount()
	{
		int count = 0;
		
		var len = PromoController.items.Length;
		
		if (PromoController.valuePack != null && RewardController.isValuePackAvailable())	//get best value item
			count++;
		
		Promotion promotion;
		for (int i = 0; i < len; i++)
		{
			promotion = PromoController.items[i];
			if (promotion.tag == "featured1" || promotion.tag == "featured2" || promotion.tag == "featured3" || promotion.tag == "featured4")
				continue;
		
			if (promotion.expiration != -1 && Time.time >= promotion.expiration)
				continue;
		
			count++;
		}
		
		return count;
	}
	
	/// <summary>
	/// Each featured getter starts loading the thumbnail before returning the promotion, which may
	/// be null.
	/// </summary>
	public Promotion GetFeaturedPromo()
	{
		//request icon the frame before UI loads it..
		if (PromoController.featured1 != null)
			PromoController.featured1.loadThumb();
		
		return PromoController.featured1;
	}
	
	public Promotion GetFeaturedBox()
	{
		//request icon the frame before UI loads it..
		if (PromoController.featured2 != null)
			PromoController.featured2.loadThumb();
		
		return PromoController.featured2;
	}
	
	public Promotion GetFeaturedBox2()
	{
		//request icon the frame before UI loads it..
		if (PromoController.featured4 != null)
			PromoController.featured4.loadThumb();
		
		return PromoController.featured4;
	}
	
	/// <summary>
	/// True only when the reward controller reports the value pack available and a value pack
	/// promotion exists.
	/// </summary>
	public bool IsBestValueAvailable()
	{
		bool available = RewardController.isValuePackAvailable();
		if (available)
		{
			available = PromoController.valuePack != null;
		}
	
		return available;
	}
	
	public void OnCompletedVPPurchase() //called if the value pack was purchased while still in the main menus. if the value pack was purchased from gameplay
	{						//this method is never called.
		if (NavMenuViewController.GetInventoryState() == InventoryState.None)
			view.GetPromoItems(-1);										//instead, the value pack purchase is processed in the ClientScript.OnConnectionToPlayerLost
	}																	//which happens when the player dies or goes back to the main menu.
	
	public void OnInventoryButton()
	{
		LogMgr.Log(LogCategory.GUI, "Inventory!");
		NavMenuViewController.OnInventory();
	}
	
	public void OnBackButton()
	{
		LogMgr.Log(LogCategory.GUI, "Back!");
		NavMenuViewController.OnLandingPage();
	}
	
	/// <summary>
	/// The selection indexes the provider's price list, and that entry's coin amount is passed as
	/// both of the first two arguments.
	/// </summary>
	public void BuyCoins(int provider, int selection)
	{
		LogMgr.Log(LogCategory.GUI, "Gimme Coins!");
		
		PriceGroup pPS = WindowManViewController.GetCoinPriceGroup(provider);
		PriceItem[] prices = pPS.prices;
		
		LobbyController.getCoins(prices[selection].coins, prices[selection].coins, provider, String.Empty);
	}
	
	public void BuyItem(int itemID, bool rent, int durationOption, int quantity, bool useCoins)
	{
		LogMgr.Log(LogCategory.GUI, "Bought apromo button! " + itemID);
	}
	
	/// <summary>
	/// Updates the client-side loadout and forwards the id through MSConnectionClientSide with 0 as
	/// the first argument.
	/// </summary>
	public void OnSelectLoadout(int id) 
	{ 
		ClientScript.loadout = id;
		MSConnectionClientSide.setLoadout(0, id);
	}
	
	public void OnChatButton() { LogMgr.Log(LogCategory.GUI, "Chat!"); }
	
	public void OnMailButton() { LogMgr.Log(LogCategory.GUI, "Mail!"); }
	
	public void OnStoreButton() { LogMgr.Log(LogCategory.GUI, "Store!"); }
	
	/// <summary>
	/// Leaving fullscreen sets Screen.fullScreen directly, while entering it goes through
	/// GameSettingsController.setResolution.
	/// </summary>
	public void OnFullscreenButton() 
	{ 
		if (!Screen.fullScreen)
			GameSettingsController.setResolution(true);
		else
			Screen.fullScreen = false;
	}
	 
	public void Main () { }
}
