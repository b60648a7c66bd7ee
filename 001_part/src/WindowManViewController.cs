/*
 * Gives the store and confirmation dialogs their data: cost, sell, unlock and upgrade figures as
 * Hashtables keyed by short strings, localized titles and prompts, and coin-pack price lists for
 * each payment provider. Most figures come from the static InventoryController catalog and from
 * RewardController values, and per-player data comes through invCtrl. Every cost lookup, whether
 * for a catalog item, an item reference or a store package, ends in m_GetCostInfo, and package
 * lookups go through m_getPackage. Coin-pack queries take a provider ID from GetProviderIDs and
 * read that provider's price group. The terms-of-service text is cached after its first successful
 * download.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class WindowManViewController : MonoBehaviour
{
	public InventoryViewController invCtrl;

	/// <summary>
	/// Empty means the terms text has not been loaded yet.
	/// </summary>
	private string tosContent;

	public WindowManViewController()
	{
		tosContent = string.Empty;
	}

	public virtual Hashtable GetItemStats(int itemID, int tier)
	{
		return invCtrl.GetItemStats(itemID, tier);
	}

	public virtual ItemReference[] GetPackageItemList(string objectName, ItemCategory category)
	{
		return invCtrl.GetPackageItemList(objectName, category);
	}

	public virtual Hashtable GetPackageCostInfo(string objectName, ItemCategory category)
	{
		WindowManViewController windowManViewController = this;
		return windowManViewController.m_GetCostInfo(windowManViewController.m_getPackage(objectName, category));
	}

	public virtual Hashtable GetPackageCostInfo(ItemReference item, ItemCategory category)
	{
		WindowManViewController windowManViewController = this;
		InventoryItem package = windowManViewController.m_getPackage(item.objectName, category);
		return windowManViewController.m_GetCostInfo(package);
	}

	public virtual Hashtable GetCostInfo(int itemID)
	{
		WindowManViewController windowManViewController = this;
		return windowManViewController.m_GetCostInfo(InventoryController.itemList[itemID]);
	}

	public virtual Hashtable GetCostInfo(InventoryItem item)
	{
		WindowManViewController windowManViewController = this;
		return windowManViewController.m_GetCostInfo(item);
	}

	/// <summary>
	/// Writes the reference's coin and honor values into the shared catalog entry before computing,
	/// so that entry keeps these prices for later lookups too.
	/// </summary>
	public virtual Hashtable GetCostInfo(ItemReference item)
	{
		WindowManViewController windowManViewController = this;
		InventoryItem inventoryItem = InventoryController.itemList[item.itemID];
		inventoryItem.price = item.coins;
		inventoryItem.honors = item.honors;
		return windowManViewController.m_GetCostInfo(inventoryItem);
	}

	/// <summary>
	/// Returns null for a missing item. "coins" and "honor" are added only when that price is
	/// positive and the item can be bought with that currency. "maxCount" is 1000 for tutorial,
	/// vanity and slot items and 1 for all others. Rentable items that are not slots add day (rc1,
	/// rh1) and week (rc2, rh2) rental prices.
	/// </summary>
	private Hashtable m_GetCostInfo(InventoryItem item)
	{
		if (item == null)
		{
			return null;
		}
		Hashtable hashtable = new Hashtable();
		LogMgr.Log(LogCategory.Network, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("price: ", item.price), " bwc: "), item.buyWithCoins));
		LogMgr.Log(LogCategory.Network, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("honors: ", item.honors), " beh: "), item.buyWithHonors));
		if (item.price > 0 && item.buyWithCoins)
		{
			hashtable.Add("coins", item.price);
		}
		// False only for a slot item whose price is -1 and whose expiration is not -1.
		hashtable.Add("buy", item.price != - 1 || item.expiration == - 1 || item.itemType != ItemType.SLOT);
		if (item.honors > 0 && item.buyWithHonors)
		{
			hashtable.Add("honor", item.honors);
		}
		if (item.itemType == ItemType.TUTORIAL || item.itemType == ItemType.VANITY || item.itemType == ItemType.SLOT)
		{
			hashtable.Add("maxCount", 1000);
		}
		else
		{
			hashtable.Add("maxCount", 1);
		}
		if (item.rentable && item.itemType != ItemType.SLOT)
		{
			hashtable.Add("rent", true);
			hashtable.Add("rc1", item.getCoinPrice(BuyMethod.DayRental));
			hashtable.Add("rh1", item.getHonorPrice(BuyMethod.DayRental));
			hashtable.Add("rc2", item.getCoinPrice(BuyMethod.WeekRental));
			hashtable.Add("rh2", item.getHonorPrice(BuyMethod.WeekRental));
		}
		else
		{
			hashtable.Add("rent", false);
		}
		return hashtable;
	}

	/// <summary>
	/// Promotions are searched in PromoController's list; other categories use the store bag at the
	/// category's number. Null entries are skipped and the first item with a matching objectName is
	/// returned. The result is null when nothing matches or the bag is missing.
	/// </summary>
	private InventoryItem m_getPackage(string objectName, ItemCategory category)
	{
		if (category == ItemCategory.Promotions)
		{
			{
				for (int i = 0; i < PromoController.items.Length; i++)
				{
					Promotion promotion = PromoController.items[i];
					if (promotion != null && promotion.item != null)
					{
						if (promotion.item.objectName == objectName)
						{
							return promotion.item;
						}
					}
				}
			}
			return null;
		}
		else
		{
			InventoryBag inventoryBag = InventoryController.storeBags[(int)category];
			if (inventoryBag == null)
			{
				return null;
			}
			InventoryItem inventoryItem = null;
			int length = inventoryBag.items.Length;
			for (int j = 0; j < length; j++)
			{
				inventoryItem = inventoryBag.items[j];
				if (inventoryItem == null)
				{
					continue;
				}
				if (inventoryItem.objectName == objectName)
				{
					return inventoryItem;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// An item with an expiration gets one label: 2 or more is shown in hours and less in minutes.
	/// So 48 gives the hours text with 24 replaced by 48, and 1 gives 60 minutes. Rentable items
	/// with expiration -1 get the two standard options; other items get null.
	/// </summary>
	public virtual string[] GetRentalDurations(int itemID)
	{
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		if (inventoryItem == null)
		{
			return null;
		}
		string[] array = null;
		if (inventoryItem.expiration != - 1)
		{
			array = new string[1];
			if (inventoryItem.expiration >= 2)
			{
				array[0] = Language.getText("Store", "24 Hours").Replace("24", RuntimeServices.op_Addition(string.Empty, Mathf.Floor((float)inventoryItem.expiration)));
			}
			else
			{
				array[0] = Language.getText("Store", "^0 Minutes").Replace("^0", RuntimeServices.op_Addition(string.Empty, Mathf.Floor((float)(inventoryItem.expiration * 60))));
			}
		}
		else
		{
			if (inventoryItem.rentable)
			{
				array = new string[2];
				array[0] = Language.getText("Store", "60 Minutes");
				array[1] = Language.getText("Store", "24 Hours");
			}
		}
		return array;
	}

	/// <summary>
	/// The base is the weapon unlock honor cost for progression items, or the permanent honor price
	/// otherwise. It is multiplied by honorSellRatio and truncated: 250 at 0.5 gives 125. A base of
	/// 1 gives 0, which becomes 1 for progression items or items with a price above -1. An owned
	/// item whose expiration is not -1 sells for 0.
	/// </summary>
	public virtual Hashtable GetSellInfo(int itemID)
	{
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		if (inventoryItem == null)
		{
			return null;
		}
		float num = 0;
		if (inventoryItem.progressionLevel > 0)
		{
			num = RewardController.unlockWeaponHonors;
		}
		else
		{
			num = inventoryItem.getHonorPrice(BuyMethod.Permanent);
		}
		int num2 = (int)(num * RewardController.honorSellRatio);
		if (inventoryItem.progressionLevel > 0 || inventoryItem.price > -1)
		{
			if (num > 0 && num2 < 1)
			{
				num2 = 1;
			}
		}
		Hashtable hashtable = new Hashtable();
		ItemData itemData = invCtrl.getItemData(itemID, InventoryState.Inventory);
		if (num2 > 0 && itemData.expiration == - 1)
		{
			hashtable.Add("value", num2);
		}
		else
		{
			hashtable.Add("value", 0);
		}
		// Never less than 1, even when the owned count is 0.
		hashtable.Add("maxCount", Mathf.Max(1, itemData.count));
		return hashtable;
	}

	public virtual Hashtable GetUnlockInfo(int itemID)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("coins", RewardController.unlockWeaponCoins);
		hashtable.Add("honor", RewardController.unlockWeaponHonors);
		return hashtable;
	}

	public virtual Hashtable GetArenaUnlockInfo(int arenaID)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("coins", RewardController.unlockArenaCoins);
		hashtable.Add("honor", RewardController.unlockArenaHonors);
		return hashtable;
	}

	/// <summary>
	/// When no upgrade is available, only "upgrade" = false is returned. Otherwise the result adds
	/// the costs, the current tier and the next tier the player's xp level allows.
	/// </summary>
	public virtual Hashtable GetUpgradeInfo(int itemID)
	{
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		if (inventoryItem == null)
		{
			return null;
		}
		ItemData itemData = invCtrl.getItemData(itemID, InventoryState.Inventory);
		int level = ProgressionController.getLevel(ClientScript.xp);
		Hashtable hashtable = new Hashtable();
		if (!invCtrl.isUpgradeAvailable(itemID))
		{
			hashtable.Add("upgrade", false);
			return hashtable;
		}
		hashtable.Add("upgrade", true);
		hashtable.Add("coins", RewardController.upgradeWeaponCoins);
		hashtable.Add("honor", RewardController.upgradeWeaponHonors);
		hashtable.Add("curTier", itemData.level);
		hashtable.Add("maxTier", inventoryItem.getNextTier(level));
		return hashtable;
	}

	public virtual string GetBuyItemTitle()
	{
		return Language.getText("Store", "Confirm Purchase").ToUpper();
	}

	/// <summary>
	/// Each prompt fills the ^0 of a localized template with the item's title. Buy and sell prompts
	/// return null for a missing item, while the unlock prompts return an empty string.
	/// </summary>
	public virtual string GetBuyItemText(int itemID)
	{
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		if (inventoryItem == null)
		{
			return null;
		}
		else
		{
			return Language.getText("Store", "Are you sure you want to buy the ^0?").Replace("^0", inventoryItem.title);
		}
	}

	public virtual string GetBuyItemText(string objectName, ItemCategory category)
	{
		WindowManViewController windowManViewController = this;
		InventoryItem inventoryItem = windowManViewController.m_getPackage(objectName, category);
		if (inventoryItem == null)
		{
			return null;
		}
		else
		{
			return Language.getText("Store", "Are you sure you want to buy the ^0?").Replace("^0", inventoryItem.title);
		}
	}

	public virtual string GetSellItemTitle()
	{
		return Language.getText("Store", "Confirm Sale").ToUpper();
	}

	public virtual string GetSellItemText(int itemID)
	{
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		if (inventoryItem == null)
		{
			return null;
		}
		else
		{
			return Language.getText("Store", "Are you sure you want to sell the ^0?").Replace("^0", inventoryItem.title);
		}
	}

	public virtual string GetUnlockItemTitle()
	{
		return Language.getText("Store", "Confirm Unlock").ToUpper();
	}

	public virtual string GetUnlockItemText(int itemID)
	{
		InventoryItem inventoryItem = InventoryController.itemList[itemID];
		if (inventoryItem == null)
		{
			return string.Empty;
		}
		else
		{
			return Language.getText("Store", "Are you sure you want to unlock the ^0?").Replace("^0", inventoryItem.title);
		}
	}

	public virtual string GetUnlockArenaText(int arenaID)
	{
		ArenaProgression arenaProgression = ProgressionController.getArenaProgression()[arenaID];
		if (arenaProgression == null)
		{
			return string.Empty;
		}
		else
		{
			return Language.getText("Store", "Are you sure you want to unlock ^0?").Replace("^0", arenaProgression.name);
		}
	}

	public virtual string GetCantAffordTitle()
	{
		return Language.getText("Store", "Buy").ToUpper();
	}

	public virtual string GetCantAffordText(string currency)
	{
		return Language.getText("Store", "You don't have enough ^0.").Replace("^0", currency);
	}

	public virtual string GetBuyCoinsTitle()
	{
		return Language.getText("Store", "Buy Coins").ToUpper();
	}

	public virtual int GetCoinsInBank()
	{
		return InventoryController.credits;
	}

	public virtual int GetHonorInBank()
	{
		return InventoryController.honorPoints;
	}

	public virtual bool IsPortal()
	{
		// True when one provider or none is offered.
		return GetProviderIDs().Length <= 1;
	}

	public virtual int[] GetProviderIDs()
	{
		// True only for a standalone build in region 0 whose login mode is neither BoaCompra nor
		// Mac.
		bool cond_usePortal = ((!LobbyController.isStandAlone() || LobbyController.loginMode == LoginMode.BoaCompra || LobbyController.loginMode == LoginMode.Mac || MSConnectionClientSide.theInstance.regionIdx != 0) ? false : true);
		int[] providerIDs = null;
		// Branches are tested in order and the first match wins. Login-mode checks come before the
		// region-2 check, and cond_usePortal is checked last. Kongregate guests and Mac logins
		// inside the editor fall through to the region checks. EVA's ID is offset by
		// EvaIntegration.portalID.
		if (LobbyController.loginMode == LoginMode.Mac && Application.platform != RuntimePlatform.OSXEditor)
		{
			providerIDs = new int[]
			{
				9
			};
		}
		else
		{
			if (LobbyController.loginMode == LoginMode.VK)
			{
				providerIDs = new int[]
				{
					6
				};
			}
			else
			{
				if (LobbyController.loginMode == LoginMode.EVA)
				{
					providerIDs = new int[]
					{
						6 + EvaIntegration.portalID
					};
				}
				else
				{
					if (LobbyController.loginMode == LoginMode.Kongregate && !LobbyController.isGuest)
					{
						providerIDs = new int[]
						{
							10
						};
					}
					else
					{
						if (LobbyController.loginMode == LoginMode.BoaCompra)
						{
							providerIDs = new int[]
							{
								0,
								1,
								2,
								3,
								4
							};
						}
						else
						{
							if (MSConnectionClientSide.theInstance.regionIdx == 2)
							{
								providerIDs = new int[]
								{
									5
								};
							}
							else
							{
								if (cond_usePortal)
								{
									providerIDs = new int[]
									{
										9,
										0,
										1,
										2,
										3,
										4
									};
								}
								else
								{
									providerIDs = new int[]
									{
										9
									};
								}
							}
						}
					}
				}
			}
		}
		return providerIDs;
	}

	public virtual string GetProviderName(int provider)
	{
		return GetCoinPriceGroup(provider).name;
	}

	/// <summary>
	/// This array and those from GetCoinDisplayPrice and GetCoinPrice follow the order of the
	/// group's prices, so index i describes the same pack in each.
	/// </summary>
	public virtual int[] GetCoinAmounts(int provider)
	{
		PriceItem[] prices = GetCoinPriceGroup(provider).prices;
		int[] coinAmounts = new int[prices.Length];
		for (int i = 0; i < coinAmounts.Length; i++)
		{
			coinAmounts[i] = prices[i].coins;
		}
		return coinAmounts;
	}

	public virtual string[] GetCoinDisplayPrice(int provider)
	{
		PriceItem[] prices = GetCoinPriceGroup(provider).prices;
		string[] displayPrices = new string[prices.Length];
		for (int i = 0; i < displayPrices.Length; i++)
		{
			displayPrices[i] = prices[i].name;
		}
		return displayPrices;
	}

	public virtual float[] GetCoinPrice(int provider)
	{
		PriceItem[] prices = GetCoinPriceGroup(provider).prices;
		float[] coinPrices = new float[prices.Length];
		for (int i = 0; i < coinPrices.Length; i++)
		{
			coinPrices[i] = prices[i].value;
		}
		return coinPrices;
	}

	/// <summary>
	/// Reads prices[0], so the group needs at least one pack, and the first label is always empty.
	/// The formula comes to 100 - (price ratio / coin ratio) * 100. Example: 1.00 for 100 coins
	/// first and 4.00 for 500 coins gives 4 / 5 = 0.8, so "Save 20%". A pack whose coin count
	/// equals valuePackCoins shows the one-time-offer text instead.
	/// </summary>
	public virtual string[] GetCoinSavings(int provider)
	{
		PriceItem[] prices = GetCoinPriceGroup(provider).prices;
		string[] savingsLabels = new string[prices.Length];
		float packPrice = default(float);
		float firstPackPrice = prices[0].value;
		float packCoins = default(float);
		float firstPackCoins = prices[0].coins;
		savingsLabels[0] = string.Empty;
		for (int i = 1; i < savingsLabels.Length; i++)
		{
			packPrice = prices[i].value;
			packCoins = prices[i].coins;
			if (packCoins == RewardController.valuePackCoins)
			{
				savingsLabels[i] = Language.getText("Store", "One time offer").ToUpper();
			}
			else
			{
				savingsLabels[i] = Language.getText("Store", "Save ^0%").Replace("^0", RuntimeServices.op_Addition(Mathf.Floor(100 - (packPrice / firstPackPrice) / (packCoins / firstPackCoins) * packCoins / packCoins * 100), string.Empty));
			}
		}
		return savingsLabels;
	}

	/// <summary>
	/// On Mac outside the editor, a new group named Apple is built from the StoreKitBridge prices
	/// on every call, and the provider argument is not used. Otherwise the provider ID indexes
	/// StoreManager's price list directly.
	/// </summary>
	public static PriceGroup GetCoinPriceGroup(int provider)
	{
		PriceGroup priceGroup = null;
		if (LobbyController.loginMode == LoginMode.Mac && Application.platform != RuntimePlatform.OSXEditor)
		{
			priceGroup = new PriceGroup();
			priceGroup.name = "Apple";
			priceGroup.prices = new PriceItem[StoreKitBridge.coinPrices.Length];
			for (int i = 0; i < priceGroup.prices.Length; i++)
			{
				priceGroup.prices[i] = new PriceItem();
				priceGroup.prices[i].name = StoreKitBridge.coinPrices[i].name;
				priceGroup.prices[i].value = StoreKitBridge.coinPrices[i].value;
				priceGroup.prices[i].coins = StoreKitBridge.coinPrices[i].coins;
			}
		}
		else
		{
			priceGroup = StoreManager.theInstance.priceList[provider];
		}
		return priceGroup;
	}

	public virtual Texture2D[] GetBoxThumbnails(int provider)
	{
		PriceItem[] prices = GetCoinPriceGroup(provider).prices;
		// Same test as cond_usePortal in GetProviderIDs. When it holds, every pack gets its
		// texture; otherwise only packs of exactly 750 coins do and the rest stay null.
		bool cond_standAloneIdx0 = ((!LobbyController.isStandAlone() || LobbyController.loginMode == LoginMode.BoaCompra || LobbyController.loginMode == LoginMode.Mac || MSConnectionClientSide.theInstance.regionIdx != 0) ? false : true);
		Texture2D[] thumbnails = new Texture2D[prices.Length];
		int packIndex = default(int);
		if (cond_standAloneIdx0)
		{
			packIndex = 0;
			for(; packIndex < prices.Length; packIndex++)
			{
				thumbnails[packIndex] = prices[packIndex].itemTexture;
			}
			return thumbnails;
		}
		else
		{
			for (packIndex = 0; packIndex < prices.Length; packIndex++)
			{
				if (prices[packIndex].coins == 750)
				{
					thumbnails[packIndex] = prices[packIndex].itemTexture;
				}
			}
			return thumbnails;
		}
	}

	/// <summary>
	/// A coroutine that downloads tos.txt from the asset base URL only while nothing is cached, and
	/// keeps the text only if it is not empty. The callback always runs once with the cached text,
	/// which is still empty after a failed download, so the next call tries again.
	/// </summary>
	public virtual IEnumerator LoadToSContent(ICallable callback)
	{
		if (tosContent == string.Empty)
		{
			WWW www = new WWW(RuntimeServices.op_Addition(DynamicAssetController.s_baseURL, "tos.txt"));
			yield return www;
			if (www.isDone && !string.IsNullOrEmpty(www.text) && !(www.text == string.Empty))
			{
				tosContent = www.text;
			}
		}
		callback.Call(new object[]
		{
			tosContent
		});
	}

	/// <summary>
	/// Passes the question on to the controller reached through invCtrl.lpvc.
	/// </summary>
	public virtual bool IsBestValueAvailable()
	{
		WindowManViewController windowManViewController = this;
		return windowManViewController.invCtrl.lpvc.IsBestValueAvailable();
	}

	public virtual void Main()
	{
	}

}
